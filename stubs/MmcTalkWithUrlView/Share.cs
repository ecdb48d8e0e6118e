// Stand-in for the MmcTalkWithUrlView COM server (absent): the object through which the snap-in hands
// the selected node's data to the HTML page of its view. One server holds one set of values, shared
// by every object of it, so the page reads what the snap-in wrote.
namespace Interop.MmcTalkWithUrlView
{
    public interface IShare
    {
        string ULAXML { get; set; }
        string XMLCSId { get; set; }
        string XMLData { get; set; }
        string Key { get; set; }
        string XMLCEId { get; set; }
    }

    public class ShareClass : IShare
    {
        private static string ulaXml = "", xmlCsId = "", xmlData = "", key = "", xmlCeId = "";

        public string ULAXML { get { return ulaXml; } set { ulaXml = value; } }
        public string XMLCSId { get { return xmlCsId; } set { xmlCsId = value; } }
        public string XMLData { get { return xmlData; } set { xmlData = value; } }
        public string Key { get { return key; } set { key = value; } }
        public string XMLCEId { get { return xmlCeId; } set { xmlCeId = value; } }
    }
}
