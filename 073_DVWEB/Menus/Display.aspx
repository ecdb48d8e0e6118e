<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Menus_Display" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content0" ContentPlaceHolderID="head" runat="server">
    <zvs:StylePlaceHolder ID="StylePlaceHolder1" runat="server"><zvs:Style ID="Style1" runat="server" /></zvs:StylePlaceHolder>
</asp:Content>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <iframe id="ifrContent" runat="server" name="viewContent" style="width:100%;height:80vh;border:0"></iframe>
</asp:Content>
