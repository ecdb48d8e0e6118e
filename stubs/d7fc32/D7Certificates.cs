// Stand-in for the product's certificate (licence) library d7fc32 and its wrapper, which the data
// drivers ask which data sources the installed certificate allows. No certificate can be had here
// and a licence check stays in force: like a licence server stand-in it always refuses.
namespace ZalviRo.d7fc32.Wrapper
{
    public class D7Certificates
    {
        /// <summary>Whether the certificate allows the Web Services data source: never, here.</summary>
        public bool IsWebServices()
        {
            return false;
        }

        /// <summary>Whether the certificate allows the SAP data source: never, here.</summary>
        public bool IsSAP()
        {
            return false;
        }
    }
}
