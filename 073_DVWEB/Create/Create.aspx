<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB.Create" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:Table ID="tabCreate" runat="server">
        <asp:TableRow ID="trCreateDashboard" runat="server"><asp:TableCell><a id="A3" runat="server" href="~/Create/Dashboard.aspx"><asp:Label ID="Label5" runat="server" Text="Dashboard" /></a></asp:TableCell></asp:TableRow>
        <asp:TableRow ID="trCreatePivot" runat="server"><asp:TableCell><a id="A5" runat="server" href="~/Create/PivotTable.aspx"><asp:Label ID="Label6" runat="server" Text="Pivot table" /></a></asp:TableCell></asp:TableRow>
    </asp:Table>
</asp:Content>
