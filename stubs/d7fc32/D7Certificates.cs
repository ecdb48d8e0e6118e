// Stand-in for the engine's certificate (licence) library d7fc32 and its wrapper, which tell which
// data sources the installed certificate allows. No certificate can be had here: like a licence
// server stand-in it always refuses.
namespace ZalviRo.d7fc32.Wrapper
{
    public class D7Certificates
    {
        /// <summary>
        /// Whether the certificate allows the Web Services data source: never here.
        /// </summary>
        public bool IsWebServices()
        {
            return false;
        }
    }
}
