public partial class ParamsControl
{
    protected global::System.Web.UI.WebControls.Table tabParams;

    protected global::System.Web.UI.WebControls.TableRow trParams0;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore0;
    protected global::System.Web.UI.WebControls.Label Title0;
    protected global::System.Web.UI.WebControls.TextBox Value0;
    protected global::ListValuesControl ListValuesControl0;
    protected global::TimePickerControl TimePicker0;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues0;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker0;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam0;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError0;

    protected global::System.Web.UI.WebControls.TableRow trParams1;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore1;
    protected global::System.Web.UI.WebControls.Label Title1;
    protected global::System.Web.UI.WebControls.TextBox Value1;
    protected global::ListValuesControl ListValuesControl1;
    protected global::TimePickerControl TimePicker1;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues1;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker1;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam1;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError1;

    protected global::System.Web.UI.WebControls.TableRow trParams2;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore2;
    protected global::System.Web.UI.WebControls.Label Title2;
    protected global::System.Web.UI.WebControls.TextBox Value2;
    protected global::ListValuesControl ListValuesControl2;
    protected global::TimePickerControl TimePicker2;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues2;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker2;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam2;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError2;

    protected global::System.Web.UI.WebControls.TableRow trParams3;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore3;
    protected global::System.Web.UI.WebControls.Label Title3;
    protected global::System.Web.UI.WebControls.TextBox Value3;
    protected global::ListValuesControl ListValuesControl3;
    protected global::TimePickerControl TimePicker3;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues3;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker3;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam3;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError3;

    protected global::System.Web.UI.WebControls.TableRow trParams4;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore4;
    protected global::System.Web.UI.WebControls.Label Title4;
    protected global::System.Web.UI.WebControls.TextBox Value4;
    protected global::ListValuesControl ListValuesControl4;
    protected global::TimePickerControl TimePicker4;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues4;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker4;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam4;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError4;

    protected global::System.Web.UI.WebControls.TableRow trParams5;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore5;
    protected global::System.Web.UI.WebControls.Label Title5;
    protected global::System.Web.UI.WebControls.TextBox Value5;
    protected global::ListValuesControl ListValuesControl5;
    protected global::TimePickerControl TimePicker5;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues5;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker5;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam5;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError5;

    protected global::System.Web.UI.WebControls.TableRow trParams6;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore6;
    protected global::System.Web.UI.WebControls.Label Title6;
    protected global::System.Web.UI.WebControls.TextBox Value6;
    protected global::ListValuesControl ListValuesControl6;
    protected global::TimePickerControl TimePicker6;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues6;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker6;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam6;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError6;

    protected global::System.Web.UI.WebControls.TableRow trParams7;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore7;
    protected global::System.Web.UI.WebControls.Label Title7;
    protected global::System.Web.UI.WebControls.TextBox Value7;
    protected global::ListValuesControl ListValuesControl7;
    protected global::TimePickerControl TimePicker7;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues7;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker7;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam7;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError7;

    protected global::System.Web.UI.WebControls.TableRow trParams8;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore8;
    protected global::System.Web.UI.WebControls.Label Title8;
    protected global::System.Web.UI.WebControls.TextBox Value8;
    protected global::ListValuesControl ListValuesControl8;
    protected global::TimePickerControl TimePicker8;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues8;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker8;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam8;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError8;

    protected global::System.Web.UI.WebControls.TableRow trParams9;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore9;
    protected global::System.Web.UI.WebControls.Label Title9;
    protected global::System.Web.UI.WebControls.TextBox Value9;
    protected global::ListValuesControl ListValuesControl9;
    protected global::TimePickerControl TimePicker9;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues9;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker9;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam9;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError9;

    protected global::System.Web.UI.WebControls.TableRow trParams10;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore10;
    protected global::System.Web.UI.WebControls.Label Title10;
    protected global::System.Web.UI.WebControls.TextBox Value10;
    protected global::ListValuesControl ListValuesControl10;
    protected global::TimePickerControl TimePicker10;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues10;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker10;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam10;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError10;

    protected global::System.Web.UI.WebControls.TableRow trParams11;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore11;
    protected global::System.Web.UI.WebControls.Label Title11;
    protected global::System.Web.UI.WebControls.TextBox Value11;
    protected global::ListValuesControl ListValuesControl11;
    protected global::TimePickerControl TimePicker11;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues11;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker11;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam11;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError11;

    protected global::System.Web.UI.WebControls.TableRow trParams12;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore12;
    protected global::System.Web.UI.WebControls.Label Title12;
    protected global::System.Web.UI.WebControls.TextBox Value12;
    protected global::ListValuesControl ListValuesControl12;
    protected global::TimePickerControl TimePicker12;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues12;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker12;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam12;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError12;

    protected global::System.Web.UI.WebControls.TableRow trParams13;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore13;
    protected global::System.Web.UI.WebControls.Label Title13;
    protected global::System.Web.UI.WebControls.TextBox Value13;
    protected global::ListValuesControl ListValuesControl13;
    protected global::TimePickerControl TimePicker13;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues13;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker13;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam13;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError13;

    protected global::System.Web.UI.WebControls.TableRow trParams14;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore14;
    protected global::System.Web.UI.WebControls.Label Title14;
    protected global::System.Web.UI.WebControls.TextBox Value14;
    protected global::ListValuesControl ListValuesControl14;
    protected global::TimePickerControl TimePicker14;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues14;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker14;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam14;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError14;

    protected global::System.Web.UI.WebControls.TableRow trParams15;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore15;
    protected global::System.Web.UI.WebControls.Label Title15;
    protected global::System.Web.UI.WebControls.TextBox Value15;
    protected global::ListValuesControl ListValuesControl15;
    protected global::TimePickerControl TimePicker15;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues15;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker15;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam15;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError15;

    protected global::System.Web.UI.WebControls.TableRow trParams16;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore16;
    protected global::System.Web.UI.WebControls.Label Title16;
    protected global::System.Web.UI.WebControls.TextBox Value16;
    protected global::ListValuesControl ListValuesControl16;
    protected global::TimePickerControl TimePicker16;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues16;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker16;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam16;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError16;

    protected global::System.Web.UI.WebControls.TableRow trParams17;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore17;
    protected global::System.Web.UI.WebControls.Label Title17;
    protected global::System.Web.UI.WebControls.TextBox Value17;
    protected global::ListValuesControl ListValuesControl17;
    protected global::TimePickerControl TimePicker17;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues17;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker17;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam17;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError17;

    protected global::System.Web.UI.WebControls.TableRow trParams18;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore18;
    protected global::System.Web.UI.WebControls.Label Title18;
    protected global::System.Web.UI.WebControls.TextBox Value18;
    protected global::ListValuesControl ListValuesControl18;
    protected global::TimePickerControl TimePicker18;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues18;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker18;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam18;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError18;

    protected global::System.Web.UI.WebControls.TableRow trParams19;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore19;
    protected global::System.Web.UI.WebControls.Label Title19;
    protected global::System.Web.UI.WebControls.TextBox Value19;
    protected global::ListValuesControl ListValuesControl19;
    protected global::TimePickerControl TimePicker19;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues19;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker19;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam19;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError19;

    protected global::System.Web.UI.WebControls.TableRow trParams20;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore20;
    protected global::System.Web.UI.WebControls.Label Title20;
    protected global::System.Web.UI.WebControls.TextBox Value20;
    protected global::ListValuesControl ListValuesControl20;
    protected global::TimePickerControl TimePicker20;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues20;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker20;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam20;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError20;

    protected global::System.Web.UI.WebControls.TableRow trParams21;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore21;
    protected global::System.Web.UI.WebControls.Label Title21;
    protected global::System.Web.UI.WebControls.TextBox Value21;
    protected global::ListValuesControl ListValuesControl21;
    protected global::TimePickerControl TimePicker21;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues21;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker21;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam21;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError21;

    protected global::System.Web.UI.WebControls.TableRow trParams22;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore22;
    protected global::System.Web.UI.WebControls.Label Title22;
    protected global::System.Web.UI.WebControls.TextBox Value22;
    protected global::ListValuesControl ListValuesControl22;
    protected global::TimePickerControl TimePicker22;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues22;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker22;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam22;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError22;

    protected global::System.Web.UI.WebControls.TableRow trParams23;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore23;
    protected global::System.Web.UI.WebControls.Label Title23;
    protected global::System.Web.UI.WebControls.TextBox Value23;
    protected global::ListValuesControl ListValuesControl23;
    protected global::TimePickerControl TimePicker23;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues23;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker23;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam23;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError23;

    protected global::System.Web.UI.WebControls.TableRow trParams24;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore24;
    protected global::System.Web.UI.WebControls.Label Title24;
    protected global::System.Web.UI.WebControls.TextBox Value24;
    protected global::ListValuesControl ListValuesControl24;
    protected global::TimePickerControl TimePicker24;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues24;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker24;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam24;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError24;

    protected global::System.Web.UI.WebControls.TableRow trParams25;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore25;
    protected global::System.Web.UI.WebControls.Label Title25;
    protected global::System.Web.UI.WebControls.TextBox Value25;
    protected global::ListValuesControl ListValuesControl25;
    protected global::TimePickerControl TimePicker25;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues25;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker25;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam25;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError25;

    protected global::System.Web.UI.WebControls.TableRow trParams26;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore26;
    protected global::System.Web.UI.WebControls.Label Title26;
    protected global::System.Web.UI.WebControls.TextBox Value26;
    protected global::ListValuesControl ListValuesControl26;
    protected global::TimePickerControl TimePicker26;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues26;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker26;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam26;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError26;

    protected global::System.Web.UI.WebControls.TableRow trParams27;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore27;
    protected global::System.Web.UI.WebControls.Label Title27;
    protected global::System.Web.UI.WebControls.TextBox Value27;
    protected global::ListValuesControl ListValuesControl27;
    protected global::TimePickerControl TimePicker27;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues27;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker27;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam27;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError27;

    protected global::System.Web.UI.WebControls.TableRow trParams28;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore28;
    protected global::System.Web.UI.WebControls.Label Title28;
    protected global::System.Web.UI.WebControls.TextBox Value28;
    protected global::ListValuesControl ListValuesControl28;
    protected global::TimePickerControl TimePicker28;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues28;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker28;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam28;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError28;

    protected global::System.Web.UI.WebControls.TableRow trParams29;
    protected global::System.Web.UI.WebControls.CheckBox NotIgnore29;
    protected global::System.Web.UI.WebControls.Label Title29;
    protected global::System.Web.UI.WebControls.TextBox Value29;
    protected global::ListValuesControl ListValuesControl29;
    protected global::TimePickerControl TimePicker29;
    protected global::System.Web.UI.WebControls.ImageButton LoadValues29;
    protected global::System.Web.UI.WebControls.ImageButton LoadTimePicker29;
    protected global::System.Web.UI.WebControls.CheckBox RecalcParam29;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel ParamError29;

    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labError;
}
