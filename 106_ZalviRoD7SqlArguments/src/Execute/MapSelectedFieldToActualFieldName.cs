using System;
using System.Collections.Generic;

namespace ZalviRo.D7Sql.Arguments.Execute
	{
	/// <summary>
	/// A collection of &lt;field selected in statement&gt;, &lt;actual field&gt;
	/// </summary>
	/// <remarks>
	/// This class is used to Map between <list type="bullet">
	/// <item>a field selected in statement </item>
	/// <item>and the actual field </item>
	/// </list>
	/// 
	/// For example, for the following statement : Select a as x From Files, The field &lt;x&gt; returns values corresponding to &lt;a&gt;.
	/// But fields used within the statement executed by the command (DataReader) are not directly 'x', nor 'a'.
	/// 
	/// Since the statement itself has been modified to accomodate the prerequesites of ZalviRo.D7Sql, reading an object of type 'x' will not work (since there is no 'x' in the datases of Files)
	/// </remarks>
	public class MapSelectedFieldToActualFieldName : Dictionary<String, String>
		{
		}
	}
