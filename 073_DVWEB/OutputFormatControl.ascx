<%@ Control Language="C#" AutoEventWireup="true" Inherits="OutputFormatControl" %>
<asp:Panel ID="panOutputFormat" runat="server">
    <asp:Label ID="labOutputFormat" runat="server" AssociatedControlID="radFormat" />
    <asp:RadioButtonList ID="radFormat" runat="server" DataValueField="Format" DataTextField="Label" />
    <asp:DropDownList ID="ddlOthersFormat" runat="server" />
    <asp:Panel ID="panRoambiOptions" runat="server">
        <asp:Label ID="labRoambiAllViews" runat="server" /> <asp:CheckBox ID="chkRoambiAllViews" runat="server" />
        <asp:Label ID="labRoambiSheet" runat="server" /> <asp:TextBox ID="txtRoambiSheet" runat="server" />
        <asp:Label ID="labRoambiCell" runat="server" /> <asp:TextBox ID="txtRoambiCell" runat="server" />
    </asp:Panel>
    <asp:Panel ID="panPTDOptions" runat="server"><asp:HiddenField ID="hidPTDPresentation" runat="server" /></asp:Panel>
</asp:Panel>
