<%@ Control Language="C#" AutoEventWireup="true" Inherits="ListValuesControl" %>
<asp:ListBox ID="ListValues" runat="server" />
<asp:Button ID="butOK" runat="server" Text="OK" OnClick="OK_Click" />
<asp:Button ID="butCancel" runat="server" Text="Cancel" OnClick="Cancel_Click" />
