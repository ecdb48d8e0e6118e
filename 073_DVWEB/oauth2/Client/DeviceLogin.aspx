<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Async="true" Inherits="DVWEB.oauth2.Client.DeviceLogin" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:ScriptManagerProxy ID="ScriptManager1" runat="server" />
    <dv:NavBar ID="ctrlNavBar" runat="server" />
    <p><input type="button" value="Sign in to Power BI" onclick="pbiDeviceLogin()" /></p>
    <p id="pbiDeviceCode"></p>
    <p id="pbiStatus"></p>
    <script type="text/javascript">
        function pbiDeviceLogin() {
            PageMethods.GetDeviceCodeApi(function (json) {
                var data = JSON.parse(json);
                document.getElementById('pbiDeviceCode').innerHTML = 'Open <a target="_blank" href="' + data.VerificationUrl + '">' + data.VerificationUrl + '</a> and enter the code <b>' + data.UserCode + '</b>';
                pbiCheck();
            });
        }
        function pbiCheck() {
            PageMethods.CheckLoginStatusApi(function (json) {
                var status = JSON.parse(json).Status;
                document.getElementById('pbiStatus').innerText = status;
                if (status != 'success') setTimeout(pbiCheck, 5000);
            });
        }
    </script>
</asp:Content>
