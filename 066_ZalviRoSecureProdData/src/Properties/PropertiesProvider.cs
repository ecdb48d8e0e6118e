/*
 * COM-visible entry point that returns Properties.GetProperties for a user string and an optional
 * filter. A null filter ends up keeping every property.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Properties
{
    [Guid("BBE3B480-FBFE-4C44-9BF0-BA42363AFAA7")]
    [ComDefaultInterface(typeof(IPropertiesProvider))]
    [ComVisible(true)]
    public class PropertiesProvider : IPropertiesProvider
    {
        public IProperties GetProperties(string userOrExternallyAuthenticatedString, IGetPropertiesFilter filter = null)
        {
            return Properties.GetProperties(userOrExternallyAuthenticatedString, filter);
        }
    }
}
