<%@ WebHandler Language="C#" Class="DVWEB.OAuth2.Token" %>
