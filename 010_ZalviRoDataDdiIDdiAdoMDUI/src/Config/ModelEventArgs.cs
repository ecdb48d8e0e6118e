/*
 * Carries the kind of change a Model reports to its handler; the parameterless constructor leaves
 * EventType as Zero, which Model never sends.
 */
namespace ZalviRo.Data.Ddi.IDdi.AdoMD.UI.Config
{
  public class ModelEventArgs
  {
    public enum EventTypeEnum
    { Zero = 0
    , ConnectionStringChanged = 1
    , TenantIdChanged = 2
    , ClientIdChanged = 3
    , ClientSecretChanged = 4
    , ConfigSaved = 10000
    }

    public ModelEventArgs()
    {
    }

    public ModelEventArgs( EventTypeEnum eventType )
    { this.EventType = eventType;
    }

    public EventTypeEnum EventType
    { get; set;
    }
  }
}
