<%@ WebHandler Language="C#" Class="DVWEB.openRss" %>
