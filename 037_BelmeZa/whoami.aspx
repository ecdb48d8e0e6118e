<%@ Page Language="C#" AutoEventWireup="true" Inherits="BelmeZa.whoami" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>whoami</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
