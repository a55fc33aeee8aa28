using System;

namespace LanriNex
{
	/// <summary>
	/// The C runtime's time, srand and rand, as qRace calls them.
	/// </summary>
	public static class crt
	{
		private static uint seed = 1;
		
		/// <summary>
		/// Seconds since 1 January 1970 (UTC); timer is the null pointer of C's time(0).
		/// </summary>
		public static long time (int timer)
		{
			return (long) (DateTime.UtcNow - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
		
		public static void srand (uint s)
		{
			seed = s;
		}
		
		/// <summary>
		/// A pseudo-random number 0..32767 from the seed that srand set.
		/// </summary>
		public static int rand ()
		{
			seed = unchecked (seed * 214013 + 2531011);
			return (int) ((seed >> 16) & 0x7FFF);
		}
	}
}
