/*
 * The WHO clause of a permission: a settable kind and a match test, with IWho adding a name.
 */
using System;

namespace ZalviRo.Secure.ProdData.Permissions {
    public interface IWhoBase {

        PermissionsWho Kind {
            get;
            set;
        }

        bool Matches(IWhoBase a);
    }

    public interface IWho : IWhoBase {

        String Name {
            get;
        }

    }

}
