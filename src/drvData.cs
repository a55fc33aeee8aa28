using System.Collections.Generic;

namespace LanriNex
{
	/// <summary>
	/// One car, found by its transponder number: its last passing and its figures in the race.
	/// </summary>
	public class drvData
	{
		// Passings count for the race only while enRace is set (from the go signal to Stop).
		public static bool enRace = false;
		// Set when the first car reaches the limit: a car that has finished then counts no more laps.
		public static bool raceOver = false;
		
		private static readonly Dictionary<uint, drvData> drivers = new Dictionary<uint, drvData>();
		
		public bool finished = false;
		
		private readonly uint TPNr;
		private uint lastTS = 0;
		private bool inRace = false;
		private uint firstRaceTS = 0, lastRaceTS = 0;
		private int lapCountRace = 0;
		private double bestLapRace = 0.0;
		
		private drvData (uint TPNr)
		{
			this.TPNr = TPNr;
		}
		
		/// <summary>
		/// Records a passing that the decoder reported (timestamp in ms) and returns that car's
		/// drvData, the same object every time for one TPNr.
		/// </summary>
		public static drvData passing (uint TPNr, uint ts)
		{
			drvData drv = null;
			
			if (!drivers.TryGetValue (TPNr, out drv))
			{
				drv = new drvData (TPNr);
				drivers[TPNr] = drv;
			}
			drv.lastTS = ts;
			if (enRace && !(raceOver && drv.finished))
			{
				// The first passing after the go starts the car's race clock, every later one
				// completes a lap.
				if (drv.inRace)
				{
					double lap = (ts - drv.lastRaceTS) / 1000.0;
					drv.lapCountRace += 1;
					if (drv.lapCountRace == 1 || lap < drv.bestLapRace)
						drv.bestLapRace = lap;
					logging.writeRaceLap (drvName.getName (TPNr), drv.lapCountRace, lap);
				}
				else
				{
					drv.inRace = true;
					drv.firstRaceTS = ts;
				}
				drv.lastRaceTS = ts;
			}
			return drv;
		}
		
		public static void resRace ()
		{
			foreach (drvData drv in drivers.Values)
			{
				drv.finished = false;
				drv.inRace = false;
				drv.firstRaceTS = 0;
				drv.lastRaceTS = 0;
				drv.lapCountRace = 0;
				drv.bestLapRace = 0.0;
			}
		}
		
		public static uint getTS (uint TPNr)
		{
			drvData drv = null;
			
			if (drivers.TryGetValue (TPNr, out drv))
				return drv.lastTS;
			return 0;
		}
		
		public uint getTPNr ()
		{
			return this.TPNr;
		}
		
		public int getLapCountRace ()
		{
			return this.lapCountRace;
		}
		
		public double getOverallTime ()
		{
			return (this.lastRaceTS - this.firstRaceTS) / 1000.0;
		}
		
		public double getBestLapRace ()
		{
			return this.bestLapRace;
		}
		
		public double getAvgLapRace ()
		{
			if (this.lapCountRace == 0)
				return 0.0;
			return this.getOverallTime() / this.lapCountRace;
		}
	}
}
