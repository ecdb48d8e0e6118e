/*
 * Stores an IgnoreUAL checker in Context.Items during Init, so checkUAL later in the request uses
 * it instead of the redirecting default.
 */
using System;

public partial class DVWEB_MasterPageViewIgnoreUAL : System.Web.UI.MasterPage
{
    protected void Page_Init(object sender, EventArgs e)
    {
        String vTest = ContentPlaceHolder1.Page.GetType().FullName;

        ICheckUALAndAdvise checkUALIgnorer = new IgnoreUAL();
        this.Context.Items["ICheckUALAndAdvise"] = checkUALIgnorer;
    }
}
