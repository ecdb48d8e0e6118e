<%@ Control Language="C#" AutoEventWireup="true" Inherits="GroupsControl" %>
<asp:Panel ID="panGroup" runat="server">
    <asp:TextBox ID="txtGroups" runat="server" />
    <asp:ImageButton ID="butLoadGroups" runat="server" ImageUrl="~/Images/groups.png" AlternateText="..." OnClick="LoadGroups_Click" />
    <asp:ListView ID="lvGroups" runat="server" DataSourceID="dsGroups" OnItemDataBound="lvGroups_ItemDataBound" OnPagePropertiesChanging="lvGroups_PagePropertiesChanging">
        <LayoutTemplate><ul><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></ul></LayoutTemplate>
        <ItemTemplate><li><asp:CheckBox ID="ckGroup" runat="server" Text='<%# Eval("GroupID") %>' /></li></ItemTemplate>
    </asp:ListView>
    <asp:ObjectDataSource ID="dsGroups" runat="server" TypeName="DVWEB.DWSecure" SelectMethod="GetSecureGroupItems">
        <SelectParameters><asp:Parameter Name="company" DefaultValue="__defaultZalviRoCompany" /></SelectParameters>
    </asp:ObjectDataSource>
    <asp:ImageButton ID="butOK" runat="server" ImageUrl="~/Images/ok.png" AlternateText="OK" OnClick="OK_Click" />
    <asp:ImageButton ID="butCancel" runat="server" ImageUrl="~/Images/cancel.png" AlternateText="Cancel" OnClick="Cancel_Click" />
    <zv:HighlightLabel ID="labError" runat="server" />
</asp:Panel>
