<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Tasks_Schedules" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:UpdatePanel ID="upanSchedules" runat="server"><ContentTemplate>
        <asp:TextBox ID="txtSearch" runat="server" />
        <asp:Button ID="butSearch" runat="server" Text="Search" OnClick="SearchSchedulesClick" />
        <asp:Button ID="butCancelSearch" runat="server" Text="X" Visible="false" OnClick="CancelSearchSchedulesClick" />
        <asp:Label ID="labTaskError" runat="server" Visible="false" CssClass="error" />
        <asp:HiddenField ID="hidSchedsPageSize" runat="server" />
        <asp:Button ID="btnSchedsPageSize" runat="server" style="display:none" OnClick="SetSchedulesPageSize_Click" />
        <asp:ObjectDataSource ID="dsScheduleItems" runat="server" TypeName="DVWEB.DWTasks" SelectMethod="GetGridScheduleItems">
            <SelectParameters><asp:ControlParameter Name="searchTxt" ControlID="txtSearch" PropertyName="Text" ConvertEmptyStringToNull="true" /></SelectParameters>
        </asp:ObjectDataSource>
        <zv:GridView ID="gridScheduleItems" runat="server" DataSourceID="dsScheduleItems" AutoGenerateColumns="false" AllowPaging="true"
            OnRowCommand="gridScheduleItems_RowCommand" OnRowCreated="gridScheduleItems_RowCreated">
            <Columns>
                <asp:HyperLinkField DataTextField="ScheduleName" DataNavigateUrlFields="ScheduleURL" />
                <asp:BoundField DataField="Frequency" />
                <asp:BoundField DataField="Status" />
                <asp:BoundField DataField="LastRunTime" />
                <asp:BoundField DataField="NextRunTime" />
                <asp:BoundField DataField="LastRunError" />
                <asp:TemplateField><ItemTemplate>
                    <asp:LinkButton ID="lnkRun" runat="server" CommandName="RunSchedule" CommandArgument='<%# Eval("ScheduleName") %>' Visible='<%# Eval("CanRun") %>' Text="Run" />
                    <asp:LinkButton ID="lnkShortcut" runat="server" CommandName="DisplayShortcut" CommandArgument='<%# Eval("ScheduleName") %>' Text="Shortcut" />
                    <asp:LinkButton ID="lnkDelete" runat="server" CommandName="DeleteSchedule" CommandArgument='<%# Eval("ScheduleName") %>' Visible='<%# Eval("CanDelete") %>' Text="Delete" />
                </ItemTemplate></asp:TemplateField>
            </Columns>
        </zv:GridView>
        <zv:ModernButton ID="imaNew" runat="server" Text="New schedule" OnClick="NewScheduleClick" />
    </ContentTemplate></asp:UpdatePanel>
    <asp:Label ID="ShareTitle" runat="server" />
    <asp:UpdatePanel ID="upanShare" runat="server"><ContentTemplate>
        <asp:Label ID="labRunShortcut" runat="server" />
        <asp:TextBox ID="txtRunShortcut" runat="server" ReadOnly="true" />
    </ContentTemplate></asp:UpdatePanel>
</asp:Content>
