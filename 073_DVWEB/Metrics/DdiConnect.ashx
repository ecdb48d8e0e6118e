<%@ WebHandler Language="C#" Class="DVWEB.Metrics.DdiConnect" %>
