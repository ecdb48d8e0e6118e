<%@ WebHandler Language="C#" Class="DVWEB.Metrics.Memory" %>
