<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Publish_Flows" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <ul>
        <li><asp:HyperLink runat="server" NavigateUrl="~/Publish/EditRSS.aspx" Text="RSS" /></li>
    </ul>
</asp:Content>
