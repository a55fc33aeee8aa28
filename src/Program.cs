using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace LanriNex
{
	public static class Program
	{
		[STAThread]
		public static void Main ()
		{
			qRace frm = new qRace();
			
			// The decoder's passings come on standard input once the window is shown.
			frm.Shown += delegate
			{
				Thread reader = new Thread (() => readDecoder (frm, Console.In));
				reader.IsBackground = true;
				reader.Start();
			};
			Application.Run (frm);
		}
		
		/// <summary>
		/// Reads the decoder's passings, one "TPNr timestamp" a line (timestamp in ms), and hands
		/// each on the window's thread to drvData and then to dispDrv, until the input ends.
		/// </summary>
		public static void readDecoder (qRace frm, TextReader input)
		{
			string line = null;
			
			while ((line = input.ReadLine()) != null)
			{
				string[] part = line.Split (new char[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
				uint TPNr = 0, ts = 0;
				if (part.Length < 2 || !uint.TryParse (part[0], out TPNr) || !uint.TryParse (part[1], out ts))
					continue;
				frm.Invoke ((MethodInvoker) delegate { frm.dispDrv (drvData.passing (TPNr, ts)); });
			}
		}
	}
}
