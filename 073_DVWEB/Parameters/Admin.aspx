<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB.Parameters.Admin" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:UpdatePanel ID="upanDWUsers" runat="server"><ContentTemplate>
        <zv:HighlightLabel ID="labLicenseInfo" runat="server" />
        <zv:GridView ID="gridDWUsers" runat="server" DataSourceID="dsDWUsers" AutoGenerateColumns="true" DataKeyNames="Name,IP"
            OnRowCreated="gridDWUsers_RowCreated" OnRowDeleted="gridDWUsers_RowDeleted">
            <Columns><asp:TemplateField><ItemTemplate><asp:ImageButton ID="imaDelete" runat="server" CommandName="Delete" /></ItemTemplate></asp:TemplateField></Columns>
        </zv:GridView>
        <asp:ObjectDataSource ID="dsDWUsers" runat="server" TypeName="DVWEB.DWUsers" SelectMethod="GetAllUsers" DeleteMethod="DeleteUser">
            <DeleteParameters><asp:Parameter Name="Name" /><asp:Parameter Name="IP" /></DeleteParameters>
        </asp:ObjectDataSource>
        <asp:Label ID="labError" runat="server" />
    </ContentTemplate></asp:UpdatePanel>
</asp:Content>
