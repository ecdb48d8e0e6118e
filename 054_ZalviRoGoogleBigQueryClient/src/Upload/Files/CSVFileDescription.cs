/*
 * Holds the per-column description of a CSV file and stores it as XML in a .DESC file, with Save
 * and FromDESCFile as the two ends of the round trip through XmlSerializer. FromSqlDbTypes and
 * GetSqlDbTypes convert between SqlDbType lists and the Fields list. The string-to-type direction
 * goes through CSVField, so only BigInt, Float, DateTime or NVarChar come back out.
 */
using ZalviRo.Google.BigQuery.Schema;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Xml.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.Files
{
    public class CSVFileDescription
    {
        public static readonly string DescriptionFileExtensionMarker = ".DESC";

        public CSVFileDescription()
        {
            Fields = new List<CSVField>();
        }
        /// <summary>
        /// description of each field
        /// </summary>
        public List<CSVField> Fields { get; set; }

        public void Save(string filePath)
        {
            // An existing file is removed first so FileMode.CreateNew can open it; the write holds
            // FileShare.None, so no one else can open the file while it is being written.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            using (FileStream fs = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                var xmlS = new XmlSerializer(typeof(CSVFileDescription));
                xmlS.Serialize(fs, this);
            }
        }

        public static CSVFileDescription FromSqlDbTypes(IList<SqlDbType> types)
        {
            CSVFileDescription retVal = new CSVFileDescription();
            foreach (SqlDbType type in types)
            {
                // Only FieldType is filled; FieldName stays null in each resulting field.
                retVal.Fields.Add(new CSVField() { FieldType = Misc.GetGoogleTypeFromSqlDbType(type) });
            }
            return retVal;
        }

        public IList<SqlDbType> GetSqlDbTypes()
        {
            List<SqlDbType> retVal = new List<SqlDbType>();
            foreach (var field in Fields)
            {
                retVal.Add(field.FieldTypeToSqlDbType());
            }
            return retVal;
        }

        public static CSVFileDescription FromDESCFile(string filePath)
        {
            CSVFileDescription retVal;

            // A missing or malformed file throws from the FileStream or the serializer; nothing is
            // caught here.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var xmlS = new XmlSerializer(typeof(CSVFileDescription));
                retVal = (CSVFileDescription)xmlS.Deserialize(fs);
            }
            return retVal;
        }
    }
}
