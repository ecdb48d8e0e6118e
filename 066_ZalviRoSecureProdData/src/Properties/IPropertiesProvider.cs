/*
 * Builds the IProperties of a user or externally authenticated string; the name filter is optional
 * and defaults to null.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Properties {
    [GuidAttribute("F82C0A6C-2D30-4112-93BF-BD84058FF6A9")]
    [ComVisible(true)]
    public interface IPropertiesProvider {
        IProperties GetProperties(String userOrExternallyAuthenticatedString, IGetPropertiesFilter filter = null);
    }

}
