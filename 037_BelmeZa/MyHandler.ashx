<%@ WebHandler Language="C#" Class="BelmeZa.MyHandler" %>
