<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB.Support" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <p><asp:Label ID="labCompanyZalviRo" runat="server" /><asp:Label ID="labCompanyVelrabex" runat="server" /></p>
    <asp:Panel ID="panAddressSupport" runat="server"><asp:Label ID="labAddressZalviRo" runat="server" /><asp:Label ID="labAddressVelrabex" runat="server" /></asp:Panel>
    <asp:Panel ID="panPhoneSupport" runat="server"><asp:Label ID="labPhoneZalviRo" runat="server" /><asp:Label ID="labPhoneVelrabex" runat="server" /></asp:Panel>
    <asp:Panel ID="panMailSupport" runat="server"><asp:HyperLink ID="hypMailZalviRo" runat="server" /><asp:HyperLink ID="hypMailVelrabex" runat="server" /></asp:Panel>
    <asp:Panel ID="panContactSupport" runat="server"><asp:Label ID="labContactZalviRo" runat="server" /><asp:Label ID="labContactVelrabex" runat="server" /></asp:Panel>
    <asp:Panel ID="panWebSiteSupport" runat="server"><asp:HyperLink ID="hypWebSiteZalviRo" runat="server" /><asp:HyperLink ID="hypWebSiteVelrabex" runat="server" /></asp:Panel>
</asp:Content>
