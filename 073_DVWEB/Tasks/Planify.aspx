<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Tasks_Planify" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:HyperLink ID="ASchedules" runat="server" NavigateUrl="~/Tasks/Schedules.aspx" Text="Schedules" />
    <asp:HyperLink ID="ATasks" runat="server" NavigateUrl="~/Tasks/Tasks.aspx" Text="Tasks" />
    <asp:HyperLink ID="butImport" runat="server" NavigateUrl="~/Tasks/ImportTasks.aspx" Text="Import" />
</asp:Content>
