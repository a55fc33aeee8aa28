using System;
using System.Collections.Generic;
using System.IO;

namespace LanriNex
{
	/// <summary>
	/// Drivers' names from fahrer.txt in the working directory, one TPNr=Name a line, read once.
	/// </summary>
	public static class drvName
	{
		private static Dictionary<uint, string> names = null;
		
		public static string getName (uint TPNr)
		{
			string name = null;
			
			if (names == null)
			{
				names = new Dictionary<uint, string>();
				if (File.Exists ("fahrer.txt"))
				{
					foreach (string line in File.ReadAllLines ("fahrer.txt"))
					{
						string[] part = line.Split (new char[] {'='}, 2);
						uint nr = 0;
						if (part.Length == 2 && uint.TryParse (part[0].Trim(), out nr))
							names[nr] = part[1].Trim();
					}
				}
			}
			if (names.TryGetValue (TPNr, out name))
				return name;
			return Convert.ToString (TPNr);
		}
	}
}
