<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Tasks_GenericTask" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:TextBox ID="txtTaskName" runat="server" />
    <asp:TextBox ID="txtComment" runat="server" />
    <asp:TextBox ID="txtRunCommand" runat="server" />
    <asp:CheckBox ID="chkCriticalTask" runat="server" />
    <asp:CheckBox ID="chkSendMailWhenFail" runat="server" AutoPostBack="true" OnCheckedChanged="SendMailWhenFail_CheckedChanged" />
    <asp:CheckBox ID="chkSendErrorEventViewer" runat="server" />
    <asp:Table ID="TabMail" runat="server"><asp:TableRow><asp:TableCell>
        <asp:TextBox ID="txtMailFrom" runat="server" /> <asp:TextBox ID="txtMailTo" runat="server" />
        <asp:TextBox ID="txtMailSubject" runat="server" /> <asp:TextBox ID="txtMailBody" runat="server" TextMode="MultiLine" />
    </asp:TableCell></asp:TableRow></asp:Table>
    <zv:HighlightLabel ID="labTaskError" runat="server" />
    <asp:Button ID="butFinish" runat="server" Text="OK" OnClick="FinishClick" />
    <input type="button" value="Cancel" onclick="location.href='Tasks.aspx'" />
</asp:Content>
