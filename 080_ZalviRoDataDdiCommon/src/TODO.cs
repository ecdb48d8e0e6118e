/*
 * Declares a set of public classes that have no fields, properties or methods, each with only an
 * internal parameterless constructor. Other assemblies can name these types in signatures and
 * casts but cannot create instances, while code in this assembly can create empty objects with
 * new.
 */
namespace ZalviRo.Data.Ddi.Common;

public class TODO
{
    internal TODO()
    {
    }
}
public class stDDId7WfsDefineParameterInfo
{
    internal stDDId7WfsDefineParameterInfo()
    {
    }
}
public class stDDId7WfsSetd7WfsFromInputSqlLstParameterInfo
{
    internal stDDId7WfsSetd7WfsFromInputSqlLstParameterInfo()
    {
    }
}
public class stDDId7WfsExportToHtml
{
    internal stDDId7WfsExportToHtml()
    {
    }
}
public class stDDId7WfsExportToHtml2
{
    internal stDDId7WfsExportToHtml2()
    {
    }
}
public class stDDId7WfsExportToPDF
{
    internal stDDId7WfsExportToPDF()
    {
    }
}
public class stDDId7WfsAliasAndSql
{
    internal stDDId7WfsAliasAndSql()
    {
    }
}
public class stDDID7WFV_LOAD_ITEM
{
    internal stDDID7WFV_LOAD_ITEM()
    {
    }
}
public class D7Cookie
{
    internal D7Cookie()
    {
    }
}
public class stDDID7WFV_DEFINE_PARAMETER
{
    internal stDDID7WFV_DEFINE_PARAMETER()
    {
    }
}
public class stDDID7WFV_PDF_EXPORT
{
    internal stDDID7WFV_PDF_EXPORT()
    {
    }
}
public class stDDID7WFV_HTML_EXPORT
{
    internal stDDID7WFV_HTML_EXPORT()
    {
    }
}
public class stDDID7WFV_OUTPUT_EXPORT
{
    internal stDDID7WFV_OUTPUT_EXPORT()
    {
    }
}
public class stDDID7WFV_GET_SELECTED_FIELDS_FORMAT
{
    internal stDDID7WFV_GET_SELECTED_FIELDS_FORMAT()
    {
    }
}
public class stDDID7WFV_PREPARE_LIST_VISION_ITEMS
{
    internal stDDID7WFV_PREPARE_LIST_VISION_ITEMS()
    {
    }
}
public class stDDID7WFV_OUTPUT_EXPORT2
{
    internal stDDID7WFV_OUTPUT_EXPORT2()
    {
    }
}
public class stDDID7WFV_LOAD_ITEM_EX
{
    internal stDDID7WFV_LOAD_ITEM_EX()
    {
    }
}
public class stDDID7WFV_EXPORT_CUBE
{
    internal stDDID7WFV_EXPORT_CUBE()
    {
    }
}
public class stDDIIP4_LIST_OBJECTS
{
    internal stDDIIP4_LIST_OBJECTS()
    {
    }
}
/// <summary>
/// Within this namespace an unqualified Ddi resolves to this class before the enclosing
/// ZalviRo.Data.Ddi namespace, so a name written as Ddi.Something here refers to a member of this
/// class, not to a sibling namespace.
/// </summary>
public class Ddi
{
    internal Ddi()
    {
    }
}
public class HINSTANCE
{
    internal HINSTANCE()
    {
    }
}
public class HANDLE
{
    internal HANDLE()
    {
    }
}
public class SafeByteArray
{
    internal SafeByteArray()
    {
    }
}
public class Fcf
{
    internal Fcf()
    {
    }
}
public class Cd7WfsParameterInfoArray
{
    internal Cd7WfsParameterInfoArray()
    {
    }
}
public class stDDId7WfsGetParameterInputLstValuesInfo
{
    internal stDDId7WfsGetParameterInputLstValuesInfo()
    {
    }
}
public class Cd7WfsOrCd7Wfr
{
    internal Cd7WfsOrCd7Wfr()
    {
    }
}
public class DBC
{
    internal DBC()
    {
    }
}
public class ENV
{
    internal ENV()
    {
    }
}
public class NON_MI_CONNECTION
{
    internal NON_MI_CONNECTION()
    {
    }
}
/// <summary>
/// ByteBuffer, like the other classes here, holds no state, so an instance offers only what object
/// provides, with reference equality.
/// </summary>
public class ByteBuffer
{
    internal ByteBuffer()
    {
    }
}
