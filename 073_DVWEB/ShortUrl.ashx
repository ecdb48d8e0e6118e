<%@ WebHandler Language="C#" Class="DVWEB.ShortUrl" %>
