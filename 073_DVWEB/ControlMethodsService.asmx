<%@ WebService Language="C#" Class="DVWEB.ControlMethodsService" %>
