<%@ Control Language="C#" AutoEventWireup="true" Inherits="SecurePropEditor" %>
<asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
<table id="securePropEditor">
    <tr><td>Property</td><td><input type="text" id="txtPropName" /></td></tr>
    <tr><td>Type</td><td><select id="lstPropType"></select></td></tr>
    <tr><td>Value</td><td><input type="text" id="txtPropValue" /></td></tr>
</table>
