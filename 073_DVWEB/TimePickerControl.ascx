<%@ Control Language="C#" AutoEventWireup="true" Inherits="TimePickerControl" %>
<%@ Register TagPrefix="tp" Namespace="TimePicker.CS" Assembly="DVWEB" %>
<asp:Panel ID="panModernControls" runat="server">
    <input type="text" id="inpDate" runat="server" /> <input type="text" id="inpTime" runat="server" />
</asp:Panel>
<asp:Panel ID="panClassicControls" runat="server">
    <asp:Calendar ID="calDate" runat="server" OnSelectionChanged="calDate_SelectionChanged" OnVisibleMonthChanged="calDate_VisibleMonthChanged" />
    <asp:Label ID="Label1" runat="server" Text=":" /> <asp:Label ID="Label2" runat="server" Text=":" />
    <asp:TextBox ID="txtHourPicker" runat="server" Columns="2" />
    <asp:TextBox ID="txtMinPicker" runat="server" Columns="2" />
    <asp:TextBox ID="txtSecPicker" runat="server" Columns="2" />
    <tp:TimePickerExtender ID="HourPickerExtender" runat="server" TargetControlID="txtHourPicker" />
    <tp:TimePickerExtender ID="MinPickerExtender" runat="server" TargetControlID="txtMinPicker" />
    <tp:TimePickerExtender ID="SecPickerExtender" runat="server" TargetControlID="txtSecPicker" />
    <asp:DropDownList ID="ddlAMPM" runat="server" />
    <asp:Button ID="butFirst" runat="server" Text="|&lt;" OnClick="First_Click" />
    <asp:Button ID="butLast" runat="server" Text="&gt;|" OnClick="Last_Click" />
    <asp:Button ID="butOK" runat="server" Text="OK" OnClick="OK_Click" />
    <asp:Button ID="butCancel" runat="server" Text="Cancel" OnClick="Cancel_Click" />
</asp:Panel>
<asp:Label ID="labTimePickerError" runat="server" />
