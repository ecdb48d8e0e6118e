<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB.TermsConditions" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:Panel ID="panZalviRoLicenseAgreement" runat="server"><asp:Label ID="Label1" runat="server" Text="The terms and conditions of the licence agreement of the product." /></asp:Panel>
    <asp:Panel ID="panVelrabexLicenseAgreement" runat="server">The terms and conditions of the licence agreement of the product.</asp:Panel>
</asp:Content>
