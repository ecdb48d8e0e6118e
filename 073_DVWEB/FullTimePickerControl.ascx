<%@ Control Language="C#" AutoEventWireup="true" Inherits="FullTimePickerControl" %>
<%@ Register TagPrefix="dv" TagName="TimePicker" Src="~/TimePickerControl.ascx" %>
<asp:TextBox ID="txtDateTime" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
<asp:ImageButton ID="butLoadTimePicker" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
<dv:TimePicker ID="tpDateTime" runat="server" />
<asp:Label ID="labError" runat="server" />
