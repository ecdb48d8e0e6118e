/*
 * Declares an internal holder for a static message table and three delegate types for web UI
 * events: a password change, a time picker change, and a handler that returns a StateBag.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Net;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Net.Mail;
using System.ServiceModel;

using System.Resources;


using System.Drawing.Imaging;

using ZalviRo.Web;
using ZalviRo.Web.Protocol;
using ZalviRo.Web.UI.Controls;
using ZalviRo.DataFormat.Converters;
using ZalviRo.Driver.WCF;
using ZalviRo.MS.OData.Server.Configuration;





using URLEncoder = System.Net.WebUtility;

using ZalviRo.Core;

using System.Dynamic;
using System.Web.Script.Serialization;


#pragma warning disable 1591
internal class MessageTables {
    /// <summary>
    /// It has no initializer here, so it stays null until other code assigns it; it maps string
    /// keys to integers.
    /// </summary>
    internal static Dictionary<string, int> enMessageTable;
}
#pragma warning restore 1591

#pragma warning disable 1573, 1572, 1591

/// <summary>
///ChangePwdEventHandler delegate.
///</summary>
public delegate void ChangePwdEventHandler(
  System.Object sender, System.EventArgs e);

/// <summary>
///TimePickerEventHandler delegate.
///</summary>
public delegate void TimePickerEventHandler(Object sender, TimePickerEventArgs e);

/// <summary>
///StateBagEventHandler delegate.
///</summary>
public delegate System.Web.UI.StateBag StateBagEventHandler(System.Object sender, System.EventArgs e);
#pragma warning restore 1572, 1591
