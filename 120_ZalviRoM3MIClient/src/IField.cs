/*
 * Describes one transaction field: string and int properties, a FieldType Type and a read-only
 * Mandatory flag.
 */
namespace ZalviRo.M3.MI.Client
{
  public interface IField
  {
    string FLNM { get; set; }
    string TYPE { get; set; }
    FieldType Type { get; set; }
    int LENG { get; set; }
    string FLDS { get; set; }
    string MAND { get; set; }

    bool Mandatory { get; }
  }
}
