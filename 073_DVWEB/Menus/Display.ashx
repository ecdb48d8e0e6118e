<%@ WebHandler Language="C#" Class="DVWEB.Menus_Display" %>
