using System.Web;
using ggo;
using ggo.Html;
using ggo.Http;
using ggo.Web.Localization;
using ggo.Web.UI;
using ggo.Web.UI.Html;
using ggo.Web.UI.Localization;
using ggo.FileSystem;
using ggo.Win32;
using ggo.Collections.Generic;
using DVBLL;
using DVWEB;
using DVWEB.ResourceProvider;

namespace DVWEB
{
    /////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////
    public class Menus_QueryWithRWSState : Menus_QueryImpl, IHttpAsyncHandler, System.Web.SessionState.IRequiresSessionState
    {

    }

}
