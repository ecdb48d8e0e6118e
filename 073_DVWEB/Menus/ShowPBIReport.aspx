<%@ Page Language="C#" AutoEventWireup="true" Inherits="DVWEB.Menus.ShowPBIReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div style="display:none">
            <asp:TextBox ID="IsMobileDevice" runat="server" />
            <asp:TextBox ID="TryForceMobile" runat="server" />
            <asp:TextBox ID="TryForceDesktop" runat="server" />
            <asp:TextBox ID="AccessToken" runat="server" />
            <asp:TextBox ID="EmbedUrl" runat="server" />
            <asp:TextBox ID="ReportId" runat="server" />
            <asp:TextBox ID="ReportWasUploaded" runat="server" />
        </div>
        <asp:TextBox ID="ErrorMessageToDisplayInPage" runat="server" ReadOnly="true" BorderStyle="None" Width="100%" />
        <iframe id="pbiReport" style="width:100%;height:90vh;border:none"></iframe>
        <script type="text/javascript">
            document.getElementById('pbiReport').src = document.getElementById('<%= EmbedUrl.ClientID %>').value;
        </script>
    </form>
</body>
</html>
