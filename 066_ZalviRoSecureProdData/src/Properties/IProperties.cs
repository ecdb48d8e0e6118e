/*
 * COM-visible set of one user's properties as an IProperty array; IPermissions builds on it.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Properties {
    [GuidAttribute("E7B1FAB8-5517-49A6-937C-FCE51C77811F")]
    [ComVisible(true)]
    public interface IProperties {

        String User {
            get;
        }

        IProperty[] GetProperties();

    }

}
