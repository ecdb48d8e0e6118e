<%@ Control Language="C#" AutoEventWireup="true" Inherits="SecureGroupEditor" %>
<asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
<table id="secureGroupEditor">
    <tr><td><asp:Literal ID="Literal1" runat="server" Text="Group" /></td><td><input type="text" id="txtGroupName" /></td></tr>
    <tr><td><asp:Literal ID="Literal2" runat="server" Text="Title" /></td><td><input type="text" id="txtGroupTitle" /></td></tr>
    <tr><td><asp:Literal ID="Literal3" runat="server" Text="Users" /></td><td><select id="lstGroupUsers" multiple="multiple"></select></td></tr>
    <tr><td><asp:Literal ID="Literal4" runat="server" Text="Menus" /></td><td><select id="lstGroupMenus" multiple="multiple"></select></td></tr>
    <tr><td><asp:Literal ID="Literal5" runat="server" Text="Rights" /></td><td><select id="lstGroupRights" multiple="multiple"></select></td></tr>
    <tr><td><asp:Literal ID="Literal6" runat="server" Text="Data sources" /></td><td><select id="lstGroupDDIs" multiple="multiple"></select></td></tr>
</table>
