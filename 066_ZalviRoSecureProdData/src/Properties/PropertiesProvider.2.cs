/*
 * A COM-visible class with a fixed GUID that hands out properties objects by passing the user
 * string and filter to the static Properties.GetProperties factory.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Properties
{
    [ComVisible(true)]
    [Guid("BBE3B480-FBFE-4C44-9BF0-BA42363AFAA7")]
    [ComDefaultInterface(typeof(IPropertiesProvider))]
    public class PropertiesProvider : IPropertiesProvider
    {
        public IProperties GetProperties(string userOrExternallyAuthenticatedString, IGetPropertiesFilter filter = null)
        {
            return Properties.GetProperties(userOrExternallyAuthenticatedString, filter);
        }
    }
}
