<%@ Page Language="C#" AutoEventWireup="true" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title></title>
    <zvs:StylePlaceHolder ID="StylePlaceHolder1" runat="server" />
</head>
<body>
    <form id="form1" runat="server" defaultbutton="butOK">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:ImageButton ID="imaLogo" runat="server" ImageUrl="~/Images/logo.png" AlternateText="" />
        <asp:Table ID="Table1" runat="server">
            <asp:TableRow><asp:TableCell><asp:Label ID="labUID" runat="server" AssociatedControlID="txtUID" Text="User" /></asp:TableCell>
                <asp:TableCell><asp:TextBox ID="txtUID" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow><asp:TableCell><asp:Label ID="labPWD" runat="server" AssociatedControlID="txtPWD" Text="Password" /></asp:TableCell>
                <asp:TableCell><asp:TextBox ID="txtPWD" runat="server" TextMode="Password" /></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="trCheckCode"><asp:TableCell><asp:Label ID="labCheckCode" runat="server" AssociatedControlID="txtCheckCode" Text="Code" /></asp:TableCell>
                <asp:TableCell><asp:TextBox ID="txtCheckCode" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="trPictogram"><asp:TableCell><asp:Label ID="labPictogram" runat="server" Text="" /></asp:TableCell>
                <asp:TableCell><asp:Image ID="imaCheckCode" runat="server" ImageUrl="~/CheckCode.ashx" /></asp:TableCell></asp:TableRow>
        </asp:Table>
        <zv:ModernButton ID="butOK" runat="server" Text="OK" OnClick="OK_Click" />
        <zv:HighlightLabel ID="labError" runat="server" />
    </form>
</body>
</html>
