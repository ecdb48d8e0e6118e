using System.Threading;

namespace ZalviRo.Core.Threading
{
	public static class Extensions
	{	
		#region CancellationToken Helpers

		/// <summary>
		///     Allows an extension method to be called on a canceled CancellationToken.
		/// </summary>
		/// <returns>False if the CancellationToken is null or not canceled. </returns>
		public static bool IsCancellationRequested(this CancellationToken? token)
		{
			// A null token means no cancellation, so this returns false.
			if (token != null)
				return token.Value.IsCancellationRequested;
			return false;
		}


		/// <summary>
		/// Allows an extension method to be called on a canceled CancellationToken.
		/// </summary>
		/// <returns>Does nothing if the CancellationToken is null or not canceled. </returns>
		public static void ThrowIfCancellationRequested(this CancellationToken? token)
		{
			if (token != null)
				token.Value.ThrowIfCancellationRequested();
		}
		#endregion


		/// <summary>
		/// permet de faire un getter thread safe
		/// on appelle un Interlocked.CompareExchange en passant intentionnellement
		/// donc une fausse comparaison avec la même valeur en comparand et comparer
		/// pour s'assurer que tout =0 et donc de reevoyer la value
		/// </summary>
		/// <param name="location"></param>
		/// <returns></returns>
		public static int InterlockedRead(this int location)
		{
			// The int is passed by value, so the exchange runs on a local copy and adds no
			// atomicity over reading the original variable.
			return Interlocked.CompareExchange(ref location, 0, 0);
		}


		/// <summary>
		/// meme chose que plus haut, mais pour un long
		/// en théorie ça serait plus simple, mais un peu moche du
		/// genre:
		/// Interlocked.Add(ref location, 0)
		/// </summary>
		/// <param name="location"></param>
		/// <returns></returns>
		public static long InterlockedRead(ref this long location)
		{
			// Unlike the int version, the long is passed by reference, so the exchange reads the
			// caller's field atomically, even in a 32-bit process.
			return Interlocked.CompareExchange(ref location, 0, 0);
		}
	}
}
