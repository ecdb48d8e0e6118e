<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Secure_Secure" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<%@ Register TagPrefix="dv" TagName="SecureUserEditor" Src="~/Secure/SecureUserEditor.ascx" %>
<%@ Register TagPrefix="dv" TagName="SecureGroupEditor" Src="~/Secure/SecureGroupEditor.ascx" %>
<%@ Register TagPrefix="dv" TagName="SecurePropEditor" Src="~/Secure/SecurePropEditor.ascx" %>
<asp:Content ID="Content0" ContentPlaceHolderID="head" runat="server">
    <zvs:StylePlaceHolder ID="StylePlaceHolder1" runat="server"><zvs:Style ID="Style11" runat="server" /></zvs:StylePlaceHolder>
</asp:Content>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:TextBox ID="txtSearch" runat="server" />
    <h3>Users</h3>
    <ul><asp:Repeater ID="rptSecureUsers" runat="server"><ItemTemplate><li data-user='<%# Eval("UserID") %>'><%# Eval("UserID") %> <%# Eval("UserLastName") %></li></ItemTemplate></asp:Repeater></ul>
    <h3>Groups</h3>
    <ul><asp:Repeater ID="rptSecureGroups" runat="server"><ItemTemplate><li data-group='<%# Eval("GroupID") %>'><%# Eval("GroupID") %> <%# Eval("GroupTitle") %></li></ItemTemplate></asp:Repeater></ul>
    <dv:SecureUserEditor ID="secureUserEditor" runat="server" />
    <dv:SecureGroupEditor ID="secureGroupEditor" runat="server" />
    <dv:SecurePropEditor ID="securePropEditor" runat="server" />
    <h3>Properties</h3>
    <ul><asp:Repeater ID="rptSecureProperties" runat="server"><ItemTemplate><li><%# Eval("PropName") %></li></ItemTemplate></asp:Repeater></ul>
    <h3>Menus</h3>
    <ul><asp:Repeater ID="rptSecureMenus" runat="server"><ItemTemplate><li data-menu='<%# Eval("MenuID") %>'><%# Eval("MenuAlias") %> (<%# Eval("MenuPath") %>)</li></ItemTemplate></asp:Repeater></ul>
    <asp:Literal ID="Literal1" runat="server" />
</asp:Content>
