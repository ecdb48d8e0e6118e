<%@ Application Inherits="BelmeZa.Global" Language="C#" %>
