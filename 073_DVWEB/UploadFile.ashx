<%@ WebHandler Language="C#" Class="DVWEB.UploadFile" %>
