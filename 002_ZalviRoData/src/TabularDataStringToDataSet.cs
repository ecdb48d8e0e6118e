using System;
using System.Data;
using System.Text.RegularExpressions;

using ZalviRo.Data;


namespace ZalviRo.Data
{
	public class TabularDataStringToDataSet : IObjectToDataSet
	{
		#region ctor
		public TabularDataStringToDataSet()
		{
			SetDefaultTabularDataParameters();
		}
		#endregion

		#region public function
		public void SetDefaultTabularDataParameters()
		{
			// Tab-separated fields: each run of tabs ends one DATA capture and the last field is
			// captured after the loop, so "a\tb" gives two captures.
			LineRegExp = @"(((?<DATA>[^\t]*)([\t]+))*)(?<DATA>[^\t]*)";
			// Either character ends a line; a "\r\n" pair ends one line (see GenerateDataSet).
			LineSeparator = new char[] { '\r', '\n' };
		}

		public void SetCharSeperatedDataParameters(char c)
		{
			// With one separator per line the whole line is one DATA capture, so each line becomes
			// a one-column row.
			this.LineRegExp = @"(?<DATA>.*)";
			this.LineSeparator = new char[] { c };
		}
		#endregion

		#region public properties
		public string LineRegExp { get; set; }

		public char[] LineSeparator { get; set; }
		#endregion

		#region IObjectToDataSet
		public DataSet GenerateDataSet(object obj)
		{
			Regex reg = new Regex(LineRegExp);
			string text = obj.ToString();
			// When both characters separate lines, a "\r\n" pair is one line break, not two.
			if (Array.IndexOf(LineSeparator, '\r') >= 0 && Array.IndexOf(LineSeparator, '\n') >= 0)
				text = text.Replace("\r\n", "\n");
			string[] lines = text.Split(LineSeparator);
			DataSet dataSet = new DataSet();
			DataTable dataTable = dataSet.Tables.Add("table");

			int iLine = 0;
			foreach (string line in lines)
			{
				Match match = reg.Match(line);
				int nbGroups = match.Groups.Count;
				Group groupeData = match.Groups["DATA"];

				// The column count is set by the first line and grows when a later line has more
				// captures.
				if (dataTable.Columns.Count < groupeData.Captures.Count)
					for (int i = dataTable.Columns.Count; i < groupeData.Captures.Count; i++)
						dataTable.Columns.Add("col" + (i + 1).ToString(), typeof(string)).MaxLength = -1;
				DataRow row = dataTable.NewRow();
				int j = 0;
				foreach (Capture capture in groupeData.Captures)
				{
					row[j] = Helper.DBNullIfNull(capture.Value, false);
					j++;
				}

				dataTable.Rows.Add(row);

				iLine++;
			}
			return dataSet;
		}

		DataSet IObjectToDataSet.GenerateDataSet(object obj)
		{
			return GenerateDataSet(obj);
		}
		#endregion
	}
}
