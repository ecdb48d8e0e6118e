<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Home" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<%@ Register TagPrefix="dv" TagName="RSSFeeds" Src="~/RSSFeedsControl.ascx" %>
<asp:Content ID="Content0" ContentPlaceHolderID="head" runat="server">
    <zvs:StylePlaceHolder ID="PageStyleHolder" runat="server"><zvs:Style ID="Style2" runat="server" /></zvs:StylePlaceHolder>
</asp:Content>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:HyperLink ID="lnkLogo" runat="server" NavigateUrl="~/Default.aspx" Text="Home" /> <img src="<%= SplashLogoUrl %>" alt="" />
    <asp:Panel ID="panContent" runat="server">
        <asp:Panel ID="panMenuList" runat="server">
            <ul>
                <asp:PlaceHolder ID="liMenusSection" runat="server"><li><a id="A1" runat="server" href="~/Default.aspx">Menus</a></li></asp:PlaceHolder>
                <asp:PlaceHolder ID="liParamsSection" runat="server"><li><a href="Parameters/Parameters.aspx">Parameters</a></li></asp:PlaceHolder>
                <asp:PlaceHolder ID="liTasksSection" runat="server"><li><a href="Tasks/Tasks.aspx">Tasks</a></li></asp:PlaceHolder>
                <asp:PlaceHolder ID="liCreateSection" runat="server"><li><a href="Create/Create.aspx">Create</a></li></asp:PlaceHolder>
                <asp:PlaceHolder ID="liPublishSection" runat="server"><li><a href="Publish/Flows.aspx">Publish</a></li></asp:PlaceHolder>
                <asp:PlaceHolder ID="liFavoritesSection" runat="server"><li><a href="Favorites.aspx">Favorites</a></li></asp:PlaceHolder>
            </ul>
        </asp:Panel>
        <asp:Panel ID="panRSSList" runat="server"><dv:RSSFeeds ID="RSSFeedsControl" runat="server" /></asp:Panel>
        <asp:Panel ID="panFavoriteList" runat="server">
            <asp:Repeater ID="rptFavorites" runat="server" OnItemDataBound="rptFavorites_ItemDataBound">
                <ItemTemplate>
                    <asp:Panel ID="panFavoriteThumbnail" runat="server" CssClass="zalviroFavorite">
                        <a href='<%# Eval("URL") %>' target='<%# Eval("Target") %>'><%# Eval("Title") %></a>
                    </asp:Panel>
                </ItemTemplate>
            </asp:Repeater>
        </asp:Panel>
        <asp:Panel ID="panFavoriteDisplay" runat="server" />
    </asp:Panel>
</asp:Content>
