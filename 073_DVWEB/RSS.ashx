<%@ WebHandler Language="C#" Class="RSS" %>
