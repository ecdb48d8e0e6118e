/*
 * Keeps an ordered list of DdiParameter objects for one DdiCommand, with lookup by position or by
 * name. Name matching ignores case under the invariant culture. Adding a named parameter whose
 * name already exists replaces that entry in place and returns its index; an unnamed or new
 * parameter is appended. Overloads taking object cast to DdiParameter, so other types throw
 * InvalidCastException. Every insert, replace, removal or clear, and Unbind, sets the unbound
 * flag. GetList gives internal callers the live list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.ComponentModel;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
  /// <summary>
  /// mimic the behaviour of SqlParameterCollection
  /// </summary>
  public class DdiParameterCollection : DbParameterCollection
  {
		/// <summary>
		/// Command that owns this collection, fixed at construction.
		/// </summary>
		private DdiCommand _command;

		private List<DdiParameter> _parameterList;

		/// <summary>
		/// Set to true at construction and by every list change or Unbind.
		/// </summary>
		private bool _unboundFlag;

    /// <summary>
    /// Returns the live list, not a copy, so changes made through it do not set the unbound flag.
    /// </summary>
    internal List<DdiParameter> GetList()
    {
      return _parameterList;
    }

    internal DdiParameterCollection(DdiCommand cmd)
      :base()
		{
			_command = cmd;
			_parameterList = new List<DdiParameter>();
			_unboundFlag = true;
		}

    //-----------------------------------------------------------------
    public override bool IsSynchronized
    {
			get
			{
				return(true);
			}
		}

    public override bool IsFixedSize
    {
			get
			{
				return(false);
			}
		}

    public override bool IsReadOnly
    {
      get
      {
        return (false);
      }
    }

    public override object SyncRoot
    {
      get
      {
				return(null);
			}
    }

    //-----------------------------------------------------------------
    public override System.Collections.IEnumerator GetEnumerator()
    {
      return _parameterList.GetEnumerator();
    }

    //-----------------------------------------------------------------
    public DdiParameter Add
      (string parameterName, DbType parameterType, int parameterSize, string sourceColumn)
    {
      DdiParameter parameter =
          new DdiParameter(parameterName, parameterType, sourceColumn);

      Add(parameter);
      return parameter;
    }

    //-----------------------------------------------------------------
    public DdiParameter Add(string parameterName, DbType parameterType)
    {
      DdiParameter parameter =
          new DdiParameter(parameterName, parameterType);
      Add(parameter);
      return parameter;
    }
    //-----------------------------------------------------------------
    public int Add(DdiParameter parameter)
    {
      // Example: adding "@ID" while "@id" sits at index 1 replaces that entry and returns 1. A new
      // or unnamed parameter is appended, then SetParameter writes it again at that index, which
      // also sets the unbound flag.
      int index = -1;

      if (!string.IsNullOrEmpty(parameter.ParameterName))
      {
        index = this.IndexOf(parameter.ParameterName);
      }

      if (-1 == index)
      {
        index = _parameterList.Count;
        _parameterList.Add(parameter);
      }

      this.SetParameter(index, parameter);

      return index;
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override int Add(object value)
		{
      return (this.Add((DdiParameter)value));
		}
    
    //-----------------------------------------------------------------
    public DdiParameter AddWithValue(string parameterName, object value) 
    {
      DdiParameter parameter =
          new DdiParameter(parameterName, value);
      Add(parameter);
      return parameter;
    }

    //-----------------------------------------------------------------
    public void AddRange(DdiParameter[] values)
    {
      // Adds the items one by one through Add, so a later item with the same name as an earlier
      // one overwrites it; a null array throws before anything is added.
      int count = values.Length;
      for (int i = 0; i < count; i++)
      {
        this.Add(values[i]);
      }
    }

    //-----------------------------------------------------------------
    public override void AddRange(Array values)
    {
      int count = values.Length;
      for (int i = 0; i < count; i++)
      {
        // Each element is cast, so a non-DdiParameter element throws after the earlier elements
        // have already been added.
        this.Add((DdiParameter)values.GetValue(i));
      }
    }

    //-----------------------------------------------------------------
    public override void Clear()
    {
      _unboundFlag = true;
      _parameterList.Clear();
    }

    //---
    public override bool Contains(string parameterName)
    {
      return (-1 != this.IndexOf(parameterName));
    }
    //---
    public override bool Contains(object value)
    {
      return (_parameterList.Contains((DdiParameter)value));
    }

    //-----------------------------------------------------------------
    public override void CopyTo(Array array, int index)
    {
			throw new NotImplementedException();
		}

    //-----------------------------------------------------------------
    public override int Count
    {
      get
      {
        return (_parameterList.Count);
      }
    }

    //-----------------------------------------------------------------
    public new DdiParameter this[string parameterName]
    {
      get
      {
        // An unknown name makes IndexOf return -1, so the list indexer throws
        // ArgumentOutOfRangeException; the setter behaves the same way.
        return (DdiParameter)this.GetParameter(parameterName);
      }
      set
      {
        this.SetParameter(parameterName, value);
      }
    }

    //-----------------------------------------------------------------
    public new DdiParameter this[int index]
    {
      get
      {
        return (DdiParameter)this.GetParameter(index);
      }
      set
      {
        this.SetParameter(index, value);
      }
    }

    //-----------------------------------------------------------------
    protected override DbParameter GetParameter(string parameterName)
    {
      return this.GetParameter(this.IndexOf(parameterName));
    }

    //-----------------------------------------------------------------
    protected override DbParameter GetParameter(int index)
    {
      return (_parameterList[index]);
    }

    //-----------------------------------------------------------------
    public override int IndexOf(string parameterName)
    {
      // Linear search that returns the first match, comparing without case under the invariant
      // culture, so "@Name" matches "@NAME". A null name matches a parameter whose name is null.
      int count = _parameterList.Count;
      for (int i = 0; i < count; i++)
      {
        if (
          string.Compare(parameterName, _parameterList[i].ParameterName, true, System.Globalization.CultureInfo.InvariantCulture) == 0
          )
        {
          return (i);
        }
      }
      return (-1);
    }

    //-----------------------------------------------------------------
    public override int IndexOf(object value)
    {
      // Looks up by list equality on the cast object, not by name; a parameter that is not in the
      // list gives -1.
      return (_parameterList.IndexOf((DdiParameter)value));
    }

    //-----------------------------------------------------------------
    public override void Insert(int index, object value)
    {
      // Inserts without checking names, so this path can place two parameters with the same name
      // in the list.
      _unboundFlag = true;
      _parameterList.Insert(index, (DdiParameter)value);
    }

    //-----------------------------------------------------------------
    public override void Remove(object value)
    {
      _unboundFlag = true;
      _parameterList.Remove((DdiParameter)value);
    }

    //-----------------------------------------------------------------
    public override void RemoveAt(string parameterName)
    {
      // An unknown name gives -1, and RemoveAt(-1) throws ArgumentOutOfRangeException.
      this.RemoveAt(this.IndexOf(parameterName));
    }

    //-----------------------------------------------------------------
    public override void RemoveAt(int index)
    {
      _unboundFlag = true;
      _parameterList.RemoveAt(index);
    }

    //-----------------------------------------------------------------
    protected override void SetParameter(string parameterName, DbParameter value)
    {
      this.SetParameter(this.IndexOf(parameterName), value);
    }

    //-----------------------------------------------------------------
    protected override void SetParameter(int index, DbParameter value)
		{
      _unboundFlag = true;
      // Replaces the entry in place without a name check; index must be between 0 and Count - 1.
      _parameterList[index] = (DdiParameter)value;
    }

    //-----------------------------------------------------------------
    internal void Unbind()
    {
      _unboundFlag = true;
    }
  }
}
