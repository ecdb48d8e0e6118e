<%@ WebHandler Language="C#" Class="DVWEB.WebQuery" %>
