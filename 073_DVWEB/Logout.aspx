<%@ Page Language="C#" AutoEventWireup="true" Inherits="DVWEB_Logout" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="labLogout" runat="server" />
        <zv:HighlightLabel ID="labInfo" runat="server" />
        <p><asp:Literal ID="litThankYou" runat="server" Text="You are signed out." /></p>
        <asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="~/Login.aspx" Text="Sign in" />
    </form>
</body>
</html>
