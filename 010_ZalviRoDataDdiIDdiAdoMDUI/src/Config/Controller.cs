/*
 * Passes values from the configuration dialog to an IModel: the setters trim the input, store it
 * when needed and return the trimmed text, and SaveConfig asks the model to persist. A null
 * argument throws at Trim.
 */
using System;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD.UI.Config
{
  public class Controller : IController
  {
    private IModel model;

    public Controller( IModel model )
    { this.model = model;
    }

    public object SetConnectionString( string connectionString )
    { this.model.ConnectionString = connectionString;
      return null;
    }

    public object SetTenantId( string s )
    { s = s.Trim();
      // Equal values are skipped, so the model raises TenantIdChanged only on a real change.
      if (s != this.model.TenantId)
      { this.model.TenantId = s;
      }
      return s;
    }

    public object SetClientId( string s )
    { s = s.Trim();
      if (s != this.model.ClientId)
      { this.model.ClientId = s;
      }
      return s;
    }

    public object SetClientSecret( string s )
    { s = s.Trim();
      this.model.ClientSecret = s;
      return s;
    }


    public object SaveConfig()
    { this.model.SaveConfig();
      return null;
    }
  }
}
