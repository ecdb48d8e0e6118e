<%@ Page Language="C#" AutoEventWireup="true" Inherits="DVWEB.oauth2.Client.UsePBIApi" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
