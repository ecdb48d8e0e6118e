<%@ Page Language="C#" AutoEventWireup="true" Inherits="DVWEB.Metrics.Dashboard" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Metrics</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:HiddenField ID="workingHiddenField" runat="server" />
                <p><asp:Label ID="lblTime1" runat="server" />
                   <input type="checkbox" id="cbAutoRefresh" runat="server" checked="checked" /> auto refresh
                   <asp:Button ID="refresh" runat="server" Text="Refresh" OnClick="refreshClick" /></p>
                <h3>CPU</h3><asp:GridView ID="gridView1" runat="server" />
                <h3>Memory</h3><asp:GridView ID="gridView3" runat="server" />
                <h3>Handles</h3><asp:GridView ID="gridView6" runat="server" />
                <h3>Data source queries</h3><asp:GridView ID="gridView2" runat="server" />
                <h3>Data source connections</h3><asp:GridView ID="gridView4" runat="server" />
                <h3>Connection cache</h3><asp:GridView ID="gridView5" runat="server" />
                <asp:Timer ID="Timer1" runat="server" Interval="5000" OnTick="Timer1_Tick" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
