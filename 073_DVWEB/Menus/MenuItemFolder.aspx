<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Menus_MenuItemFolder" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:UpdatePanel ID="upanMenu" runat="server">
        <ContentTemplate>
            <asp:ObjectDataSource ID="dsMenuItems" runat="server" TypeName="DVWEB.DWMenuItems" SelectMethod="GetGridItems" />
            <asp:HiddenField ID="hidGridViewPageSize" runat="server" />
            <asp:Button ID="btnGridViewPageSize" runat="server" style="display:none" OnClick="SetGridViewPageSize_Click" />
            <asp:GridView ID="gridMenuItems" runat="server" DataSourceID="dsMenuItems" AutoGenerateColumns="false" AllowPaging="true" OnRowDataBound="gridMenuItems_RowDataBound">
                <Columns>
                    <asp:TemplateField>
                        <ItemTemplate><asp:HyperLink ID="MenuItemLink" runat="server" Text='<%# Eval("Text") %>' NavigateUrl='<%# Eval("URL") %>' CssClass='<%# Eval("CssClass") %>' /></ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
