/*
 * Holds a JSON response whose value array lists tables; FromJson fills it, including its PBITable
 * items, with JavaScriptSerializer.
 */
using ZalviRo.MS.PowerBI.Api.Rest.Infrastructure;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    internal class PBITables : IPBITables
    {
        public PBITable[] value { get; set; }

        public static PBITables FromJson(string s)
        {
            var jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            return (PBITables) jss.Deserialize(s, typeof (PBITables));
        }


    }
}
