<%@ WebService Language="C#" Class="DVWEB.oauth2.WebServices.OIDCWebService" %>
