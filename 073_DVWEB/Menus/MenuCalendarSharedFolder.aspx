<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Menus_MenuCalendarSharedFolder" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content0" ContentPlaceHolderID="head" runat="server">
    <zvs:StylePlaceHolder ID="StylePlaceHolder1" runat="server"><zvs:Style ID="Style1" runat="server" /></zvs:StylePlaceHolder>
</asp:Content>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <div id="zalviroCalendarFolder" runat="server" class="zalviroCalendarFolder"></div>
    <asp:ObjectDataSource ID="dsCalendarItems" runat="server" TypeName="DVWEB.DWMenuItems" SelectMethod="GetGridItems" />
    <zv:GridView ID="gridCalendarItems" runat="server" Visible="false" />
</asp:Content>
