<%@ Control Language="C#" AutoEventWireup="true" Inherits="ParamsControl" %>
<%@ Register TagPrefix="dv" TagName="ListValues" Src="~/ListValuesControl.ascx" %>
<%@ Register TagPrefix="dv" TagName="TimePicker" Src="~/TimePickerControl.ascx" %>
<asp:Table ID="tabParams" runat="server">
    <asp:TableRow ID="trParams0" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore0" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title0" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value0" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl0" runat="server" />
        <dv:TimePicker ID="TimePicker0" runat="server" />
        <asp:ImageButton ID="LoadValues0" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker0" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam0" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError0" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams1" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore1" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title1" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value1" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl1" runat="server" />
        <dv:TimePicker ID="TimePicker1" runat="server" />
        <asp:ImageButton ID="LoadValues1" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker1" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam1" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError1" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams2" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore2" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title2" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value2" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl2" runat="server" />
        <dv:TimePicker ID="TimePicker2" runat="server" />
        <asp:ImageButton ID="LoadValues2" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker2" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam2" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError2" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams3" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore3" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title3" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value3" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl3" runat="server" />
        <dv:TimePicker ID="TimePicker3" runat="server" />
        <asp:ImageButton ID="LoadValues3" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker3" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam3" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError3" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams4" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore4" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title4" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value4" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl4" runat="server" />
        <dv:TimePicker ID="TimePicker4" runat="server" />
        <asp:ImageButton ID="LoadValues4" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker4" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam4" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError4" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams5" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore5" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title5" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value5" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl5" runat="server" />
        <dv:TimePicker ID="TimePicker5" runat="server" />
        <asp:ImageButton ID="LoadValues5" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker5" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam5" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError5" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams6" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore6" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title6" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value6" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl6" runat="server" />
        <dv:TimePicker ID="TimePicker6" runat="server" />
        <asp:ImageButton ID="LoadValues6" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker6" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam6" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError6" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams7" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore7" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title7" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value7" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl7" runat="server" />
        <dv:TimePicker ID="TimePicker7" runat="server" />
        <asp:ImageButton ID="LoadValues7" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker7" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam7" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError7" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams8" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore8" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title8" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value8" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl8" runat="server" />
        <dv:TimePicker ID="TimePicker8" runat="server" />
        <asp:ImageButton ID="LoadValues8" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker8" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam8" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError8" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams9" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore9" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title9" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value9" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl9" runat="server" />
        <dv:TimePicker ID="TimePicker9" runat="server" />
        <asp:ImageButton ID="LoadValues9" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker9" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam9" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError9" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams10" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore10" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title10" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value10" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl10" runat="server" />
        <dv:TimePicker ID="TimePicker10" runat="server" />
        <asp:ImageButton ID="LoadValues10" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker10" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam10" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError10" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams11" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore11" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title11" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value11" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl11" runat="server" />
        <dv:TimePicker ID="TimePicker11" runat="server" />
        <asp:ImageButton ID="LoadValues11" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker11" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam11" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError11" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams12" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore12" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title12" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value12" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl12" runat="server" />
        <dv:TimePicker ID="TimePicker12" runat="server" />
        <asp:ImageButton ID="LoadValues12" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker12" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam12" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError12" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams13" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore13" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title13" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value13" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl13" runat="server" />
        <dv:TimePicker ID="TimePicker13" runat="server" />
        <asp:ImageButton ID="LoadValues13" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker13" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam13" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError13" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams14" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore14" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title14" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value14" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl14" runat="server" />
        <dv:TimePicker ID="TimePicker14" runat="server" />
        <asp:ImageButton ID="LoadValues14" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker14" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam14" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError14" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams15" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore15" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title15" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value15" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl15" runat="server" />
        <dv:TimePicker ID="TimePicker15" runat="server" />
        <asp:ImageButton ID="LoadValues15" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker15" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam15" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError15" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams16" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore16" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title16" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value16" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl16" runat="server" />
        <dv:TimePicker ID="TimePicker16" runat="server" />
        <asp:ImageButton ID="LoadValues16" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker16" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam16" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError16" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams17" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore17" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title17" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value17" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl17" runat="server" />
        <dv:TimePicker ID="TimePicker17" runat="server" />
        <asp:ImageButton ID="LoadValues17" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker17" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam17" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError17" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams18" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore18" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title18" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value18" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl18" runat="server" />
        <dv:TimePicker ID="TimePicker18" runat="server" />
        <asp:ImageButton ID="LoadValues18" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker18" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam18" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError18" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams19" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore19" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title19" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value19" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl19" runat="server" />
        <dv:TimePicker ID="TimePicker19" runat="server" />
        <asp:ImageButton ID="LoadValues19" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker19" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam19" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError19" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams20" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore20" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title20" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value20" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl20" runat="server" />
        <dv:TimePicker ID="TimePicker20" runat="server" />
        <asp:ImageButton ID="LoadValues20" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker20" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam20" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError20" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams21" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore21" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title21" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value21" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl21" runat="server" />
        <dv:TimePicker ID="TimePicker21" runat="server" />
        <asp:ImageButton ID="LoadValues21" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker21" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam21" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError21" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams22" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore22" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title22" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value22" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl22" runat="server" />
        <dv:TimePicker ID="TimePicker22" runat="server" />
        <asp:ImageButton ID="LoadValues22" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker22" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam22" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError22" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams23" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore23" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title23" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value23" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl23" runat="server" />
        <dv:TimePicker ID="TimePicker23" runat="server" />
        <asp:ImageButton ID="LoadValues23" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker23" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam23" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError23" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams24" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore24" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title24" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value24" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl24" runat="server" />
        <dv:TimePicker ID="TimePicker24" runat="server" />
        <asp:ImageButton ID="LoadValues24" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker24" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam24" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError24" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams25" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore25" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title25" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value25" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl25" runat="server" />
        <dv:TimePicker ID="TimePicker25" runat="server" />
        <asp:ImageButton ID="LoadValues25" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker25" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam25" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError25" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams26" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore26" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title26" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value26" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl26" runat="server" />
        <dv:TimePicker ID="TimePicker26" runat="server" />
        <asp:ImageButton ID="LoadValues26" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker26" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam26" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError26" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams27" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore27" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title27" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value27" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl27" runat="server" />
        <dv:TimePicker ID="TimePicker27" runat="server" />
        <asp:ImageButton ID="LoadValues27" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker27" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam27" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError27" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams28" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore28" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title28" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value28" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl28" runat="server" />
        <dv:TimePicker ID="TimePicker28" runat="server" />
        <asp:ImageButton ID="LoadValues28" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker28" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam28" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError28" runat="server" /></asp:TableCell></asp:TableRow>
    <asp:TableRow ID="trParams29" runat="server"><asp:TableCell>
        <asp:CheckBox ID="NotIgnore29" runat="server" AutoPostBack="true" OnCheckedChanged="NotIgnore_CheckedChanged" />
        <asp:Label ID="Title29" runat="server" /></asp:TableCell><asp:TableCell>
        <asp:TextBox ID="Value29" runat="server" AutoPostBack="true" OnTextChanged="Value_TextChanged" />
        <dv:ListValues ID="ListValuesControl29" runat="server" />
        <dv:TimePicker ID="TimePicker29" runat="server" />
        <asp:ImageButton ID="LoadValues29" runat="server" AlternateText="..." OnClick="LoadValues_Click" />
        <asp:ImageButton ID="LoadTimePicker29" runat="server" AlternateText="..." OnClick="LoadTimePicker_Click" />
        <asp:CheckBox ID="RecalcParam29" runat="server" AutoPostBack="true" OnCheckedChanged="RecalcParam_CheckedChanged" />
        <zv:HighlightLabel ID="ParamError29" runat="server" /></asp:TableCell></asp:TableRow>
</asp:Table>
<zv:HighlightLabel ID="labError" runat="server" />
