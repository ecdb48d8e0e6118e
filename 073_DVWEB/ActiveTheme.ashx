<%@ WebHandler Language="C#" Class="DVWEB.ActiveTheme" %>
