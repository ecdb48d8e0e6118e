/*
 * Plain holder of four public string fields, menuAlias, sharedFolder, relPath and queryString,
 * each starting as an empty string rather than null.
 */
using System.Web.Configuration;
using ZalviRo.Configuration;
using ZalviRo.Web;
using ZalviRo.DataFormat.Converters;
using ZalviRo.Net;
using ZalviRo.Web.Protocol;
using ZalviRo.RENRINO.Project;
using System.Web;
using DVBLL;

namespace DVWEB
{
    public class ExportDestInfos
    {
        public string menuAlias = string.Empty;
        public string sharedFolder = string.Empty;
        public string relPath = string.Empty;
        public string queryString = string.Empty;
    }
}
