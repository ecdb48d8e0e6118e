using System;
using System.Windows.Forms;
using ZalviRo.Core.Forms;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD.UI.Config
{
  /// <summary>
  /// The configuration dialog of the ADOMD driver: one field a setting of the model; each field
  /// goes to the controller when it is left (what it made of the value, trimmed, is shown back),
  /// OK saves.
  /// </summary>
  public class View : SettingsDialog
  { private readonly IModelRO modelRO;
    private readonly IController controller;

    internal readonly TextBox ConnectionString = new TextBox();
    internal readonly TextBox TenantId = new TextBox();
    internal readonly TextBox ClientId = new TextBox();
    internal readonly TextBox ClientSecret = new TextBox { UseSystemPasswordChar = true };

    public View( Model model ) : base(400)
    { modelRO = model;
      controller = new Controller(model);
      Text = "Analysis Services - " + modelRO.ConfigurationName;
      Add("Connection string", ConnectionString, () => controller.SetConnectionString(ConnectionString.Text), () => ConnectionString.Text = modelRO.ConnectionString);
      Add("Tenant id", TenantId, () => controller.SetTenantId(TenantId.Text), () => TenantId.Text = modelRO.TenantId);
      Add("Client id", ClientId, () => controller.SetClientId(ClientId.Text), () => ClientId.Text = modelRO.ClientId);
      Add("Client secret", ClientSecret, () => controller.SetClientSecret(ClientSecret.Text), () => ClientSecret.Text = modelRO.ClientSecret);
      AddButtons();
    }

    protected override void SaveConfig()
    { controller.SaveConfig();
    }
  }
}
