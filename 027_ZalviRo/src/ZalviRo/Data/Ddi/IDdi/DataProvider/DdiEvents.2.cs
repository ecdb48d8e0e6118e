/*
 * Two event-handler delegate types, each taking the sender and a template row-update argument
 * object.
 */
using System.Data.Common;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
  public delegate void TemplateRowUpdatedEventHandler(object sender, TemplateRowUpdatedEventArgs e);

  public delegate void TemplateRowUpdatingEventHandler(object sender, TemplateRowUpdatingEventArgs e);
}
