<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Tasks_RunSchedule" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:UpdatePanel ID="upanSchedules" runat="server"><ContentTemplate>
        <zv:HighlightLabel ID="labError" runat="server" />
        <zv:GridView ID="gridScheduleItem" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="ScheduleName" />
                <asp:BoundField DataField="Status" />
                <asp:BoundField DataField="LastRunTime" />
                <asp:BoundField DataField="NextRunTime" />
                <asp:BoundField DataField="LastRunError" />
            </Columns>
        </zv:GridView>
    </ContentTemplate></asp:UpdatePanel>
</asp:Content>
