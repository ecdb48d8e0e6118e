/*
 * One named model parameter, with its values as a string array and a link back to the
 * IModelParameters set that holds it.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Model {
    [GuidAttribute("67FAE2CE-D06D-4A70-BB7B-E83673C7DA85")]
    [ComVisible(true)]
    public interface IModelParameter {

        IModelParameters Parameters {
            get;
        }

        String Name {
            get;
        }

        String[] GetValues();

        String ToString();

    }

}
