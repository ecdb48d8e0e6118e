<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="PivotTable" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content0" ContentPlaceHolderID="head" runat="server">
    <zvs:StylePlaceHolder ID="PageStyleHolder" runat="server"><zvs:Style ID="Style1" runat="server" /><zvs:Style ID="Style2" runat="server" /><zvs:Style ID="Style3" runat="server" /><zvs:Style ID="Style4" runat="server" /><zvs:Style ID="Style5" runat="server" /><zvs:Style ID="Style6" runat="server" /><zvs:Style ID="Style7" runat="server" /></zvs:StylePlaceHolder>
</asp:Content>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <%-- the pivot table is built in the browser and saved through the page method SavePivotTable --%>
    <div id="zalviroPivotTable"></div>
</asp:Content>
