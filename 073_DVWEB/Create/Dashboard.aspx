<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Create_Dashboard" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <%-- the dashboard is built in the browser and saved through the page methods SaveEbisDashboard / DeleteEbisDashboard --%>
    <div id="zalviroDashboard"></div>
</asp:Content>
