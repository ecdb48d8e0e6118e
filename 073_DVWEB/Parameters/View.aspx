<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Parameters_View" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <p>Theme <asp:DropDownList ID="ddlTheme" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTheme_SelectedIndexChanged" /></p>
    <asp:ListView ID="lvLanguages" runat="server" DataSourceID="dsLanguages">
        <LayoutTemplate><p><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></p></LayoutTemplate>
        <ItemTemplate>
            <span><asp:Label ID="labLanguage" runat="server" Text='<%# Eval("Language") %>' Visible="false" />
            <asp:ImageButton ID="butLanguage" runat="server" ImageUrl='<%# Eval("Image") %>' AlternateText='<%# Eval("Language") %>' OnClick="Language_Click" /></span>
        </ItemTemplate>
    </asp:ListView>
    <asp:ObjectDataSource ID="dsLanguages" runat="server" TypeName="DVWEB.DWLanguageItems" SelectMethod="GetLanguageItems" />
    <p>Dates and numbers <asp:DropDownList ID="ddlLanguageFormats" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlLanguageFormats_SelectedIndexChanged" /></p>
    <p><asp:CheckBox ID="chkEnableOWCCube" runat="server" Text="Cubes" AutoPostBack="true" OnCheckedChanged="chkEnableOWCCube_CheckedChanged" /></p>
</asp:Content>
