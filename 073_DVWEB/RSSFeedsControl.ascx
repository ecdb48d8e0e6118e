<%@ Control Language="C#" AutoEventWireup="true" Inherits="RSSFeedsControl" %>
<asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
<div class="zalviroRSSFeeds">
    <asp:Button ID="butMinimize" runat="server" CssClass="ui-icon ui-icon-minus" OnClientClick="return false;" />
    <asp:Repeater ID="rptRSSFeeds" runat="server" OnItemDataBound="rptRSSFeeds_ItemDataBound">
        <ItemTemplate>
            <asp:Panel ID="rssRow" runat="server" CssClass="zalviroRow">
                <asp:Panel ID="rssImage" runat="server" CssClass="zalviroRSSImage" />
                <asp:HyperLink ID="rssLink" runat="server" Text='<%# Eval("Title") %>' />
                <asp:HyperLink ID="rssLinkMin" runat="server" Text='<%# Eval("Title") %>' />
                <asp:Label ID="rssPubdate" runat="server" />
                <asp:Label ID="rssMinPubdate" runat="server" />
                <div><%# Eval("Description") %></div>
            </asp:Panel>
        </ItemTemplate>
    </asp:Repeater>
</div>
