<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Tasks_ExportTask" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<%@ Register TagPrefix="dv" TagName="Params" Src="~/ParamsControl.ascx" %>
<%@ Register TagPrefix="dv" TagName="OutputFormat" Src="~/OutputFormatControl.ascx" %>
<asp:Content ID="Content0" ContentPlaceHolderID="head" runat="server">
    <zvs:StylePlaceHolder ID="StylePlaceHolder1" runat="server"><zvs:Style ID="Style1" runat="server" /></zvs:StylePlaceHolder>
</asp:Content>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:UpdatePanel ID="upanGeneral" runat="server"><ContentTemplate>
        <asp:Label ID="labGeneralTitle" runat="server" />
        <asp:Label ID="labName" runat="server" AssociatedControlID="txtTaskName" /> <asp:TextBox ID="txtTaskName" runat="server" />
        <asp:Label ID="labComment" runat="server" AssociatedControlID="txtComment" /> <asp:TextBox ID="txtComment" runat="server" />
        <asp:Label ID="lebSourceTitle" runat="server" />
        <asp:Label ID="labMenuAlias" runat="server" /> <asp:Label ID="valMenuAlias" runat="server" />
        <asp:Label ID="labMenuItem" runat="server" /> <asp:Label ID="valMenuItem" runat="server" />
        <asp:Table ID="tabSource" runat="server">
            <asp:TableRow ID="SourceRelPathRow" runat="server" Visible="false"><asp:TableCell><asp:Label ID="labRelativePath" runat="server" /> <asp:Label ID="valRelativePath" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="SourceItemNameRow" runat="server" Visible="false"><asp:TableCell><asp:Label ID="labItemName" runat="server" /> <asp:Label ID="valItemName" runat="server" /></asp:TableCell></asp:TableRow>
        </asp:Table>
    </ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanTaskParams" runat="server"><ContentTemplate>
        <asp:Table ID="ParamSection" runat="server">
            <asp:TableRow runat="server"><asp:TableCell><asp:Label ID="labParamTitle" runat="server" /> <dv:Params ID="ParamsControl1" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="ParamIterateRow" runat="server"><asp:TableCell>
                <asp:CheckBox ID="chkParamIterateOn" runat="server" AutoPostBack="true" OnCheckedChanged="ParamIterate_CheckedChange" />
                <asp:DropDownList ID="ddlParamIterateOn" runat="server" Enabled="false" />
            </asp:TableCell></asp:TableRow>
        </asp:Table>
        <asp:UpdateProgress ID="uproParams" runat="server" AssociatedUpdatePanelID="upanTaskParams" />
    </ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanDest" runat="server"><ContentTemplate><asp:Panel ID="panDest" runat="server">
        <asp:Label ID="labDestTitle" runat="server" />
        <asp:Label ID="labOutputFormat" runat="server" />
        <dv:OutputFormat ID="CtrlOutputFormat" runat="server" OnFormatChanged="CtrlOutputFormat_FormatChanged" />
        <asp:Table ID="tabDest" runat="server">
            <asp:TableRow ID="DirDestRow" runat="server"><asp:TableCell>
                <asp:Label ID="labDirDest" runat="server" AssociatedControlID="txtDirDest" /> <asp:TextBox ID="txtDirDest" runat="server" />
                <asp:HiddenField ID="outMenuAlias" runat="server" /> <asp:HiddenField ID="outSharedFolder" runat="server" />
                <asp:HiddenField ID="outRelPath" runat="server" /> <asp:HiddenField ID="outDestQS" runat="server" />
                <asp:Image ID="butBrowse" runat="server" />
                <asp:CustomValidator ID="valDest" runat="server" OnServerValidate="CheckDestination" Text="*" />
            </asp:TableCell></asp:TableRow>
            <asp:TableRow ID="FileDestRow" runat="server"><asp:TableCell><asp:Label ID="labFileDest" runat="server" AssociatedControlID="txtFileDest" /> <asp:TextBox ID="txtFileDest" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="FMTFileRow" runat="server"><asp:TableCell>
                <asp:Label ID="labFMTFile" runat="server" AssociatedControlID="txtFormatFile" /> <asp:TextBox ID="txtFormatFile" runat="server" AutoPostBack="true" OnTextChanged="ChangeFormatFile" />
                <asp:CustomValidator ID="valFMTFile" runat="server" OnServerValidate="CheckFMTFile" Text="*" />
            </asp:TableCell></asp:TableRow>
            <asp:TableRow ID="TableDestRow" runat="server"><asp:TableCell><asp:Label ID="labTableDest" runat="server" AssociatedControlID="txtTableDest" /> <asp:TextBox ID="txtTableDest" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="FileSuffixRow" runat="server"><asp:TableCell><asp:Label ID="labSuffix" runat="server" AssociatedControlID="ddlSuffix" /> <asp:DropDownList ID="ddlSuffix" runat="server"><asp:ListItem Value="" /></asp:DropDownList></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="DBWriteModeRow" runat="server"><asp:TableCell><asp:Label ID="labWriteMode" runat="server" AssociatedControlID="ddlWriteMode" />
                <asp:DropDownList ID="ddlWriteMode" runat="server"><asp:ListItem Value="ERASEDATA" /><asp:ListItem Value="APPEND" /></asp:DropDownList></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="ExcelSheetRow" runat="server"><asp:TableCell><asp:Label ID="labSheet" runat="server" AssociatedControlID="txtSheet" /> <asp:TextBox ID="txtSheet" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="ExcelCellRow" runat="server"><asp:TableCell><asp:Label ID="labCell" runat="server" AssociatedControlID="txtCell" /> <asp:TextBox ID="txtCell" runat="server" /></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="ExcelModeRow" runat="server"><asp:TableCell><asp:Label ID="labExcelWriteMode" runat="server" AssociatedControlID="ddlExcelWriteMode" />
                <asp:DropDownList ID="ddlExcelWriteMode" runat="server"><asp:ListItem Value="ERASESHEET" /><asp:ListItem Value="APPEND" /><asp:ListItem ID="liInsertExcel" runat="server" Value="INSERT" /></asp:DropDownList></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="RoambiRow1" runat="server"><asp:TableCell><asp:CheckBox ID="chkAllViewsInSameSheet" runat="server" AutoPostBack="true" OnCheckedChanged="chkAllViewsInSameSheet_CheckedChanged" /></asp:TableCell></asp:TableRow>
            <asp:TableRow ID="RoambiRow2" runat="server"><asp:TableCell><asp:CheckBox ID="chkIncludeRowHeadings" runat="server" /></asp:TableCell></asp:TableRow>
        </asp:Table>
        <asp:UpdatePanel ID="upanOutCnx" runat="server"><ContentTemplate>
            <asp:Table ID="tabOutputCnx" runat="server">
                <asp:TableRow runat="server"><asp:TableHeaderCell ID="TableHeaderCell22" runat="server"><asp:Label ID="labOutputCnxTitle" runat="server" /></asp:TableHeaderCell></asp:TableRow>
                <asp:TableRow runat="server"><asp:TableCell>
                    <asp:Label ID="labUserID" runat="server" AssociatedControlID="txtUserId" /> <asp:TextBox ID="txtUserId" runat="server" />
                    <asp:Label ID="labPwd" runat="server" AssociatedControlID="txtPwd" /> <asp:TextBox ID="txtPwd" runat="server" TextMode="Password" />
                    <zv:HighlightLabel ID="labWarningPassword" runat="server" Visible="false" />
                </asp:TableCell></asp:TableRow>
            </asp:Table>
        </ContentTemplate></asp:UpdatePanel>
        <asp:UpdateProgress ID="uproDest" runat="server" AssociatedUpdatePanelID="upanDest" />
    </asp:Panel></ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanAlert" runat="server"><ContentTemplate>
        <asp:Table ID="TabAlert" runat="server">
            <asp:TableRow runat="server"><asp:TableCell>
                <asp:Label ID="labAlertTitle" runat="server" />
                <asp:CheckBox ID="chkSendAlert" runat="server" AutoPostBack="true" OnCheckedChanged="SendAlert_CheckedChanged" />
                <asp:DropDownList ID="ddlAlertType" runat="server" Enabled="false" AutoPostBack="true" OnSelectedIndexChanged="OnAlertType_SelectedChanged" />
            </asp:TableCell></asp:TableRow>
            <asp:TableRow ID="rowWarningPwdAlert" runat="server"><asp:TableCell><zv:HighlightLabel ID="labWarningPasswordAlert" runat="server" Visible="false" /></asp:TableCell></asp:TableRow>
        </asp:Table>
    </ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanFail" runat="server"><ContentTemplate>
        <asp:Table ID="TabFail" runat="server">
            <asp:TableRow runat="server"><asp:TableHeaderCell ID="TableHeaderCell1" runat="server"><asp:Label ID="labFailTitle" runat="server" /></asp:TableHeaderCell></asp:TableRow>
            <asp:TableRow runat="server"><asp:TableCell>
                <asp:CheckBox ID="chkCriticalTask" runat="server" />
                <asp:CheckBox ID="chkSendMailWhenFail" runat="server" AutoPostBack="true" OnCheckedChanged="SendMailWhenFail_CheckedChanged" />
                <asp:CheckBox ID="chkSendErrorEventViewer" runat="server" />
            </asp:TableCell></asp:TableRow>
        </asp:Table>
        <asp:Table ID="TabMail" runat="server" Visible="false"><asp:TableRow runat="server"><asp:TableCell>
            <asp:TextBox ID="txtMailFrom" runat="server" /> <asp:TextBox ID="txtTokenPassword" runat="server" TextMode="Password" />
            <asp:TextBox ID="txtMailTo" runat="server" /> <asp:TextBox ID="txtMailSubject" runat="server" />
            <asp:TextBox ID="txtMailBody" runat="server" TextMode="MultiLine" />
        </asp:TableCell></asp:TableRow></asp:Table>
    </ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanSave" runat="server"><ContentTemplate>
        <zv:HighlightLabel ID="labTaskError" runat="server" />
        <zv:HighlightLabel ID="highlightDDIWarning" runat="server" Visible="false" />
        <asp:Button ID="butFinish" runat="server" Text="OK" OnClick="FinishClick" />
        <input type="button" id="butCancel" runat="server" value="Cancel" onclick="location.href='Tasks.aspx'" />
    </ContentTemplate></asp:UpdatePanel>
</asp:Content>
