<%@ WebHandler Language="C#" Class="DVWEB.Data" %>
