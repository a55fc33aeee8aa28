using System;
using System.IO;
using System.Text;

namespace LanriNex
{
	/// <summary>
	/// The race's files in the working directory, named after the time when Start was clicked:
	/// Rennen_[date].txt holds the result, Runden_[date].txt every race lap.
	/// </summary>
	public static class logging
	{
		private static string creationDate = "";
		
		public static void setCreationDate ()
		{
			creationDate = DateTime.Now.ToString ("yyyy-MM-dd_HH-mm-ss");
		}
		
		public static void writeRaceResult (string line)
		{
			File.AppendAllText ("Rennen_" + creationDate + ".txt", line + Environment.NewLine);
		}
		
		public static void writeRaceLap (string name, int lap, double lapTime)
		{
			File.AppendAllText ("Runden_" + creationDate + ".txt", string.Format ("{0}\t{1}\t{2:0.00}", name, lap, lapTime) + Environment.NewLine);
		}
		
		/// <summary>
		/// The driver's laps of the current race, one "Runde n: time" a line.
		/// </summary>
		public static string dispRaceLaps (string name)
		{
			StringBuilder laps = new StringBuilder();
			string file = "Runden_" + creationDate + ".txt";
			
			if (File.Exists (file))
			{
				foreach (string line in File.ReadAllLines (file))
				{
					string[] part = line.Split ('\t');
					if (part[0] == name)
						laps.AppendLine (string.Format ("Runde {0}: {1}", part[1], part[2]));
				}
			}
			return laps.ToString();
		}
	}
}
