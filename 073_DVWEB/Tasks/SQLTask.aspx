<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Tasks_SQLTask" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:UpdatePanel ID="upanGeneral" runat="server"><ContentTemplate>
        <asp:Label ID="labGeneralTitle" runat="server" />
        <asp:Label ID="labTaskName" runat="server" AssociatedControlID="txtTaskName" /> <asp:TextBox ID="txtTaskName" runat="server" />
        <asp:Label ID="labComment" runat="server" AssociatedControlID="txtComment" /> <asp:TextBox ID="txtComment" runat="server" />
        <asp:Label ID="labDataSource" runat="server" AssociatedControlID="txtDataSource" /> <asp:TextBox ID="txtDataSource" runat="server" />
        <asp:Label ID="labUserID" runat="server" AssociatedControlID="txtUserID" /> <asp:TextBox ID="txtUserID" runat="server" />
        <asp:Label ID="labPassword" runat="server" AssociatedControlID="txtPassword" /> <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
        <zv:HighlightLabel ID="labWarningPassword" runat="server" />
        <asp:Label ID="labSQL" runat="server" AssociatedControlID="txtSQL" /> <asp:TextBox ID="txtSQL" runat="server" TextMode="MultiLine" />
    </ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanFail" runat="server"><ContentTemplate>
        <asp:Table ID="TabFail" runat="server"><asp:TableRow><asp:TableCell>
            <asp:Label ID="labFailTitle" runat="server" />
            <asp:CheckBox ID="chkCriticalTask" runat="server" />
            <asp:CheckBox ID="chkSendMailWhenFail" runat="server" AutoPostBack="true" OnCheckedChanged="SendMailWhenFail_CheckedChanged" />
            <asp:CheckBox ID="chkSendErrorEventViewer" runat="server" />
        </asp:TableCell></asp:TableRow></asp:Table>
        <asp:Table ID="TabMail" runat="server"><asp:TableRow><asp:TableCell>
            <asp:TextBox ID="txtMailFrom" runat="server" /> <asp:TextBox ID="txtMailTo" runat="server" />
            <asp:TextBox ID="txtMailSubject" runat="server" /> <asp:TextBox ID="txtMailBody" runat="server" TextMode="MultiLine" />
        </asp:TableCell></asp:TableRow></asp:Table>
    </ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanSave" runat="server"><ContentTemplate>
        <zv:HighlightLabel ID="labTaskError" runat="server" />
        <asp:Button ID="butFinish" runat="server" Text="OK" OnClick="FinishClick" />
        <input type="button" id="butCancel" runat="server" value="Cancel" onclick="location.href='Tasks.aspx'" />
    </ContentTemplate></asp:UpdatePanel>
</asp:Content>
