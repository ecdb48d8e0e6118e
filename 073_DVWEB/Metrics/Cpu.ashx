<%@ WebHandler Language="C#" Class="DVWEB.Metrics.Cpu" %>
