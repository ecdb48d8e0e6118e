<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Menus_ShowParameters" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<%@ Register TagPrefix="dv" TagName="Params" Src="~/ParamsControl.ascx" %>
<%@ Register TagPrefix="dv" TagName="OutputFormat" Src="~/OutputFormatControl.ascx" %>
<asp:Content ID="Content0" ContentPlaceHolderID="head" runat="server">
    <zvs:StylePlaceHolder ID="StylePlaceHolder1" runat="server"><zvs:Style ID="Style1" runat="server" /></zvs:StylePlaceHolder>
</asp:Content>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:Label ID="LabelPageGUID" runat="server" style="display:none" />
    <asp:UpdatePanel ID="upanParams" runat="server">
        <ContentTemplate>
            <dv:Params ID="ParamsControl" runat="server" />
            <dv:OutputFormat ID="CtrlOutputFormat" runat="server" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:Label ID="ShareTitle" runat="server" Text="Share" />
    <asp:UpdatePanel ID="UpdatePanelShareLink" runat="server">
        <ContentTemplate>
            <%-- the items' order is the one the page enables them by: 1 OData, 2 Excel web query, 3 data table, 4 REST, 5 QlikView --%>
            <asp:DropDownList ID="DdlShortcut" runat="server" AutoPostBack="true">
                <asp:ListItem Value="ShortCutInternet" Text="Link" />
                <asp:ListItem Value="ShortCutOData" Text="OData" />
                <asp:ListItem Value="ShortCutExcelWebQuery" Text="Excel web query" />
                <asp:ListItem Value="ShortCutGDataTable" Text="Data table" />
                <asp:ListItem Value="ShortCutRESTWebQuery" Text="REST" />
                <asp:ListItem Value="ShortCutQlikView" Text="QlikView" />
            </asp:DropDownList>
            <asp:Panel ID="ShortCutInternet" runat="server">
                <asp:RadioButtonList ID="RadShortcutInternetOptions" runat="server" AutoPostBack="true" RepeatDirection="Horizontal">
                    <asp:ListItem Value="ShowParameters.aspx" Text="Parameters" Selected="True" />
                    <asp:ListItem Value="Display.aspx" Text="Result" />
                </asp:RadioButtonList>
                <asp:CheckBox ID="ChkShorcutInternetShowNavbar" runat="server" AutoPostBack="true" Text="Navigation bar" Checked="true" />
                <asp:CheckBox ID="ChkShorcutInternetAutoRun" runat="server" AutoPostBack="true" Text="Run" />
                <asp:TextBox ID="txtShortCutInternet" runat="server" ReadOnly="true" Width="100%" />
            </asp:Panel>
            <asp:Panel ID="ShortCutOData" runat="server">
                <asp:TextBox ID="txtShortCutOData" runat="server" ReadOnly="true" Width="100%" />
                <zv:HighlightLabel ID="labODataInfo" runat="server" />
            </asp:Panel>
            <asp:Panel ID="ShortCutExcelWebQuery" runat="server">
                <asp:TextBox ID="txtShortCutExcelWebQuery" runat="server" Width="100%" onchange="zalviroShortUrl(this.value)" />
                <asp:Label ID="labelShortUrlExcelWebQuery" runat="server" Text="Short link" AssociatedControlID="txtShortUrlExcelWebQuery" />
                <asp:TextBox ID="txtShortUrlExcelWebQuery" runat="server" ReadOnly="true" Width="100%" />
            </asp:Panel>
            <asp:Panel ID="ShortCutGDataTable" runat="server"><asp:TextBox ID="txtShortCutGDataTable" runat="server" ReadOnly="true" Width="100%" /></asp:Panel>
            <asp:Panel ID="ShortCutRESTWebQuery" runat="server"><asp:TextBox ID="txtShortCutRESTWebQuery" runat="server" ReadOnly="true" Width="100%" /></asp:Panel>
            <asp:Panel ID="ShortCutQlikView" runat="server"><pre><asp:Literal ID="txtShortCutQlikView" runat="server" Mode="Encode" /></pre></asp:Panel>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="upanRun" runat="server">
        <ContentTemplate>
            <zv:ModernButton ID="butRunOutput" runat="server" Text="Run" OnClick="Run_Click" />
            <zv:ModernButton ID="butLocalExport" runat="server" Text="Export" OnClick="LocalExport_Click" />
            <zv:ModernButton ID="butAbortOutput" runat="server" Text="Cancel" OnClick="Abort_Click" />
            <zv:ModernButton ID="butCreateTask" runat="server" Text="Create a task" OnClick="CreateTask_Click" Visible="false" />
            <zv:ModernButton ID="butCreatePivot" runat="server" Text="Create a pivot table" OnClick="CreatePivot_Click" Visible="false" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="upanOutput" runat="server">
        <ContentTemplate>
            <asp:Timer ID="timerStatus" runat="server" Interval="1000" Enabled="false" OnTick="TimerStatus_Tick" />
            <asp:Timer ID="timerDownload" runat="server" Interval="1000" Enabled="false" OnTick="TimerDownload_Tick" />
            <zv:HighlightLabel ID="labStatus" runat="server" />
            <zv:HighlightLabel ID="labError" runat="server" />
            <asp:Label ID="labTask" runat="server" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <script type="text/javascript">
        // the short link of an edited Excel web query URL (the page's GenerateShortUrlWebMethod)
        function zalviroShortUrl(url) {
            var xhr = new XMLHttpRequest();
            xhr.open('POST', '<%= ResolveUrl("~/Menus/ShowParameters.aspx") %>/GenerateShortUrlWebMethod');
            xhr.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
            xhr.onload = function () {
                if (xhr.status == 200)
                    document.getElementById('<%= txtShortUrlExcelWebQuery.ClientID %>').value = JSON.parse(xhr.responseText).d;
            };
            xhr.send(JSON.stringify({ url: url, viewStateGUID: document.getElementById('<%= LabelPageGUID.ClientID %>').innerHTML }));
        }
    </script>
</asp:Content>
