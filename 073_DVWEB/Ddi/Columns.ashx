<%@ WebHandler Language="C#" Class="DVWEB.Ddi.Columns" %>
