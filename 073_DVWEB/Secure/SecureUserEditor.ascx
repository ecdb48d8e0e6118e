<%@ Control Language="C#" AutoEventWireup="true" Inherits="SecureUserEditor" %>
<asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
<table id="secureUserEditor">
    <tr><td>User</td><td><input type="text" id="txtUserName" /></td></tr>
    <tr><td>Name</td><td><input type="text" id="txtUserLastName" /></td></tr>
    <tr><td>Password</td><td><input type="password" id="txtUserPassword" /></td></tr>
    <tr><td>Active</td><td><input type="checkbox" id="chkUserActive" /></td></tr>
    <tr id="trChkConnectUser" runat="server"><td>CAL</td><td><input type="checkbox" id="chkUserCAL" /></td></tr>
    <tr><td>Web builder</td><td><input type="checkbox" id="chkUserWebBuilder" /></td></tr>
</table>
<asp:Literal ID="Literal1" runat="server" />
