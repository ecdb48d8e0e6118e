<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="Parameters_Identification" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<%@ Register TagPrefix="dv" TagName="ChangePwd" Src="~/ChangePwdControl.ascx" %>
<%@ Register TagPrefix="dv" TagName="DataSourceLogins" Src="~/DataSourceLoginsControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <table>
        <tr><td>User</td><td><asp:Label ID="labDVUserName" runat="server" /></td></tr>
        <tr><td>Groups</td><td><asp:ListBox ID="lbDVGroups" runat="server" /></td></tr>
        <tr><td>Address</td><td><asp:Label ID="labIP" runat="server" /></td></tr>
    </table>
    <asp:Panel ID="panWinInfo" runat="server">
        <p>Windows user <asp:Label ID="labWinUserName" runat="server" /></p>
        <asp:ListBox ID="lbWinGroups" runat="server" />
    </asp:Panel>
    <% if (CanChangePassword) { %><dv:ChangePwd ID="ctrlChangePwd" runat="server" /><% } %>
    <h3>Data source logins</h3>
    <dv:DataSourceLogins ID="ctrlDataSourceLogins" runat="server" />
    <asp:Panel ID="panPowerBIAuthentication" runat="server">
        <p>Power BI <asp:TextBox ID="txtAzurePBIXUser" runat="server" ReadOnly="true" /> <asp:Label ID="RefreshTokenDefined" runat="server" />
           <asp:Button ID="butCreateRefreshToken" runat="server" Text="Sign in" OnClick="CreateRefreshToken_Click" /></p>
    </asp:Panel>
    <asp:Panel ID="panPowerBILogin" runat="server">
        <p><asp:TextBox ID="txtPBIXUser" runat="server" /> <asp:TextBox ID="txtPBIXPassword" runat="server" TextMode="Password" />
           <asp:Button ID="butApplyPowerBILogin" runat="server" Text="Apply" OnClick="ApplyPowerBILogin_Click" /></p>
    </asp:Panel>
    <asp:Panel ID="panOAuth2ClientIDs" runat="server" Visible="false">
        <h3>OAuth2 client IDs</h3>
        <p>Token endpoint <asp:TextBox ID="txtOAuth2Endpoint" runat="server" ReadOnly="true" /></p>
        <ul id="oauth2Clients"></ul>
        <p><input type="text" id="txtClientName" /> <input type="text" id="txtRedirectUri" /> <input type="button" value="Add" onclick="addClient()" /></p>
        <script type="text/javascript">
            function listClients() {
                PageMethods.GetClientsCredentials(function (clients) {
                    var ul = document.getElementById('oauth2Clients'); ul.innerHTML = '';
                    for (var i = 0; i < clients.length; i++) {
                        var li = document.createElement('li');
                        li.textContent = clients[i].Name + ' ' + clients[i].ClientID + ' ' + clients[i].Secret;
                        var del = document.createElement('input'); del.type = 'button'; del.value = 'Delete';
                        del.onclick = (function (id) { return function () { PageMethods.DeleteOAuth2ClientID(id, listClients); }; })(clients[i].ClientID);
                        li.appendChild(del); ul.appendChild(li);
                    }
                });
            }
            function addClient() {
                PageMethods.GetNewOAuth2ClientID(function (id) {
                    PageMethods.CreateNewOAuth2ClientID(id, document.getElementById('txtClientName').value, [document.getElementById('txtRedirectUri').value], [], listClients);
                });
            }
            if (document.getElementById('oauth2Clients')) Sys.Application.add_load(listClients);
        </script>
    </asp:Panel>
</asp:Content>
