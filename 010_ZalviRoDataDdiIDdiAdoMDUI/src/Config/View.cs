using System;
using System.Windows.Forms;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD.UI.Config
{
  /// <summary>
  /// The configuration dialog of the ADOMD driver: one field a setting of the model; each field
  /// goes to the controller when it is left, OK saves.
  /// </summary>
  public class View : Form
  { private readonly IModelRO modelRO;
    private readonly IController controller;
    private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };

    internal readonly TextBox ConnectionString = new TextBox();
    internal readonly TextBox TenantId = new TextBox();
    internal readonly TextBox ClientId = new TextBox();
    internal readonly TextBox ClientSecret = new TextBox { UseSystemPasswordChar = true };
    internal readonly Button OK = new Button { Text = "OK", DialogResult = DialogResult.OK };
    internal readonly Button Cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

    public View( Model model )
    { modelRO = model;
      controller = new Controller(model);
      Text = "Analysis Services - " + modelRO.ConfigurationName;
      AutoSize = true;
      AcceptButton = OK;
      CancelButton = Cancel;
      Add("Connection string", ConnectionString, () => controller.SetConnectionString(ConnectionString.Text), () => ConnectionString.Text = modelRO.ConnectionString);
      Add("Tenant id", TenantId, () => controller.SetTenantId(TenantId.Text), () => TenantId.Text = modelRO.TenantId);
      Add("Client id", ClientId, () => controller.SetClientId(ClientId.Text), () => ClientId.Text = modelRO.ClientId);
      Add("Client secret", ClientSecret, () => controller.SetClientSecret(ClientSecret.Text), () => ClientSecret.Text = modelRO.ClientSecret);
      table.Controls.Add(OK);
      table.Controls.Add(Cancel);
      Controls.Add(table);
      OK.Click += (s, e) => Save();
    }

    private event Action pushFields;

    private void Add( string label, Control field, Func<object> push, Action show )
    { field.Width = 400;
      table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
      table.Controls.Add(field);
      show();
      // what the controller made of the value (trimmed) is shown back
      field.Validated += (s, e) => { push(); show(); };
      pushFields += () => push();
    }

    /// <summary>Hands every field to the controller, then saves the configuration (OK).</summary>
    internal void Save()
    { pushFields();
      controller.SaveConfig();
    }
  }
}
