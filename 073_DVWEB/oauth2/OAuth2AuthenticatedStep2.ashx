<%@ WebHandler Language="C#" Class="DVWEB.oauth2.OAuth2AuthenticatedStep2" %>
