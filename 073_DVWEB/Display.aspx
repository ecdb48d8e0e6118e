<%@ Page Language="C#" AutoEventWireup="true" Inherits="Display" %>
