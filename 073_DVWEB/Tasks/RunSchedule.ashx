<%@ WebHandler Language="C#" Class="DVWEB.Tasks_RunSchedule" %>
