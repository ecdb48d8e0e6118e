<%@ WebHandler Language="C#" Class="DVWEB.LastSectionsUpdates" %>
