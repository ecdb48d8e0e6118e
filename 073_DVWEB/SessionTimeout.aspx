<%@ Page Language="C#" AutoEventWireup="true" Inherits="SessionTimeout" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
    <form id="form1" runat="server">
        <asp:HyperLink ID="linkDefault" runat="server" NavigateUrl="~/Default.aspx" />
        <p><asp:Label ID="labUAL" runat="server" /></p>
    </form>
</body>
</html>
