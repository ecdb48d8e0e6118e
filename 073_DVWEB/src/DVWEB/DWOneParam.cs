/*
 * Holds the state of one report parameter as plain read-write properties: identifiers, title,
 * data, update and selection types, the raw and displayed value, and flags for editing, ignoring,
 * hiding the first column and showing calendar or list buttons.
 */
namespace DVWEB
{
  using System.Web;
  using DVBLL;

  /// <summary>
  /// Each property reads and writes its own private field with no checks or side effects, so a new
  /// instance has null strings, false flags and each enum at its zero value until assigned.
  /// </summary>
  public class DWOneParam
  {
    private string m_ParamId;
    private string m_ParamName;
    private string m_Title;
    private DVParamDataType m_DataType;
    private DVParamTypeUpdate m_TypeUpdate;
    private DVParamSelectionType m_SelType;
    private bool m_bEdit;
    private bool m_bIgnore;
    private bool m_bHideFirstColumn;
    /// <summary>
    /// rawValue and dispValue are stored separately; setting one leaves the other unchanged, so the
    /// two can differ until both are set.
    /// </summary>
    private string m_rawValue;
    private string m_dispValue;
    private bool m_bCalButton;
    private bool m_bListButton;
    private bool m_bValueIsIGNORE;

    public DWOneParam()
    {
    }

    public string ParamId
    {
      get
      {
        return m_ParamId;
      }
      set
      {
        m_ParamId = value;
      }
    }
    public string ParamName
    {
      get
      {
        return m_ParamName;
      }
      set
      {
        m_ParamName = value;
      }
    }
    public string Title
    {
      get
      {
        return m_Title;
      }
      set
      {
        m_Title = value;
      }
    }
    public DVParamDataType DataType
    {
      get
      {
        return m_DataType;
      }
      set 
      {
        m_DataType = value;
      }
    }
    public DVParamTypeUpdate TypeUpdate
    {
      get
      { 
        return m_TypeUpdate; 
      }
      set 
      {
        m_TypeUpdate = value;
      }
    }
    public DVParamSelectionType SelType
    {
      get
      {
        return m_SelType;
      }
      set 
      {
        m_SelType = value;
      }
    }
    public bool bEdit
    {
      get
      {
        return m_bEdit;
      }
      set
      {
        m_bEdit = value;
      }
    }
    public bool bIgnore
    {
      get
      {
        return m_bIgnore;
      }
      set
      {
        m_bIgnore = value;
      }
    }
    public bool bHideFirstColumn
    {
      get
      {
        return m_bHideFirstColumn;
      }
      set
      {
        m_bHideFirstColumn = value;
      }
    }
    public string rawValue
    {
      get
      {
        return m_rawValue;
      }
      set
      {
        m_rawValue = value;
      }
    }
    public string dispValue
    {
      get
      {
        return m_dispValue;
      }
      set
      {
        m_dispValue = value;
      }
    }
    public bool bCalButton
    {
      get
      {
        return m_bCalButton;
      }
      set
      {
        m_bCalButton = value;
      }
    }
    public bool bListButton
    {
      get
      {
        return m_bListButton;
      }
      set
      {
        m_bListButton = value;
      }
    }
    /// <summary>
    /// bValueIsIGNORE is its own field and is not derived from bIgnore or from rawValue.
    /// </summary>
    public bool bValueIsIGNORE
    {
      get
      {
        return m_bValueIsIGNORE;
      }
      set
      {
        m_bValueIsIGNORE = value;
      }
    }

  }

}
