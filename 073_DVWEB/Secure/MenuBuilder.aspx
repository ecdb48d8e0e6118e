<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB.DVWEB_Secure_MenuBuilder" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content0" ContentPlaceHolderID="head" runat="server">
    <zvs:StylePlaceHolder ID="StylePlaceHolder1" runat="server"><zvs:Style ID="Style11" runat="server" /><zvs:Style ID="Style1" runat="server" /></zvs:StylePlaceHolder>
</asp:Content>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <div id="zalviroTreeMenu" runat="server"></div>
</asp:Content>
