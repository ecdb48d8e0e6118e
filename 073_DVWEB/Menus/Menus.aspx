<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Menus_Menus" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:UpdatePanel ID="upanMenu" runat="server">
        <ContentTemplate>
            <asp:ObjectDataSource ID="dsMenuItems" runat="server" TypeName="DVWEB.DWMenuItems" SelectMethod="GetGridItems" />
            <asp:HiddenField ID="hidMenusPageSize" runat="server" />
            <asp:Button ID="btnMenusPageSize" runat="server" style="display:none" OnClick="SetMenusPageSize_Click" />
            <zv:GridView ID="gridMenuItems" runat="server" DataSourceID="dsMenuItems" AutoGenerateColumns="false" AllowPaging="true">
                <Columns>
                    <asp:TemplateField>
                        <ItemTemplate><asp:HyperLink ID="MenuItemLink" runat="server" Text='<%# Eval("Text") %>' NavigateUrl='<%# Eval("URL") %>' CssClass='<%# Eval("CssClass") %>' /></ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </zv:GridView>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
