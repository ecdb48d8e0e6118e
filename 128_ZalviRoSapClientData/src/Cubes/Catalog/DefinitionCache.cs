/*
 * Keeps BW cube definitions, keyed by cube name, in a cache that each instance creates through
 * CustomCacheHelper. GetCube returns a cached cube or builds one from the connection. If
 * CreateBWCube throws ERPException, GetCube tries once more and lets a second failure propagate.
 * ForgetCube drops an entry so the next GetCube rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZalviRo.Microsoft.Practices.EnterpriseLibrary.Caching.Helpers;
using Microsoft.Practices.EnterpriseLibrary.Caching;


namespace ZalviRo.Sap.Client.Data.Cubes.Catalog
{
  public class DefinitionCache
  {
    private ICacheManager cache;
    private ERPConnect.R3Connection cnx;
    public DefinitionCache(ERPConnect.R3Connection cnx)
    {
      this.cnx = cnx;

      var uh = new CustomCacheHelper();
      const string policyname = "myPolicy";
      uh.CreateCachingConfiguration(policyname, 60, 25, 1, "myStorage");
      this.cache = uh.CreateCache(policyname);
    }

    public ERPConnect.BW.BWCube GetCube(string name)
    {
      if (this.cache.Contains(name))
      {
        return (ERPConnect.BW.BWCube)this.cache.GetData(name);
      }

      ERPConnect.BW.BWCube ret;
      try
      {
        ret = this.cnx.CreateBWCube(name);
      }
      catch (ERPConnect.ERPException)
      {
        ret = this.cnx.CreateBWCube(name);
      }

      this.cache.Add(name, ret);
      return ret;
    }

    public void ForgetCube(string name)
    {
      this.cache.Remove(name);
    }
  }
}
