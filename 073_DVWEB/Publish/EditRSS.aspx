<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Publish_EditRSS" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <table class="zalviroRSS">
        <asp:Repeater ID="rptRSS" runat="server">
            <ItemTemplate>
                <tr data-rssid='<%# Eval("RssID") %>'>
                    <td><%# Eval("Pubdate") %></td>
                    <td><a href='<%# Eval("Link") %>'><%# Eval("Title") %></a></td>
                    <td><%# Eval("Description") %></td>
                    <td><%# Eval("Category") %></td>
                    <td><%# Eval("Groups") %></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</asp:Content>
