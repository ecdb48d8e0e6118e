<%@ Control Language="C#" AutoEventWireup="true" Inherits="CurrentUserControl" %>
<span class="zalviroCurrentUser"><%= ViewData %></span>
<asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="~/Parameters/Parameters.aspx" Text="Parameters" />
<a id="A1" runat="server" href="~/Logout.aspx">Sign out</a>
