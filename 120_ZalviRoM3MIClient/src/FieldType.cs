/*
 * Field kinds whose underlying values equal the character codes 'A', 'N' and 'D'.
 */
namespace ZalviRo.M3.MI.Client
{
  public enum FieldType
  {
    Char = 'A',
    Numeric = 'N',
    Date = 'D'
  }
}
