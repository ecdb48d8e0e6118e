<%@ WebHandler Language="C#" Class="DVWEB.Ddi.Aliases" %>
