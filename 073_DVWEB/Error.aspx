<%@ Page Language="C#" AutoEventWireup="true" Inherits="DVWEB_Error" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
        <zv:HighlightLabel ID="labError" runat="server" />
        <p><asp:Label ID="labUrlTitle" runat="server" Text="URL: " /><asp:Label ID="labUrl" runat="server" Text='<%# HttpUtility.HtmlEncode(ViewData.Url) %>' /></p>
        <p><asp:Label ID="labSourceTitle" runat="server" Text="Source: " /><asp:Label ID="labSource" runat="server" Text='<%# HttpUtility.HtmlEncode(ViewData.Ex.Source) %>' /></p>
        <p><asp:Label ID="labMessageTitle" runat="server" Text="Message: " /><asp:Label ID="labMessage" runat="server" Text='<%# HttpUtility.HtmlEncode(ViewData.Ex.Message) %>' /></p>
        <p><asp:Label ID="labStackTraceTitle" runat="server" Text="Stack trace: " /></p><pre><asp:Label ID="labStackTrace" runat="server" Text='<%# HttpUtility.HtmlEncode(ViewData.Ex.StackTrace) %>' /></pre>
        <asp:HyperLink ID="linkBackToHome" runat="server" NavigateUrl="~/Default.aspx" Text="Home" />
    </form>
</body>
</html>
