/*
 * Compares byte arrays by content so they can key hashed collections, hashing on at most the first
 * four bytes.
 */
using System.Collections.Generic;

namespace ZalviRo.Core.Bytes
{
	public class BytesEqualityComparer : IEqualityComparer<byte[]>
	{
		public BytesEqualityComparer( ) { }

		public bool Equals( byte[ ] x, byte[ ] y ) 
		{
			// Two nulls are also unequal.
			if( x == null || y == null ) 
			{
				return false;
			}

			if(x.Length != y.Length)
			{
				return false;
			}
            
            return x.BytesAreEquals( y );
		}

		public int GetHashCode( byte[ ] obj ) 
		{
			if( obj == null ) 
			{
				return 0;
			}
            
            int sum = 0;
            
			for (int i = 0; i < sizeof( int ) && i < obj.Length; i++)
			{
			    sum |= obj[i];
			    // Each byte but the fourth is shifted up after being ORed in, so {1,2} hashes to
			    // 66048.
			    if (sizeof (int) - 1 != i)
			    {
			        sum <<= 8;
			    }
			}
			return sum;
		}
	}
}
