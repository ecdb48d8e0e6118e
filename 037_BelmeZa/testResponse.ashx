<%@ WebHandler Language="C#" Class="BelmeZa.testResponse" %>
