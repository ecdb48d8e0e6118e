<%@ WebService Language="C#" Class="DVWEB.WebMenusBrowserService" %>
