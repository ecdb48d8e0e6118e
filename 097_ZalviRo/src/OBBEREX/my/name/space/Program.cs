/*
 * Maps a customer record to and from positional object arrays, with index 0 holding Name and index
 * 1 holding Field2. This is the same layout the TypeGenerator templates emit for a two-field
 * class. Main only prints a greeting.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Linq.Dynamic;
 
namespace OBBEREX.my.name.space
{
    public class Program
    {
		public class customer : IGetSetData
		{
			public string Name { get; set; }

			public int Field2 { get; set; }

			public static IEnumerable<customer> AsEnumerable(IEnumerable<object[]> rows)
			{
				foreach (var v in rows)
				{
					var row = new customer();

					row.Name = v[0] as string;

					// ChangeType accepts any IConvertible, so a long 7 or the string "7" both
					// become 7; a null element throws.
					row.Field2 = (int) Convert.ChangeType(v[1] ,typeof(int));

					yield return row;
				}
				yield break;
			}
			
			public object[] GetData()
			{
				object[] ret = new object[2];

				ret[0] = Name;

				ret[1] = Field2;

				return ret;
			}

			public void SetData(object[] data)
			{
				Name = data[0] as string;

				Field2 = (int) Convert.ChangeType(data[1] ,typeof(int));

			}
		}
        public static void Main()
        {
			Console.WriteLine("Hello, world!");
        }
    }
}
