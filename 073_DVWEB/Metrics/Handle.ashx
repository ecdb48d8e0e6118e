<%@ WebHandler Language="C#" Class="DVWEB.Metrics.Handle" %>
