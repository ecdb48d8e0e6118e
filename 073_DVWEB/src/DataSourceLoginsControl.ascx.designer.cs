public partial class DataSourceLoginsControl
{
    protected global::System.Web.UI.UpdatePanel upanDataSourceCnx;

    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labError;

    protected global::System.Web.UI.WebControls.Panel panNewDataSourceLogin;

    protected global::System.Web.UI.WebControls.Label labAddNewDataSourceLogin;

    protected global::DataSourceLoginItemControl DataSourceLoginItemControl1;

    protected global::System.Web.UI.WebControls.ImageButton imaAdd;

    protected global::System.Web.UI.WebControls.ImageButton imaCancelAdd;

    protected global::ZalviRo.Web.UI.Controls.GridView gridDataSourceLogins;

    protected global::System.Web.UI.WebControls.ObjectDataSource dsDataSourceLogins;
}
