<%@ Page Language="C#" AutoEventWireup="true" Inherits="DVWEB.oauth2.OAuth2Authenticated" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
    <form id="form1" runat="server">
        <%-- the tokens come after '#', which the server never sees: hand them on as the query --%>
        <script type="text/javascript">
            location.replace('OAuth2AuthenticatedStep2.ashx?' + location.hash.substring(1));
        </script>
    </form>
</body>
</html>
