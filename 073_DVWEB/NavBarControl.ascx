<%@ Control Language="C#" AutoEventWireup="true" Inherits="NavBarControl" %>
<%@ Register TagPrefix="dv" TagName="CurrentUser" Src="~/CurrentUserControl.ascx" %>
<asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
<div class="zalviroNavBar">
    <asp:Repeater ID="rptEyebrow" runat="server">
        <ItemTemplate><asp:HyperLink runat="server" NavigateUrl='<%# Eval("URL") %>' Text='<%# Eval("Text") %>' Target='<%# Eval("target") %>' /></ItemTemplate>
        <SeparatorTemplate> &gt; </SeparatorTemplate>
    </asp:Repeater>
    <asp:Panel ID="panEyebrowInsert" runat="server" />
    <asp:HyperLink ID="btnPrev" runat="server" Text="&lt;" />
    <asp:HyperLink ID="btnParent" runat="server" Text="^" />
    <asp:HyperLink ID="btnNext" runat="server" Text="&gt;" />
    <button id="btnPrint" runat="server" type="button">Print</button>
    <button id="btnFavorite" runat="server" type="button">Favorite</button>
    <dv:CurrentUser ID="ctrlCurrentUser" runat="server" />
</div>
