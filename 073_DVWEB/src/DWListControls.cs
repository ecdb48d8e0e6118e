using System;
using System.Security.Principal;

using System.Data.Odbc;
using System.Data.OleDb;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DVBLL;

/// <summary>
/// ValueListEventHandler delegate.
///</summary>
public delegate void ListValuesEventHandler(System.Object sender, ListValuesEventArgs e);
