/*
 * COM-visible callback that decides by name whether a property is kept; IPropertiesProvider takes
 * it optionally.
 */
using ZalviRo.Secure.ProdData.Model;
using System;
using System.Runtime.InteropServices;


namespace ZalviRo.Secure.ProdData.Properties {
    [GuidAttribute("D8CDC5A4-EC50-418D-9F0F-0CAC5F59C4F7")]
    [ComVisible(true)]
    public interface IGetPropertiesFilter {
        Boolean IncludeThisProperty(String name);
    }
}
