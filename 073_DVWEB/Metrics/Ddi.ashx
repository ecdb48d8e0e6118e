<%@ WebHandler Language="C#" Class="DVWEB.Metrics.Ddi" %>
