<%@ WebHandler Language="C#" Class="CheckCode" %>
