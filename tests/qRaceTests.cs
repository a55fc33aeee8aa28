/*
 * Drives the race window end to end with xUnit. Each test gets its own temporary folder and a
 * fahrer.txt, opens a qRace, and reaches its private controls and timer handlers by reflection.
 * Passings go through Program.readDecoder on the test's own thread, so frm.Invoke runs each one at
 * once, before pass returns. Tests run one at a time because drvData and logging keep static state
 * and the working directory belongs to the whole process.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LanriNex;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace LanriNex.Tests
{
	// Each test opens the window as Program does and feeds passings through Program.readDecoder;
	// the timers' ticks are called directly, so a start takes no real seconds.
	public class qRaceTests : IDisposable
	{
		private readonly qRace frm;
		/// <summary>
		/// A fresh Guid per test instance keeps one test's Rennen_ and Runden_ files out of
		/// another's folder.
		/// </summary>
		private readonly string dir = Path.Combine (Path.GetTempPath(), "lanrinex-tests-" + Guid.NewGuid().ToString ("N"));
		
		public qRaceTests ()
		{
			// every test in a folder of its own, where the race files go
			Directory.CreateDirectory (this.dir);
			// drvName and logging both use relative paths, so they read and write in this folder.
			Environment.CurrentDirectory = this.dir;
			// drvName reads the file only on its first lookup in the process, so every test writes
			// the same mapping.
			File.WriteAllText ("fahrer.txt", "101=Anna\n");
			// With the invariant culture, figures such as 11.00 are formatted with a dot, as the
			// assertions expect.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			this.frm = new qRace();
			// Invoke needs the window's handle, which Show creates. DoEvents then handles the
			// messages waiting from showing it.
			this.frm.Show();
			Application.DoEvents();
		}
		
		public void Dispose ()
		{
			// A countdown or race still running is stopped here, which clears the static
			// drvData.enRace before the next test.
			if (this.field<Button> ("btnStart").Text == "Stop")
				this.field<Button> ("btnStart").PerformClick();
			this.frm.Close();
			this.frm.Dispose();
			// The folder is left before it is deleted, because a process's current directory can't
			// be removed.
			Environment.CurrentDirectory = Path.GetTempPath();
			Directory.Delete (this.dir, true);
		}
		
		private T field<T> (string name)
		{
			return (T) typeof(qRace).GetField (name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue (this.frm);
		}
		
		private void call (string name)
		{
			// Runs a handler with a null sender, as a timer tick would, without waiting for the
			// interval.
			typeof(qRace).GetMethod (name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke (this.frm, new object[] {null, EventArgs.Empty});
		}
		
		private void pass (string lines)
		{
			// Lines are separated by \n. readDecoder returns when the reader runs out, and lines
			// it can't parse are skipped.
			Program.readDecoder (this.frm, new StringReader (lines));
		}
		
		private string[] panel (int n)
		{
			// Row 0 is the header, and rows 1 to 8 belong to cars.
			return new string[] {
				this.field<Label[]> ("arLblName")[n].Text, this.field<Label[]> ("arLblTPNr")[n].Text,
				this.field<Label[]> ("arLblBest")[n].Text, this.field<Label[]> ("arLblAvg")[n].Text,
				this.field<Label[]> ("arLblLaps")[n].Text, this.field<Label[]> ("arLbltime")[n].Text};
		}
		
		private int litLamps ()
		{
			return this.field<customLbl[]> ("arLblStart").Count (l => l.lit);
		}
		
		// Start with no delay: five lamps, then the go.
		private void go ()
		{
			this.field<TextBox> ("tbDelay").Text = "0";
			this.field<Button> ("btnStart").PerformClick();
			for (int i = 0; i < 6; i++)
				this.call ("tStart_Tick");
			Assert.True (drvData.enRace);
		}
		
		// Closes the next dialog that opens over the window and returns its title and text.
		private string[] closeDialog (Action open)
		{
			string[] seen = null;
			// While open shows a modal form, the timer ticks inside that form's message loop and
			// closes it, so open can return. If no form appears, seen stays null.
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 200;
			t.Tick += delegate {
				Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault (f => f != this.frm);
				if (dlg == null) return;
				t.Stop();
				seen = new string[] {dlg.Text, string.Join ("|", dlg.Controls.Cast<Control>().Select (c => c.Text))};
				dlg.Close();
			};
			t.Start();
			open();
			t.Dispose();
			return seen;
		}
		
		private static Color centre (customLbl lamp)
		{
			using (Bitmap bmp = new Bitmap (lamp.Width, lamp.Height))
			{
				lamp.DrawToBitmap (bmp, new Rectangle (0, 0, lamp.Width, lamp.Height));
				// The lamp's ellipse covers the centre, so the middle pixel carries the fill
				// colour: red when lit, dark red when not.
				return bmp.GetPixel (lamp.Width / 2, lamp.Height / 2);
			}
		}
		
		[Fact]
		public void windowOpensWithEmptyTableDarkLampsAndDefaults ()
		{
			Assert.Equal (new[] {"Name", "TPNr", "beste", "Schnitt", "Runden", "Zeit"}, this.panel (0));
			Panel[] panels = this.field<Panel[]> ("panelArr");
			Assert.Equal (9, panels.Length);
			for (int n = 1; n <= 8; n++)
			{
				Assert.All (this.panel (n), text => Assert.Equal ("", text));
				Assert.Contains (panels[n].Controls.Cast<Control>(), c => c is Button && c.Text == "Runden");
			}
			Assert.Equal (5, this.field<customLbl[]> ("arLblStart").Length);
			Assert.Equal (0, this.litLamps());
			Assert.True (this.field<RadioButton> ("rbLaps").Checked);
			Assert.False (this.field<TextBox> ("tbTimeLimit").Enabled);
			Assert.Equal (new[] {"30", "5", "5"}, new[] {this.field<TextBox> ("tbLapLimit").Text, this.field<TextBox> ("tbTimeLimit").Text, this.field<TextBox> ("tbDelay").Text});
		}
		
		[Fact]
		public void limitChoiceEnablesItsBoxAndBoxesTakeDigitsOnly ()
		{
			this.field<RadioButton> ("rbTime").Checked = true;
			Assert.True (this.field<TextBox> ("tbTimeLimit").Enabled);
			Assert.False (this.field<TextBox> ("tbLapLimit").Enabled);
			
			MethodInfo onKeyPress = typeof(Control).GetMethod ("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (char c in new[] {'7', 'a', '\b'})
			{
				KeyPressEventArgs e = new KeyPressEventArgs (c);
				onKeyPress.Invoke (this.field<TextBox> ("tbDelay"), new object[] {e});
				Assert.Equal (c == 'a', e.Handled);
			}
		}
		
		[Fact]
		public void startCountsDownLightsOneLampASecondAndGoesDark ()
		{
			this.field<TextBox> ("tbDelay").Text = "2";
			this.field<Button> ("btnStart").PerformClick();
			Assert.Equal ("Stop", this.field<Button> ("btnStart").Text);
			this.call ("tStart_Tick");
			Assert.Equal (0, this.litLamps());
			for (int n = 1; n <= 5; n++)
			{
				this.call ("tStart_Tick");
				Assert.Equal (n, this.litLamps());
			}
			customLbl[] lamps = this.field<customLbl[]> ("arLblStart");
			Assert.Equal (Color.Red.ToArgb(), centre (lamps[4]).ToArgb());
			// The gap before the go must be at least one second and less than two.
			Assert.InRange (this.field<System.Windows.Forms.Timer> ("tStart").Interval, 1000, 1999);
			Assert.False (drvData.enRace);
			
			this.call ("tStart_Tick");
			Assert.Equal (0, this.litLamps());
			Assert.NotEqual (Color.Red.ToArgb(), centre (lamps[4]).ToArgb());
			Assert.True (drvData.enRace);
			
			this.field<Button> ("btnStart").PerformClick();
			Assert.Equal ("Start", this.field<Button> ("btnStart").Text);
			Assert.False (drvData.enRace);
		}
		
		[Fact]
		public void passingBeforeTheGoAbortsTheStart ()
		{
			this.field<Button> ("btnStart").PerformClick();
			this.call ("tStart_Tick");
			this.pass ("101 5000\n");
			Assert.Equal ("Start", this.field<Button> ("btnStart").Text);
			Assert.False (this.field<System.Windows.Forms.Timer> ("tStart").Enabled);
			Assert.Equal ("", this.panel (1)[0]);
		}
		
		[Fact]
		public void emptyLimitIsRefused ()
		{
			this.field<TextBox> ("tbLapLimit").Text = "";
			string[] box = this.closeDialog (() => this.field<Button> ("btnStart").PerformClick());
			Assert.NotNull (box);
			Assert.Equal ("Start", this.field<Button> ("btnStart").Text);
			Assert.False (this.field<System.Windows.Forms.Timer> ("tStart").Enabled);
		}
		
		[Fact]
		public void passingsAfterTheGoShowEachCarsFigures ()
		{
			this.go();
			this.pass ("101 1000\n102 1500\n101 13500\n101 24500\n");
			// Anna's clock starts at 1000, and her laps are 12.5 s and 11.0 s. Her total of 23.5 s
			// over 2 laps gives an average of 11.75. Car 102 has one passing, so it has a start
			// but no lap.
			Assert.Equal (new[] {"Anna", "101", "11.00", "11.75", "2", "0:23.50"}, this.panel (1));
			Assert.Equal (new[] {"102", "102", "0.00", "0.00", "0", "0:00.00"}, this.panel (2));
			
			// a new race starts every car's figures afresh
			this.field<Button> ("btnStart").PerformClick();
			this.go();
			Assert.Equal ("", this.panel (1)[0]);
			this.pass ("101 100000\n101 230500\n");
			// A single lap of 130.5 s shows as 2:10.50.
			Assert.Equal (new[] {"Anna", "101", "130.50", "130.50", "1", "2:10.50"}, this.panel (1));
		}
		
		[Fact]
		public void firstCarAtTheLapLimitEndsTheRaceAndTheResultIsLogged ()
		{
			this.field<TextBox> ("tbLapLimit").Text = "3";
			this.go();
			// Car 102 completes its third lap at 30100 and Anna hers at 31000. Its passing at
			// 40100 comes after it finished.
			this.pass ("101 0\n102 100\n103 200\n104 300\n105 400\n104 9300\n102 10100\n105 10400\n101 11000\n"
				+ "103 12200\n104 18300\n102 20100\n101 21000\n102 30100\n101 31000\n102 40100\n");
			ListView lv = this.field<ListView> ("lvResult");
			Assert.Equal (new[] {"1 102 3", "2 Anna 3"}, lv.Items.Cast<ListViewItem>().Select (i => i.SubItems[0].Text + " " + i.SubItems[1].Text + " " + i.SubItems[2].Text));
			// a finished car counts no more laps
			Assert.Equal ("3", this.panel (2)[4]);
			Assert.DoesNotContain ("Runde 4", logging.dispRaceLaps ("102"));
			
			// 30 s after the leader the cars still out follow, most laps first, then shortest time
			this.call ("tEnd_Tick");
			// Car 104 has 2 laps. Cars 105 and 103 have 1 lap each, in 10.0 s and 12.0 s, so the
			// shorter time places 105 first.
			Assert.Equal (new[] {"102", "Anna", "104", "105", "103"}, lv.Items.Cast<ListViewItem>().Select (i => i.SubItems[1].Text));
			string[] log = File.ReadAllLines (Directory.GetFiles (".", "Rennen_*.txt").Single());
			// The log holds a header line and one line for each of the five cars.
			Assert.Equal (6, log.Length);
			Assert.Equal ("Platz\tName\t\t\tRunden\tZeit\tbeste", log[0]);
			Assert.Equal ("5\t103\t\t1\t0:12.00\t12.00\t", log[5]);
			
			// a car still out that comes round after that is not listed or logged again
			this.pass ("103 50000\n");
			Assert.Equal (5, lv.Items.Count);
			Assert.Equal (6, File.ReadAllLines (Directory.GetFiles (".", "Rennen_*.txt").Single()).Length);
		}
		
		[Fact]
		public void firstCarAtTheTimeLimitEndsTheRace ()
		{
			this.field<RadioButton> ("rbTime").Checked = true;
			this.field<TextBox> ("tbTimeLimit").Text = "1";
			this.go();
			// Anna's race time is 59 s at 59000 and 61 s at 61000. Only the later passing ends the
			// race, so a limit of 1 falls between those times.
			this.pass ("101 0\n102 500\n101 59000\n102 40000\n101 61000\n");
			ListView lv = this.field<ListView> ("lvResult");
			Assert.Equal (new[] {"Anna"}, lv.Items.Cast<ListViewItem>().Select (i => i.SubItems[1].Text));
			this.pass ("102 50000\n");
			// Car 102, still out, is added when it next passes, at 49.5 s.
			Assert.Equal (new[] {"Anna", "102"}, lv.Items.Cast<ListViewItem>().Select (i => i.SubItems[1].Text));
			
			// a new race started within 30 s of the leader's finish is not closed by that finish
			this.field<Button> ("btnStart").PerformClick();
			this.go();
			Assert.False (this.field<System.Windows.Forms.Timer> ("tEnd").Enabled);
		}
		
		[Fact]
		public void lapsButtonShowsThatCarsLaps ()
		{
			this.go();
			this.pass ("102 0\n101 500\n101 12750\n102 13000\n101 22750\n");
			// Car 102 passed first, so it takes row 1 and Anna takes row 2.
			Button btn = this.field<Panel[]> ("panelArr")[2].Controls.OfType<Button>().Single();
			string[] dlg = this.closeDialog (() => btn.PerformClick());
			Assert.Equal ("Runden - Anna", dlg[0]);
			// Anna's laps: 12750 minus 500 gives 12.25 s, and 22750 minus 12750 gives 10.00 s. The
			// \r is removed so the check doesn't depend on the line ending.
			Assert.Equal ("Runde 1: 12.25\nRunde 2: 10.00\n", dlg[1].Replace ("\r", ""));
		}
	}
}
