<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB.Parameters.HomePages" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content0" ContentPlaceHolderID="head" runat="server">
    <zvs:StylePlaceHolder ID="PageStyleHolder" runat="server"><zvs:Style ID="Style1" runat="server" /><zvs:Style ID="Style2" runat="server" /></zvs:StylePlaceHolder>
</asp:Content>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:DropDownList ID="ddlTargetList" runat="server" DataTextField="Value" DataValueField="Key" />
    <asp:Repeater ID="rptFavorites" runat="server" OnItemDataBound="rptFavorites_ItemDataBound">
        <ItemTemplate>
            <asp:Panel ID="panFavoriteThumbnail" runat="server" CssClass="zalviroFavorite">
                <a href='<%# Eval("URL") %>' target='<%# Eval("Target") %>'><%# Eval("Title") %></a>
            </asp:Panel>
        </ItemTemplate>
    </asp:Repeater>
</asp:Content>
