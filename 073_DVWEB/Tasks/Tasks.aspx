<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Tasks_Tasks" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:UpdatePanel ID="upanTasks" runat="server"><ContentTemplate>
        <div id="divRunJob" runat="server"></div>
        <asp:TextBox ID="txtSearch" runat="server" />
        <asp:Button ID="butSearch" runat="server" Text="Search" OnClick="SearchTasksClick" />
        <asp:Button ID="butCancelSearch" runat="server" Text="X" Visible="false" OnClick="CancelSearchTasksClick" />
        <asp:Label ID="labTaskError" runat="server" Visible="false" CssClass="error" />
        <asp:HiddenField ID="hidTasksPageSize" runat="server" />
        <asp:ObjectDataSource ID="dsTaskItems" runat="server" TypeName="DVWEB.DWTasks" SelectMethod="GetGridTaskItems">
            <SelectParameters><asp:ControlParameter Name="searchTxt" ControlID="txtSearch" PropertyName="Text" ConvertEmptyStringToNull="true" /></SelectParameters>
        </asp:ObjectDataSource>
        <zv:GridView ID="gridTaskItems" runat="server" DataSourceID="dsTaskItems" AutoGenerateColumns="false" AllowPaging="true"
            OnRowCommand="gridTaskItems_RowCommand" OnRowCreated="gridTaskItems_RowCreated">
            <Columns>
                <asp:HyperLinkField DataTextField="TaskName" DataNavigateUrlFields="TaskURL" />
                <asp:BoundField DataField="TaskType" />
                <asp:BoundField DataField="TaskOwner" />
                <asp:BoundField DataField="LastError" />
                <asp:TemplateField><ItemTemplate>
                    <asp:LinkButton ID="lnkRun" runat="server" CommandName="RunTask" CommandArgument='<%# Eval("TaskName") %>' Visible='<%# Eval("CanRun") %>' Text="Run" />
                    <asp:LinkButton ID="lnkDelete" runat="server" CommandName="DeleteTask" CommandArgument='<%# Eval("TaskName") %>' Visible='<%# Eval("CanDelete") %>' Text="Delete" />
                </ItemTemplate></asp:TemplateField>
            </Columns>
        </zv:GridView>
        <zv:ModernButton ID="imaNewSQLTask" runat="server" Text="New SQL task" OnClick="NewSQLTaskClick" />
        <zv:ModernButton ID="imaNewGenericTask" runat="server" Text="New task" OnClick="NewGenericTaskClick" />
    </ContentTemplate></asp:UpdatePanel>
</asp:Content>
