<%@ WebHandler Language="C#" Class="BelmeZa.Handler1" %>
