using System;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD.UI.Config
{
  /// <summary>Raised by the model after each change and after a save.</summary>
  public delegate void ModelEventsHandlerDelegate( Object sender, ModelEventArgs args );

  /// <summary>What the dialog reads of the configuration it edits.</summary>
  public interface IModelRO
  { ModelEventsHandlerDelegate ModelEventsHandler { get; set; }
    string ConfigurationName { get; }
    string ConnectionString { get; }
    string TenantId { get; }
    string ClientId { get; }
    string ClientSecret { get; }
  }

  /// <summary>The configuration as the controller changes and saves it.</summary>
  public interface IModel
  { string ConnectionString { get; set; }
    string TenantId { get; set; }
    string ClientId { get; set; }
    string ClientSecret { get; set; }
    void SaveConfig();
  }

  /// <summary>What the dialog asks of its controller, one call a field.</summary>
  public interface IController
  { object SetConnectionString( string connectionString );
    object SetTenantId( string s );
    object SetClientId( string s );
    object SetClientSecret( string s );
    object SaveConfig();
  }
}
