/*
 * Data holders copied from interop DDI records. SecureDDI takes the alias, id, provider and
 * secured flag, and SecureDDIPaths pairs one alias with a growing list of paths.
 */
using ZalviRo.Driver.Interop.Secure;
using System.Collections.Generic;

namespace DVWEB
{
    public class SecureDDI
    {
        public string DDIAlias = string.Empty;
        public int DDIID;
        public string Provider;
        public bool bSecured;

        public SecureDDI()
        {
        }
        /// <summary>
        /// Copies the values once; the new object keeps no link to the source.
        /// </summary>
        public SecureDDI(ICnDDDIInfos zalviroDDIInfos)
        {
            this.DDIAlias = zalviroDDIInfos.DDIAlias;
            this.DDIID = zalviroDDIInfos.DDIID;
            this.Provider = zalviroDDIInfos.Provider;
            this.bSecured = zalviroDDIInfos.IsSecured;
        }
    }

    public class SecureDDIPaths
    {
        public string DDIAlias = string.Empty;
        public List<string> DDIPaths = new List<string>();

        public SecureDDIPaths()
        {
        }
        public SecureDDIPaths(string ddiAlias)
        {
            this.DDIAlias = ddiAlias;
            // Seeds the list with one entry holding a single space, so an alias built this way
            // never has an empty path list.
            this.DDIPaths.Add(" ");
        }

        public SecureDDIPaths(ICnDDDIPath zalviroDDIPath)
        {
            this.DDIAlias = zalviroDDIPath.DDIAlias;
            this.DDIPaths.Add(zalviroDDIPath.DDIPath);
        }

        public void AddDDIPath(string _DDIPath)
        {
            DDIPaths.Add(_DDIPath);
        }
    }
}
