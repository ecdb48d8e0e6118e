<%@ Application Language="C#" Inherits="DVWEB.Global" %>
