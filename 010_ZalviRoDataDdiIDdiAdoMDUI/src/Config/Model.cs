/*
 * Holds the editable settings for one named configuration by wrapping a
 * ZalviRo.Data.Ddi.IDdi.AdoMD.Config object. Each property reads and writes that object directly,
 * and each setter and SaveConfig then notify the single ModelEventsHandler delegate with an event
 * type naming what changed. Nothing reaches storage until SaveConfig calls WriteConfig with the
 * name given at construction.
 */
namespace ZalviRo.Data.Ddi.IDdi.AdoMD.UI.Config
{
  public class Model : IModel, IModelRO
  { private string configurationName;
    private ZalviRo.Data.Ddi.IDdi.AdoMD.Config config;

    public Model( string configurationName
                )
    { this.configurationName = configurationName;
      // Loads the settings for the named configuration; the second constructor instead adopts a
      // config built by the caller.
      this.config = new ZalviRo.Data.Ddi.IDdi.AdoMD.Config( configurationName );
    }

    public Model( string configName
                , ZalviRo.Data.Ddi.IDdi.AdoMD.Config config
                )
    { this.configurationName = configName;
      this.config            = config;
    }

    public string ConnectionString
    { get
      { return this.config.ConnectionString;
      }
      set
      { this.config.ConnectionString = value;
        // The event fires on every assignment, even of an unchanged value, so filtering repeats is
        // left to the caller.
        if (this.ModelEventsHandler != null)
        { this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ConnectionStringChanged));
        }
      }
    }


    public string TenantId
    { get
      { return this.config.TenantId;
      }
      set
      { this.config.TenantId = value;
        if (this.ModelEventsHandler != null)
        { this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.TenantIdChanged));
        }
      }
    }

    public string ClientId
    { get
      { return this.config.ClientId;
      }
      set
      { this.config.ClientId = value;
        if (this.ModelEventsHandler != null)
        { this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ClientIdChanged));
        }
      }
    }

    public string ClientSecret
    { get
      { return this.config.ClientSecret;
      }
      set
      { this.config.ClientSecret = value;
        if (this.ModelEventsHandler != null)
        { this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ClientSecretChanged));
        }
      }
    }

    public string ConfigurationName
    { get { return this.configurationName;
      }
    }

    public ModelEventsHandlerDelegate ModelEventsHandler
    { get; set;
    }

    public void SaveConfig()
    { this.config.WriteConfig( this.configurationName );
      if (this.ModelEventsHandler != null)
      { this.ModelEventsHandler(this, new ModelEventArgs(ModelEventArgs.EventTypeEnum.ConfigSaved));
      }
    }
  }
}
