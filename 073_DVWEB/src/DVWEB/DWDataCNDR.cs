/*
 * Shows a multi-page report through the HTML transform by resolving page 1 of the info file at
 * outputPath with GetPagePath, else outputPath itself; sending reuses display.
 */
using System.Web;

namespace DVWEB
{
    public class DWDataCNDR : DWDataHTML
    {
        public override void SuccessDisplay(HttpContext context, string outputPath)
        {
            string pageFilePath = DWDataGeneric.GetPagePath(outputPath,1);
            if (pageFilePath != null)
                base.SuccessDisplay(context, pageFilePath);
            else
                base.SuccessDisplay(context, outputPath);
        }

        public override void SuccessSend(HttpContext context, string outputPath)
        {
            SuccessDisplay(context, outputPath);
        }
    }
}
