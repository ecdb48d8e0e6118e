<%@ Page Language="C#" MasterPageFile="~/MasterPageView.master" AutoEventWireup="true" Inherits="DVWEB_Tasks_Schedule" %>
<%@ Register TagPrefix="dv" TagName="NavBar" Src="~/NavBarControl.ascx" %>
<%@ Register TagPrefix="dv" TagName="TimePicker" Src="~/TimePickerControl.ascx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
            <asp:ScriptManagerProxy ID="ScriptManagerProxy1" runat="server" />
            <dv:NavBar ID="ctrlNavBar" runat="server" />
    <asp:UpdatePanel ID="upanGeneral" runat="server"><ContentTemplate><asp:Panel ID="panGeneral" runat="server">
            <asp:Label ID="labGenTitle" runat="server" />
            <asp:Label ID="labScheduleName" runat="server" />
            <asp:TextBox ID="txtScheduleName" runat="server" />
            <asp:Label ID="labActions" runat="server" />
            <asp:Label ID="labAvailTasks" runat="server" />
            <asp:Label ID="labRunTasks" runat="server" />
            <div id="divAllTasks" runat="server">
            </div>
            <asp:ListBox ID="lbAllTasks" runat="server" SelectionMode="Multiple" />
            <asp:ImageButton ID="butRight" runat="server" OnClick="RightClick" />
            <asp:ImageButton ID="butLeft" runat="server" OnClick="LeftClick" />
            <div id="divRunTasks" runat="server">
            </div>
            <asp:ListBox ID="lbRunTasks" runat="server" SelectionMode="Multiple" />
            <asp:ImageButton ID="butUp" runat="server" OnClick="UpClick" />
            <asp:ImageButton ID="butDown" runat="server" OnClick="DownClick" />
            <asp:CustomValidator ID="lbRunTasksValidator" runat="server" OnServerValidate="CheckRunTasks" />
            <asp:Label ID="labComment" runat="server" />
            <asp:TextBox ID="txtComment" runat="server" />
            <asp:CheckBox ID="chkActive" runat="server" />
            <asp:CheckBox ID="chkRunHighestPrivileges" runat="server" />
    </asp:Panel></ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanFrequency" runat="server"><ContentTemplate><asp:Panel ID="panFrequency" runat="server">
            <asp:Label ID="labFrequencyTitle" runat="server" />
            <asp:Label ID="labFrequency" runat="server" />
            <asp:DropDownList ID="ddlFrequency" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFrequency_SelectedIndexChanged" />
    <asp:Table ID="tabFrequency" runat="server">
        <asp:TableRow ID="StartDateRow" runat="server"><asp:TableCell>
            <asp:Label ID="labStartDateTime" runat="server" />
            <asp:TextBox ID="txtStartDateTime" runat="server" />
            <dv:TimePicker ID="calStartDateTime" runat="server" />
            <asp:ImageButton ID="LoadCalendarStart" runat="server" OnClick="LoadCalendarStartDateTime" />
        </asp:TableCell></asp:TableRow>
        <asp:TableRow ID="EndDateRow" runat="server"><asp:TableCell>
            <asp:CheckBox ID="chkEndDate" runat="server" AutoPostBack="true" OnCheckedChanged="chkEndDate_CheckedChanged" />
            <asp:TextBox ID="txtEndDate" runat="server" />
            <asp:Calendar ID="calEndDate" runat="server" OnSelectionChanged="calEndDate_SelectionChanged" />
            <asp:ImageButton ID="LoadCalendarEnd" runat="server" OnClick="LoadCalendarEndDate" />
            <asp:RequiredFieldValidator ID="EndDateRequiredValidator" runat="server" ControlToValidate="txtEndDate" />
            <asp:CustomValidator ID="EndDateCustomValidator" runat="server" ControlToValidate="txtEndDate" />
            <zv:HighlightLabel ID="labDateEndError" runat="server" />
        </asp:TableCell></asp:TableRow>
        <asp:TableRow ID="NowRow" runat="server"><asp:TableCell>
            <asp:CheckBox ID="chkDeleteWhenDone" runat="server" />
        </asp:TableCell></asp:TableRow>
        <asp:TableRow ID="DailyRow" runat="server"><asp:TableCell>
            <asp:Label ID="labRunEveryDay" runat="server" />
            <asp:TextBox ID="txtRunEverynDay" runat="server" />
            <asp:Label ID="labDays" runat="server" />
        </asp:TableCell></asp:TableRow>
        <asp:TableRow ID="WeeklyRow" runat="server"><asp:TableCell>
            <asp:Label ID="labRunEverynWeek" runat="server" />
            <asp:TextBox ID="txtRunEverynWeek" runat="server" />
            <asp:Label ID="labWeeks" runat="server" />
            <asp:CheckBox ID="chkMonday" runat="server" />
            <asp:CheckBox ID="chkTuesday" runat="server" />
            <asp:CheckBox ID="chkWednesday" runat="server" />
            <asp:CheckBox ID="chkThursday" runat="server" />
            <asp:CheckBox ID="chkFriday" runat="server" />
            <asp:CheckBox ID="chkSaturday" runat="server" />
            <asp:CheckBox ID="chkSunday" runat="server" />
        </asp:TableCell></asp:TableRow>
        <asp:TableRow ID="MonthlyRow1" runat="server"><asp:TableCell>
            <asp:RadioButton ID="chkMonthlyDate" runat="server" GroupName="Monthly" AutoPostBack="true" OnCheckedChanged="Monthly_CheckedChanged" />
            <asp:TextBox ID="txtMonthDay" runat="server" />
            <asp:Label ID="labOfMonthDate" runat="server" />
            <asp:RequiredFieldValidator ID="MonthDayRequiredValidator" runat="server" ControlToValidate="txtMonthDay" />
            <asp:RangeValidator ID="MonthDayRangeValidator" runat="server" ControlToValidate="txtMonthDay" Type="Integer" MinimumValue="1" MaximumValue="31" />
            <asp:RadioButton ID="chkMonthlyDow" runat="server" GroupName="Monthly" AutoPostBack="true" OnCheckedChanged="Monthly_CheckedChanged" />
            <asp:DropDownList ID="ddlMonthWeek" runat="server" />
            <asp:DropDownList ID="ddlMonthDay" runat="server" />
            <asp:Label ID="labOfMonthDow" runat="server" />
        </asp:TableCell></asp:TableRow>
        <asp:TableRow ID="MonthlyRow2" runat="server"><asp:TableCell>
            <asp:Label ID="labRunMonths" runat="server" />
            <asp:CheckBox ID="chkJanuary" runat="server" />
            <asp:CheckBox ID="chkFebruary" runat="server" />
            <asp:CheckBox ID="chkMarch" runat="server" />
            <asp:CheckBox ID="chkApril" runat="server" />
            <asp:CheckBox ID="chkMay" runat="server" />
            <asp:CheckBox ID="chkJune" runat="server" />
            <asp:CheckBox ID="chkJuly" runat="server" />
            <asp:CheckBox ID="chkAugust" runat="server" />
            <asp:CheckBox ID="chkSeptember" runat="server" />
            <asp:CheckBox ID="chkOctober" runat="server" />
            <asp:CheckBox ID="chkNovember" runat="server" />
            <asp:CheckBox ID="chkDecember" runat="server" />
        </asp:TableCell></asp:TableRow>
    </asp:Table>
    </asp:Panel></ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanRepetition" runat="server"><ContentTemplate><asp:Panel ID="panRepetition" runat="server">
            <asp:Label ID="labRepetitionTitle" runat="server" />
            <asp:CheckBox ID="chkRepeatScheduledTask" runat="server" AutoPostBack="true" OnCheckedChanged="RepeatScheduledTask_CheckedChanged" />
            <asp:Label ID="labInterval" runat="server" />
            <asp:TextBox ID="txtRepeatInterval" runat="server" />
            <asp:DropDownList ID="ddlRepeatIntervalUnit" runat="server" />
            <asp:RequiredFieldValidator ID="RepeatIntervalRequiredValidator" runat="server" ControlToValidate="txtRepeatInterval" />
            <asp:RangeValidator ID="RepeatIntervalRangeValidator" runat="server" ControlToValidate="txtRepeatInterval" Type="Integer" MinimumValue="1" MaximumValue="9999" />
            <asp:Label ID="labDuration" runat="server" />
            <asp:TextBox ID="txtHourDuration" runat="server" />
            <asp:Label ID="labHourDuration" runat="server" />
            <asp:TextBox ID="txtMinuteDuration" runat="server" />
            <asp:Label ID="labMinutesDuration" runat="server" />
            <asp:RequiredFieldValidator ID="HourDurationRequiredFieldValidator" runat="server" ControlToValidate="txtHourDuration" />
            <asp:RangeValidator ID="HourDurationRangeValidator" runat="server" ControlToValidate="txtHourDuration" Type="Integer" MinimumValue="0" MaximumValue="9999" />
            <asp:RequiredFieldValidator ID="MinuteDurationRequiredFieldValidator" runat="server" ControlToValidate="txtMinuteDuration" />
            <asp:RangeValidator ID="MinuteDurationRangeValidator" runat="server" ControlToValidate="txtMinuteDuration" Type="Integer" MinimumValue="0" MaximumValue="59" />
    </asp:Panel></ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanRetryOnError" runat="server"><ContentTemplate><asp:Panel ID="panRetryOnError" runat="server">
            <asp:Label ID="labRetryOnErrorTitle" runat="server" />
            <asp:CheckBox ID="chkRetryOnError" runat="server" AutoPostBack="true" OnCheckedChanged="RetryOnError_CheckedChanged" />
            <asp:DropDownList ID="ddlRetryOnErrorInterval" runat="server" />
            <asp:Label ID="labRetryOnErrorCount" runat="server" />
            <asp:TextBox ID="txtRetryOnErrorCount" runat="server" />
            <asp:Label ID="labRetryOnErrorTimes" runat="server" />
            <asp:RequiredFieldValidator ID="RetryOnErrorRequiredValidator" runat="server" ControlToValidate="txtRetryOnErrorCount" />
            <asp:RangeValidator ID="RetryOnErrorRangeValidator" runat="server" ControlToValidate="txtRetryOnErrorCount" Type="Integer" MinimumValue="1" MaximumValue="99" />
    </asp:Panel></ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanAccount" runat="server"><ContentTemplate><asp:Panel ID="panAccountInformation" runat="server">
            <asp:Label ID="labRunAccountTitle" runat="server" />
            <asp:Label ID="labRunAs" runat="server" />
            <asp:TextBox ID="txtRunAs" runat="server" />
            <asp:Label ID="labPassword" runat="server" />
            <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
            <zv:HighlightLabel ID="labWarningPassword" runat="server" />
    </asp:Panel></ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="upanSave" runat="server"><ContentTemplate>
            <zv:HighlightLabel ID="labScheduleError" runat="server" />
            <asp:Button ID="butFinish" runat="server" Text="OK" OnClick="FinishClick" />
            <input type="button" id="butCancel" runat="server" value="Cancel" onclick="location.href='Schedules.aspx'" />
    </ContentTemplate></asp:UpdatePanel>
</asp:Content>
