<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Parameters_Parameters" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <table>
        <tr><td><a href="View.aspx">View</a></td></tr>
        <tr><td><a href="Identification.aspx">Identification</a></td></tr>
        <tr><td><a href="HomePages.aspx">Home pages</a></td></tr>
        <tr id="trUsers" runat="server"><td><a href="Admin.aspx">Connected users</a></td></tr>
        <tr id="trSecure" runat="server"><td><a href="../Secure/Secure.aspx">Security</a></td></tr>
        <tr id="trMenuBuilder" runat="server"><td><a href="../Secure/MenuBuilder.aspx">Menu builder</a></td></tr>
    </table>
</asp:Content>
