<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Tasks_ImportTasks" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <zv:HighlightLabel ID="labError" runat="server" />
    <asp:Panel ID="panImportTasksInfos" runat="server">
        <asp:Button ID="butInfosContinue" runat="server" Text="Continue" OnClick="ClickInfosContinue" />
        <asp:Button ID="butInfosCancel" runat="server" Text="Cancel" OnClick="ClickCancel" />
    </asp:Panel>
    <asp:Panel ID="panImportTasks" runat="server">
        <asp:FileUpload ID="XMLFileUpload" runat="server" />
        <asp:CheckBox ID="chkConvertPaths" runat="server" />
        <asp:CheckBox ID="chkOverwriteTasks" runat="server" />
        <asp:Button ID="butBackImport" runat="server" Text="Back" OnClick="ClickBackImportTasks" />
        <asp:Button ID="butImport" runat="server" Text="Import" OnClick="ClickImportTasks" />
    </asp:Panel>
    <asp:Panel ID="panResImport" runat="server">
        <asp:Label ID="labResImportTasks" runat="server" />
        <asp:Button ID="butBackFinish" runat="server" Text="Back" OnClick="ClickBackFinishTasks" />
        <asp:Button ID="butFinish" runat="server" Text="Finish" OnClick="ClickFinishImport" />
    </asp:Panel>
</asp:Content>
