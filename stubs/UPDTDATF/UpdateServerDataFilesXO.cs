// Stand-in for the report engine's COM server UPDTDATF.UpdateServerDataFilesXO (it exports the security
// database to the engine's data files after a security change: ApplySecurity, UpdateSecureDatFiles of 077),
// absent here with the engine. Plain: the engine's data files are not rebuilt; the call completes. The
// Driver service creates it where the ProgID can't be (no COM: always so under Mono).
using ZalviRo.Driver.WCF.Secure;

namespace UPDTDATF
{
    public class UpdateServerDataFilesXO
    {
        public void UpdateDataNOGUI(UpdateFlags flags)
        {
        }
    }
}
