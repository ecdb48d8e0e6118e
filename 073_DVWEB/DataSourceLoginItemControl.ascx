<%@ Control Language="C#" AutoEventWireup="true" Inherits="DataSourceLoginItemControl" %>
<asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
<zv:HighlightLabel ID="labError" runat="server" />
<table>
    <tr><td><asp:Label ID="labDataSource" runat="server" Text="Data source" /></td><td><asp:DropDownList ID="ddlDataSource" runat="server" AutoPostBack="true" /></td></tr>
    <tr><td><asp:Label ID="labUserID" runat="server" /></td>
        <td><asp:TextBox ID="txtUserID" runat="server" />
            <div id="divButtonGetProjects" runat="server"><asp:Button ID="ButtonGetProjects" runat="server" Text="Projects" OnClick="ButtonGetProjects_Click" /></div>
            <div id="divGoogleConsole" runat="server"><asp:HyperLink ID="lnkGoogleConsole" runat="server" Target="_blank" NavigateUrl="https://console.developers.google.com" Text="Google console" /></div>
            <div id="divImgWait" runat="server"></div>
            <div id="divComboProjectsId" runat="server"><asp:DropDownList ID="DropDownListBQProjectsId" runat="server" AutoPostBack="true" /></div></td></tr>
    <tr id="trPassword" runat="server"><td><asp:Label ID="labPassword" runat="server" /></td>
        <td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
            <div id="divGenerateRefreshToken" runat="server"><asp:HyperLink ID="lnkGetBQAuthorizationCode" runat="server" Target="_blank" Text="Authorization code" /></div></td></tr>
</table>
