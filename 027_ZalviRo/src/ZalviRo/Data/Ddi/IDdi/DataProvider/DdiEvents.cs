using System.Data.Common;


namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    /// <summary>
    /// Represents a method that handles the <see cref="DdiDataAdapter.RowUpdated"/> event.
    /// </summary>
    public delegate void TemplateRowUpdatedEventHandler(object sender, TemplateRowUpdatedEventArgs e);
    /// <summary>
    /// Represents a method that handles the <see cref="DdiDataAdapter.RowUpdating"/> event.
    /// </summary>
    public delegate void TemplateRowUpdatingEventHandler(object sender, TemplateRowUpdatingEventArgs e);

    /// <summary>
    /// The handler receives both the SQL before and after rewriting through SqlUpdatedEventArgs.
    /// </summary>
    public delegate void OnSqlUpdated(SqlUpdatedEventArgs args);
}
