<%@ WebHandler Language="C#" Class="DVWEB.Metrics.DdiQuery" %>
