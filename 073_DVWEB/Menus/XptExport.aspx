<%@ Page Language="C#" AutoEventWireup="false" Inherits="DVWEB.Menus.XptExport" %>
