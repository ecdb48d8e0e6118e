/*
 * Plain data holder: name, description, field type, length and decimal count.
 */
namespace ZalviRo.Data.Ddi.IDdi.BuilderModel
{
    internal class ZalviRoColumn
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int FieldType { get; set; }
        public int FieldLen { get; set; }
        public short FieldDec { get; set; }
    }
}
