/*
 * Defines the objects that permission checks run against: each reports its ObjectType and whether
 * IPermissions grants it legacy access, and inherits an equality comparer from a base interface
 * that has no COM attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions {
    public interface IInternalSecuredObject {

        System.Collections.Generic.IEqualityComparer<ISecuredObject> EqualityComparer {
            get ;
        }

    }


    [GuidAttribute("C1A2FF37-2333-4E44-A690-E225C0DEF779")]
    [ComVisible(true)]
    public interface ISecuredObject : IInternalSecuredObject {

        ObjectType ObjectType {
            get;
        }

        Boolean HasLegacyAccess(IPermissions permissions);
    }

}
