<%@ Page Language="C#" AutoEventWireup="true" Inherits="BelmeZa.GCCollect" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GCCollect</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
