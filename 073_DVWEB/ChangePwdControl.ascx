<%@ Control Language="C#" AutoEventWireup="true" Inherits="DVWEB.ChangePwdControl" %>
<asp:UpdatePanel ID="upanChangePwd" runat="server">
    <ContentTemplate>
        <zv:ModernButton ID="butChangePwd" runat="server" Text="Change password" OnClick="ChangePwd_Click" />
        <asp:Panel ID="panNewPassword" runat="server" Visible="false">
            <zv:HighlightLabel ID="labError" runat="server" />
            <p><asp:Label ID="labOldPwd" runat="server" AssociatedControlID="txtOldPwd" /> <asp:TextBox ID="txtOldPwd" runat="server" TextMode="Password" /></p>
            <p><asp:Label ID="labNewPwd" runat="server" AssociatedControlID="txtNewPwd" /> <asp:TextBox ID="txtNewPwd" runat="server" TextMode="Password" /></p>
            <p><asp:Label ID="labConfimNewPwd" runat="server" AssociatedControlID="txtConfirmNewPwd" /> <asp:TextBox ID="txtConfirmNewPwd" runat="server" TextMode="Password" /></p>
            <asp:ImageButton ID="butOK" runat="server" AlternateText="OK" OnClick="OK_Click" />
            <asp:ImageButton ID="butCancel" runat="server" AlternateText="Cancel" OnClick="Cancel_Click" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>
