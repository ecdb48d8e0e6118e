/*
 * One named property, with its values as a string array and a link back to the IProperties set
 * that owns it.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Properties {
    [GuidAttribute("E04BE1AD-5E59-4534-9A23-4A02BE61D8C2")]
    [ComVisible(true)]
    public interface IProperty {

        IProperties Properties {
            get;
        }

        String Name {
            get;
        }

        String[] GetValues();

        String ToString();

    }

}
