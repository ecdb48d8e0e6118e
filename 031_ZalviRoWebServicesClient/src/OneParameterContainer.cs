/*
 * Holds one method parameter: its declared type, name, direction, current value, and a
 * PropertyNodeXO root node that mirrors that value. CreateNewValue and Clear always write the new
 * value to the root node too, so the two stay in step. Cloning copies every field, deep-clones the
 * root node, and shares the value only for types Helper.IsTypeReadable accepts; for other types it
 * builds a fresh value.
 */
#region Using directives

using System;
using System.Reflection;

using ZalviRo.dordelix.Misc;

#endregion
namespace ZalviRo.Web.Services.Client
{
	public class OneParameterContainer : ICloneable
	{
		#region Data members

		OneMethodInfo omi;
		IOneServiceDescription sd;

		PropertyNodeXO parameterRootNode;
		ParameterDirectionEnum parameterDirection;
		public string ParamName;

		System.Type valueType;
		object _Value;

		#endregion

		#region Constructors/destructor

		/// <summary>
		/// Leaves omi, the root node and the type unset; Clone relies on CopyMembersTo to fill them
		/// afterwards.
		/// </summary>
		public OneParameterContainer(): base()
		{
		}

		public OneParameterContainer(OneMethodInfo	omi, System.Type type, string name)
		{
			this.omi = omi;
			sd = omi.Sd;

			// Create parameter root node
			this.parameterRootNode = CreateNewRoot(omi, type, name);
			this.valueType = type;
			this.ParamName = name;
		}

		public static PropertyNodeXO CreateNewRoot(OneMethodInfo omi, System.Type type, string name)
		{
			return new PropertyNodeXO(null, NodeType.Parameter, name, type, omi, null);
		}

        #endregion

        #region Helper methods

        public void SetParseMode(bool b)
        {
            ParameterRootNode.SetParseMode(b);
        }

        /// <summary>
        /// Flags map as IsIn and IsOut to InOut, IsIn alone to In, and IsOut alone to Out. When
        /// neither flag is set and the field still holds UNDEFINED, a by-ref type such as ref int
        /// becomes InOut and anything else becomes In. The result is copied onto the root node.
        /// </summary>
        public void UpdateParameterDirection(ParameterInfo parameterInfo)
		{
			if (parameterInfo.IsIn)
			{
				if (parameterInfo.IsOut)
				{
					this.parameterDirection = ParameterDirectionEnum.InOut;
				}
				else
				{
					this.parameterDirection = ParameterDirectionEnum.In;
				}
			}
			else
			{
				if (parameterInfo.IsOut)
				{
					this.parameterDirection = ParameterDirectionEnum.Out;
				}
			}

			if (this.parameterDirection == ParameterDirectionEnum.UNDEFINED)
			{
				if (parameterInfo.ParameterType.IsByRef)
				{
					this.parameterDirection = ParameterDirectionEnum.InOut;
				}
				else
				{
					this.parameterDirection = ParameterDirectionEnum.In;
				}
			}

			this.parameterRootNode.ParameterDirection = this.parameterDirection;
		}

		#endregion

		#region Getter/setter

		public PropertyNodeXO ParameterRootNode
		{
			set { this.parameterRootNode = value; }

			get { return this.parameterRootNode; }
		}

		public ParameterDirectionEnum ParameterDirection
		{
			set { this.parameterDirection = value; }

			get { return this.parameterDirection; }
		}

		public System.Type ValueType
		{
			get { return valueType; }
		}

		public object GetValue()
		{
			return this._Value;
		}

		public void CreateNewValue()
		{
			// The method's DefaultArraySize is passed along with the type when the constructor is
			// invoked.
			_Value = Helper.InvokeConstructor(valueType, omi.DefaultArraySize);
			this.parameterRootNode.Value = _Value;
		}

		#endregion

		protected void CopyMembersTo(OneParameterContainer target)
		{
			target.omi = this.omi;
			target.sd = this.sd;
			target.parameterRootNode = (PropertyNodeXO)((ICloneable)this.parameterRootNode).Clone();
			target.parameterDirection = this.parameterDirection;
			target.ParamName = this.ParamName;
			target.valueType = this.valueType;

			// A null value is left as the target's default null; otherwise the value is shared for
			// readable types and rebuilt from valueType for all other types.
			if (_Value != null)
			{
				if (dordelix.Misc.Helper.IsTypeReadable(_Value.GetType()))
				{
					target._Value = _Value;
				}
				else
				{
					target._Value = Helper.InvokeConstructor(valueType, omi.DefaultArraySize);
				}
			}
		}

		public void Clear()
		{
			_Value = null;
			this.parameterRootNode.Value = _Value;
		}

		#region ICloneable Members
		object ICloneable.Clone()
		{
			OneParameterContainer ret;

			ret = new OneParameterContainer();
			this.CopyMembersTo(ret);

			return ret;
		}
		#endregion
	}
}
