/*
 * Runs a quick race window: the start button arms a countdown, five lamps light one per tick, and
 * then the race opens so driver reports fill up to eight display rows. The host calls dispDrv with
 * each driver's data. A report during the countdown or lamps aborts the start. Otherwise the car
 * is registered, mapped by its TPNr to a row panel, and the race ends once any car reaches the lap
 * or time limit. After that each car is marked finished at its next report, and 30 seconds later
 * tEnd ranks the cars still out and writes the result list to the race log. The static
 * dictionaries and the phase flags carry this state between calls, and btnStart_Click resets them.
 */
using System; 
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanriNex
{
	public partial class qRace : System.Windows.Forms.Form
	{		
		public qRace() : base()
		{
			this.InitializeComponent();			
		}
		
		/// <summary>
		/// Top-left corner of the driver table: row n sits at posy + n * 44, so the header is at y
		/// 208 and row 8 is at y 560.
		/// </summary>
		private static int posx = 8;
		private static int posy = 208;
		
		//driver array
		private static readonly Dictionary<int, uint> drvPanel = new Dictionary<int, uint> (); //key panel index, TPNR
		
		//index
		private static readonly Dictionary<int, drvData> raceDriver = new Dictionary<int, drvData>();
		/// <summary>
		/// Next free key in raceDriver; it counts registered cars from 0 up to 8 and is reset at
		/// each new start.
		/// </summary>
		private static int drvCount = 0;
		
		//cars in the result list, in the order in which they were added
		private static readonly List<drvData> resultDrv = new List<drvData>();
		
		#region Wind Form stuff
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.Label lblTdelay;
		private System.Windows.Forms.TextBox tbDelay;
		private System.Windows.Forms.GroupBox gb1;
		private System.Windows.Forms.RadioButton rbTime;
		private System.Windows.Forms.TextBox tbTimeLimit;
		private System.Windows.Forms.TextBox tbLapLimit;
		private System.Windows.Forms.RadioButton rbLaps;
		private System.Windows.Forms.ListView lvResult;
		private System.Windows.Forms.ColumnHeader name;
		private System.Windows.Forms.ColumnHeader laps;
		private System.Windows.Forms.ColumnHeader pos;
		private System.Windows.Forms.ColumnHeader time;
		private System.Windows.Forms.ColumnHeader bestlap;
		private System.Windows.Forms.Timer tEnd;
		private System.Windows.Forms.Timer tStart;
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			// When disposing, the container holding both timers is released first; base disposal
			// still runs in finally even if that throws.
			if (disposing) {
				try {
					if (!object.Equals(components, null)) {
						components.Dispose();
					}
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(qRace));
			this.btnStart = new System.Windows.Forms.Button();
			this.btnStart.Click += new EventHandler(this.btnStart_Click);
			this.lblTdelay = new System.Windows.Forms.Label();
			this.tbDelay = new System.Windows.Forms.TextBox();
			this.tbDelay.KeyPress += new KeyPressEventHandler(this.tb_KeyPress);
			this.gb1 = new System.Windows.Forms.GroupBox();
			this.rbTime = new System.Windows.Forms.RadioButton();
			this.rbTime.CheckedChanged += new EventHandler(this.rbLimit_CheckedChanged);
			this.tbTimeLimit = new System.Windows.Forms.TextBox();
			this.tbTimeLimit.KeyPress += new KeyPressEventHandler(this.tb_KeyPress);
			this.tbLapLimit = new System.Windows.Forms.TextBox();
			this.tbLapLimit.KeyPress += new KeyPressEventHandler(this.tb_KeyPress);
			this.rbLaps = new System.Windows.Forms.RadioButton();
			this.rbLaps.CheckedChanged += new EventHandler(this.rbLimit_CheckedChanged);
			this.lvResult = new System.Windows.Forms.ListView();
			this.pos = new System.Windows.Forms.ColumnHeader();
			this.name = new System.Windows.Forms.ColumnHeader();
			this.laps = new System.Windows.Forms.ColumnHeader();
			this.time = new System.Windows.Forms.ColumnHeader();
			this.bestlap = new System.Windows.Forms.ColumnHeader();
			this.tStart = new System.Windows.Forms.Timer(this.components);
			this.tStart.Tick += new EventHandler(this.tStart_Tick);
			this.tEnd = new System.Windows.Forms.Timer(this.components);
			this.tEnd.Tick += new EventHandler(this.tEnd_Tick);
			this.gb1.SuspendLayout();
			this.SuspendLayout();
			//
			//btnStart
			//
			this.btnStart.Location = new System.Drawing.Point(40, 19);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(155, 28);
			this.btnStart.TabIndex = 0;
			this.btnStart.Text = "Start";
			this.btnStart.UseVisualStyleBackColor = true;
			//
			//lblTdelay
			//
			this.lblTdelay.AccessibleDescription = "";
			this.lblTdelay.AutoSize = true;
			this.lblTdelay.Location = new System.Drawing.Point(44, 63);
			this.lblTdelay.Name = "lblTdelay";
			this.lblTdelay.Size = new System.Drawing.Size(92, 13);
			this.lblTdelay.TabIndex = 1;
			this.lblTdelay.Text = "Startverzögerung";
			//
			//tbDelay
			//
			this.tbDelay.Location = new System.Drawing.Point(147, 59);
			this.tbDelay.Name = "tbDelay";
			this.tbDelay.Size = new System.Drawing.Size(48, 21);
			this.tbDelay.TabIndex = 2;
			//
			//gb1
			//
			this.gb1.Controls.Add(this.rbTime);
			this.gb1.Controls.Add(this.tbTimeLimit);
			this.gb1.Controls.Add(this.tbLapLimit);
			this.gb1.Controls.Add(this.rbLaps);
			this.gb1.Location = new System.Drawing.Point(247, 13);
			this.gb1.Name = "gb1";
			this.gb1.Size = new System.Drawing.Size(163, 69);
			this.gb1.TabIndex = 3;
			this.gb1.TabStop = false;
			//
			//rbTime
			//
			this.rbTime.AutoSize = true;
			this.rbTime.Location = new System.Drawing.Point(15, 41);
			this.rbTime.Name = "rbTime";
			this.rbTime.Size = new System.Drawing.Size(70, 17);
			this.rbTime.TabIndex = 0;
			this.rbTime.TabStop = true;
			this.rbTime.Text = "Zeit (min)";
			this.rbTime.UseVisualStyleBackColor = true;
			//
			//tbTimeLimit
			//
			this.tbTimeLimit.Location = new System.Drawing.Point(100, 40);
			this.tbTimeLimit.Name = "tbTimeLimit";
			this.tbTimeLimit.Size = new System.Drawing.Size(48, 21);
			this.tbTimeLimit.TabIndex = 2;
			//
			//tbLapLimit
			//
			this.tbLapLimit.Location = new System.Drawing.Point(100, 14);
			this.tbLapLimit.Name = "tbLapLimit";
			this.tbLapLimit.Size = new System.Drawing.Size(48, 21);
			this.tbLapLimit.TabIndex = 2;
			//
			//rbLaps
			//
			this.rbLaps.AutoSize = true;
			this.rbLaps.Location = new System.Drawing.Point(15, 18);
			this.rbLaps.Name = "rbLaps";
			this.rbLaps.Size = new System.Drawing.Size(62, 17);
			this.rbLaps.TabIndex = 0;
			this.rbLaps.TabStop = true;
			this.rbLaps.Text = "Runden";
			this.rbLaps.UseVisualStyleBackColor = true;
			//
			//lvResult
			//
			this.lvResult.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.lvResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.pos,
				this.name,
				this.laps,
				this.time,
				this.bestlap
			});
			this.lvResult.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvResult.Location = new System.Drawing.Point(486, 12);
			this.lvResult.Name = "lvResult";
			this.lvResult.Size = new System.Drawing.Size(396, 175);
			this.lvResult.TabIndex = 4;
			this.lvResult.UseCompatibleStateImageBehavior = false;
			this.lvResult.View = System.Windows.Forms.View.Details;
			//
			//pos
			//
			this.pos.Text = "Platz";
			this.pos.Width = 40;
			//
			//name
			//
			this.name.Text = "Name";
			this.name.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.name.Width = 150;
			//
			//laps
			//
			this.laps.Text = "Runden";
			this.laps.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.laps.Width = 50;
			//
			//time
			//
			this.time.Text = "Zeit";
			this.time.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.time.Width = 70;
			//
			//bestlap
			//
			this.bestlap.Text = "beste";
			this.bestlap.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.bestlap.Width = 70;
			//
			//tStart
			//
			this.tStart.Enabled = true;
			this.tStart.Interval = 5000;
			//
			//tEnd
			//
			this.tEnd.Interval = 30000;
			//
			//qRace
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(894, 695);
			this.Controls.Add(this.lvResult);
			this.Controls.Add(this.gb1);
			this.Controls.Add(this.tbDelay);
			this.Controls.Add(this.lblTdelay);
			this.Controls.Add(this.btnStart);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "qRace";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Schnelles Rennen";
			this.Shown += new EventHandler(this.qRace_Shown);
			this.gb1.ResumeLayout(false);
			this.gb1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		#endregion
		
		#region hard Code
		
		/// <summary>
		/// Maps a lap button back to its row by finding its parent panel in panelArr, skipping the
		/// header at index 0; if no panel matches it falls back to row 1.
		/// </summary>
		private int getIndex (object sender)
		{
			Panel senderctrl = (Panel) ((Button) sender).Parent;
			for (int n_index = 1; n_index < panelArr.Length; n_index +=1)
			{
				if (ReferenceEquals(panelArr[n_index], senderctrl))
					return n_index;
			}
			return 1;
		}

		/// <summary>
		/// Finishes setup once the form is visible: it resizes the client area, stops tStart (which
		/// the designer left enabled), seeds the random source for the last lamp's hold time,
		/// builds eight rows and the lamps, and fills in the defaults.
		/// </summary>
		private void qRace_Shown (object sender, System.EventArgs e)
		{
			this.ClientSize = new System.Drawing.Size (988, 621);
			this.tStart.Enabled = false;
			
			//seed rand
			crt.srand ((uint) crt.time (0));
			
			this.createDriverTable (8);
			this.drawStartingLights();
			
			//Defaults
			this.rbLaps.Checked = true;
			this.tbTimeLimit.Enabled = false;
			this.tbLapLimit.Text = "30";
			this.tbTimeLimit.Text = "5";
			this.tbDelay.Text = "5";
		}
		
		/// <summary>
		/// delay is set while the countdown runs, starting while the lamps light, and started once
		/// the race is open; limitReached marks that a car hit the limit, and deadtime that the 30
		/// second grace after it has passed.
		/// </summary>
		private bool starting = false, started = false, delay = false, limitReached = false, deadtime = false;
		private int startDelay = 0, startCounter = 0;
		private Label[] arLblName;
		private Label[] arLblTPNr;
		private Label[] arLblBest;
		private Label[] arLblAvg;
		private Label[] arLblLaps;
		private Label[] arLbltime;
		private customLbl[] arLblStart;
		
		private int lapLimit = 0, placing;
		/// <summary>
		/// Race time limit in seconds, taken from the minutes typed times 60, e.g. 5 becomes 300.
		/// </summary>
		private double timeLimit = 0.0;
		private Panel[] panelArr;
		
		/// <summary>
		/// Steps the start sequence at the interval set by btnStart_Click. With a delay of 5, the
		/// first four ticks count down to 1, and the fifth reaches 0 and lights the first lamp on
		/// that same tick; an empty or 0 delay lights it on the first tick.
		/// </summary>
		private void tStart_Tick (object sender, System.EventArgs e)
		{
			if (delay == true)
			{
				startDelay -= 1;
				if (startDelay < 1)
				{
					starting = true;
					delay = false;
				}
			}
			if (starting == true)
			{
				startCounter += 1;
				
				if (startCounter <= 5)
				{
					this.drawLightsStarting (startCounter);
					Application.DoEvents();
					Console.Beep (880, 300);
				}
				// After the fifth lamp, the next tick comes after a random 1000 to 1999 ms.
				if (startCounter == 5) this.tStart.Interval = crt.rand() % 1000 + 1000;
				// Sixth tick: all lamps go dark, the race opens through drvData.enRace, and the
				// timer stops.
				if (startCounter > 5)
				{
					started = true;
					starting = false;
					tStart.Enabled = false;
					drvData.enRace = true;
					drawLightsStarting (0);
					Application.DoEvents();
					Console.Beep (1175, 600);
				}
			}
		}
		
		/// <summary>
		/// Turns all five lamps off, then lights the first n; n of 0 leaves them all dark, and n of
		/// 3 lights the first three.
		/// </summary>
		private void drawLightsStarting(int n)
		{
			for (int n_index = 0; n_index <5 ; n_index +=1)
			{
				arLblStart[n_index].lit = false;
				arLblStart[n_index].drwLbl();
			}
			for (int n_index = 0; n_index < n; n_index +=1)
			{
				arLblStart[n_index].lit = true;
				arLblStart[n_index].drwLbl();
			}
		}
		
		/// <summary>
		/// Acts as a toggle. While a countdown, lamp sequence or race is running, it stops it and
		/// unlocks the settings; otherwise it validates the inputs, clears all race state and rows,
		/// and arms tStart for one second ticks.
		/// </summary>
		private void btnStart_Click (object sender, System.EventArgs e)
		{			
			if (delay || starting || started)
			{
				delay = false;
				starting = false;
				started = false;
				deadtime = false;
				btnStart.Text = "Start";
				tStart.Enabled = false;
				gb1.Enabled = true;
				tbDelay.Enabled = true;
				drvData.enRace = false;
				
			}
			else
			{
				// An empty delay field means no countdown; any other text must parse as an
				// integer.
				if (tbDelay.Text == "") 
				{
					startDelay = 0;
				}
				else if (!int.TryParse (tbDelay.Text, out startDelay))
				{
					MessageBox.Show ("Ungültiger Wert!");
					return;
				}
				
				if (rbLaps.Checked)
				{
					if (!int.TryParse (tbLapLimit.Text, out lapLimit))
					{
						MessageBox.Show ("Ungültiger Wert!");
						return;
					}
				}
				
				if (rbTime.Checked)
				{
					if (tbTimeLimit.Text == "")
					{
						MessageBox.Show ("Ungültiger Wert!");
						return;
					}
					else
					{
						timeLimit = Convert.ToDouble (tbTimeLimit.Text) * 60;
					}
				}
				
				startCounter = 0;
				placing = 0;
				limitReached = false;
				drvData.raceOver = false;
				deadtime = false;
				tEnd.Enabled = false;
				
				tStart.Interval = 1000;
				tStart.Enabled = true;
				delay = true;
				btnStart.Text = "Stop";
				gb1.Enabled = false;
				tbDelay.Enabled = false;
				
				// Registered cars and results start empty, so dispDrv registers cars again in the
				// order they first report.
				drvCount = 0;
				raceDriver.Clear();
				resultDrv.Clear();
				
				drvData.resRace();
				
				logging.setCreationDate();
				
				// Rows 1 to 8 match the eight panels built in qRace_Shown; a TPNr of 0 marks a row
				// as free for dispDrv.
				for (int n_index = 1; n_index < 9 ; n_index += 1)
				{
					drvPanel [n_index] = 0;
					arLblName[n_index].Text = "";
					arLblTPNr[n_index].Text = "";
					arLblBest[n_index].Text = "";
					arLblAvg[n_index].Text = "";
					arLblLaps[n_index].Text = "";
					arLbltime[n_index].Text = "";
				}
				
				// ListView.Clear removes the columns as well as the items, so the headers are
				// added back.
				lvResult.Clear();
				lvResult.Columns.AddRange(new ColumnHeader[]{pos, name, laps, time, bestlap});				
			}
		}		
		
		/// <summary>
		/// Called for each driver update. A report during the countdown or lamps counts as a false
		/// start: it beeps and stops the sequence through btnStart_Click. Before the race opens,
		/// reports are ignored.
		/// </summary>
		public void dispDrv (drvData drv)
		{
			int panelIndex = 0;
			
			//Do not dispay during start
			if (delay == true || starting == true)
			{
				Console.Beep (1000, 800);
				btnStart_Click (null, System.EventArgs.Empty);
				return;
			}			
		
			//If not started yet, do nothing
			if (!started)
			{
				return;
			}
			
			// Only the first eight distinct cars are registered; reports from any further car are
			// dropped.
			if (!raceDriver.ContainsValue(drv))
			{
				if (drvCount < 8)
				{
					//Add driver to array
					raceDriver[drvCount] = drv;
					//index of driver array
					drvCount +=1;
				}
				else
				{
					//more than 8 cars
					return;
				}
			}
			
			// A finished car keeps its row and result unchanged.
			if (drv.finished)
			{
				return;
			}
			
			// The first car to reach the limit ends the race for everyone: from then on
			// limitReached makes every other car finish at its next report, and tEnd gives 30
			// seconds before the rest are ranked.
			if (((rbLaps.Checked) && (drv.getLapCountRace() >= lapLimit)) || ((rbTime.Checked) && (drv.getOverallTime() >= timeLimit)) || limitReached)
			{
				if (!limitReached)
				{
					limitReached = true;
					drvData.raceOver = true;
					Console.Beep (440, 880);
					tEnd.Enabled = true;
				}
				// The finishing report still falls through to update the car's row below, and
				// dispResult appends the car as the next placing.
				drv.finished = true;
				dispResult();
			}		
			
			// A car keeps the row already holding its TPNr. A new car takes the first free row
			// found, and with none free it takes over the row whose car has the smallest timestamp
			// from drvData.getTS.
			if (drvPanel.ContainsValue (drv.getTPNr()))
			{
				foreach (var kvPair in drvPanel)
				{
					if (kvPair.Value == drv.getTPNr())
					{
						panelIndex = kvPair.Key;
						break;
					}
				}
			}
			else
			{
				//find next free Panel
				foreach (KeyValuePair<int, uint> kvPair in drvPanel)
				{
					if (kvPair.Value == 0)
					{
						panelIndex = kvPair.Key;
						drvPanel[panelIndex] = drv.getTPNr();
						break;
					}
				}
				//No free Panel found
				if (panelIndex == 0)
				{
					// Starts at the largest uint, so any smaller stored timestamp replaces it.
					uint ts = uint.MaxValue;
					//search for oldest timestamp
					foreach (var kvPair in drvPanel)
					{
						uint ts2 = drvData.getTS(kvPair.Value);
						if (ts2 < ts)
						{
							ts = ts2;
							panelIndex = kvPair.Key;
						}
					}
					//Use Panel
					drvPanel[panelIndex] = drv.getTPNr();
				}
			}
				
			arLblName[panelIndex].Text = drvName.getName(drv.getTPNr());
			arLblTPNr[panelIndex].Text =  Convert.ToString (drv.getTPNr());
			arLblBest[panelIndex].Text =  String.Format ("{0:0.00}",drv.getBestLapRace());
			arLblAvg[panelIndex].Text =  String.Format ("{0:0.00}",drv.getAvgLapRace());
			arLblLaps[panelIndex].Text =  Convert.ToString (drv.getLapCountRace());
			// Overall time is shown as minutes and seconds, e.g. 125.37 gives 2:05.37.
			arLbltime[panelIndex].Text =  string.Format ("{0}:{1:00.00}",(int) (drv.getOverallTime() / 60.0), drv.getOverallTime() - ((int) (drv.getOverallTime() / 60.0) * 60));
		}
		
		/// <summary>
		/// Appends one result row with the next placing number, so rows are numbered in the order
		/// dispResult adds cars.
		/// </summary>
		private void addLvItem (drvData drv)
		{
			string[] str = new string[5];
			placing+=1;
			
			str[0] = Convert.ToString (placing);
			str[1] = drvName.getName (drv.getTPNr());
			str[2] = Convert.ToString (drv.getLapCountRace());
			str[3] = string.Format ("{0}:{1:00.00}",(int) (drv.getOverallTime() / 60), drv.getOverallTime() - ((int) (drv.getOverallTime() / 60) * 60));
			str[4] = string.Format ("{0:0.00}",drv.getBestLapRace());
			
			lvResult.Items.Add (new ListViewItem(str));
		}
		
		/// <summary>
		/// Writes a header line, then one tab separated line per result row, to the race log in
		/// list order.
		/// </summary>
		private void lvItemsToLog ()
		{
			string logstr = null;
			
			logging.writeRaceResult ("Platz\tName\t\t\tRunden\tZeit\tbeste");
			
			foreach (ListViewItem item in lvResult.Items)
            {
                logstr = "";
                logstr += item.SubItems[0].Text + "\t";
                logstr += item.SubItems[1].Text + "\t\t";
                logstr += item.SubItems[2].Text + "\t";
                logstr += item.SubItems[3].Text + "\t";
                logstr += item.SubItems[4].Text + "\t";
                logging.writeRaceResult (logstr);
            }
		}
		
		/// <summary>
		/// Only the limit field for the selected mode is editable.
		/// </summary>
		private void rbLimit_CheckedChanged (object sender, System.EventArgs e)
		{
			if (rbLaps.Checked)
			{
				tbLapLimit.Enabled = true;
				tbTimeLimit.Enabled = false;
			}
			if (rbTime.Checked)
			{
				tbLapLimit.Enabled = false;
				tbTimeLimit.Enabled = true;
			}
		}
		
		//draw the 5 ligths signaling the start sequence
		private void drawStartingLights ()
		{
			// Five 80 px square lamps at y 100, spaced 90 px apart from x 50, kept in arLblStart
			// for drawLightsStarting.
			int x = 50;
			int size = 80;
			
			arLblStart = new customLbl [5];
			
			for (int idx = 0; idx < 5 ; idx += 1)
			{
				customLbl lbl = new customLbl();
				lbl.SetBounds (x, 100, size, size);
				lbl.BackColor = System.Drawing.SystemColors.Control;
				arLblStart[idx] = lbl;
				Controls.Add (lbl);
				
				x = x + size + 10;
			}
		}
		
		//header row at index 0, one panel per car at 1..n, below the lamps
		private void createDriverTable (int n)
		{
			string[] header = {"Name", "TPNr", "beste", "Schnitt", "Runden", "Zeit"};
			// Column start positions: each cell is as wide as the gap to the next start minus 10
			// px (e.g. Name spans 10 to 220), and the last entry, 820, places the lap button.
			int[] x = {10, 230, 340, 450, 560, 670, 820};
			Label[] cells = null;
			Panel pnl = null;
			Button btn = null;
			
			// Arrays get n + 1 slots, so index 0 is the header row and 1 to n line up with the
			// drvPanel keys.
			panelArr = new Panel [n + 1];
			arLblName = new Label [n + 1];
			arLblTPNr = new Label [n + 1];
			arLblBest = new Label [n + 1];
			arLblAvg = new Label [n + 1];
			arLblLaps = new Label [n + 1];
			arLbltime = new Label [n + 1];
			
			for (int n_index = 0; n_index <= n; n_index += 1)
			{
				pnl = new Panel();
				pnl.SetBounds (posx, posy + n_index * 44, 972, 40);
				pnl.BorderStyle = BorderStyle.FixedSingle;
				cells = new Label [6];
				for (int col = 0; col < 6; col += 1)
				{
					cells[col] = new Label();
					cells[col].SetBounds (x[col], 8, x[col + 1] - x[col] - 10, 24);
					cells[col].Font = new System.Drawing.Font ("Tahoma", 12F);
					if (n_index == 0) cells[col].Text = header[col];
					pnl.Controls.Add (cells[col]);
				}
				arLblName[n_index] = cells[0];
				arLblTPNr[n_index] = cells[1];
				arLblBest[n_index] = cells[2];
				arLblAvg[n_index] = cells[3];
				arLblLaps[n_index] = cells[4];
				arLbltime[n_index] = cells[5];
				
				if (n_index > 0)
				{
					btn = new Button();
					btn.SetBounds (x[6], 6, 90, 26);
					btn.Text = "Runden";
					btn.Click += new EventHandler (this.btnShowLaps_Click);
					pnl.Controls.Add (btn);
				}
				panelArr[n_index] = pnl;
				Controls.Add (pnl);
			}
		}
		
		// Adds the finished cars in the order in which they finished. At deadtime the cars still
		// out follow, most laps first, then shortest time, and the list goes to the race log.
		private void dispResult ()
		{
			List<drvData> outDrv = new List<drvData>();
			
			// Each call appends the cars that finished since the last call, so placings follow
			// finish order; unfinished cars are collected only for the deadtime ranking.
			foreach (drvData drv in raceDriver.Values)
			{
				if (drv.finished && !resultDrv.Contains (drv))
				{
					resultDrv.Add (drv);
					addLvItem (drv);
				}
				else if (!drv.finished)
				{
					outDrv.Add (drv);
				}
			}
			if (deadtime)
			{
				outDrv.Sort (delegate (drvData a, drvData b)
				{
					if (a.getLapCountRace() != b.getLapCountRace())
						return b.getLapCountRace().CompareTo (a.getLapCountRace());
					return a.getOverallTime().CompareTo (b.getOverallTime());
				});
				foreach (drvData drv in outDrv)
				{
					// marked finished, so a later pass neither counts nor lists it again
					drv.finished = true;
					resultDrv.Add (drv);
					addLvItem (drv);
				}
				lvItemsToLog();
			}
		}
		
		/// <summary>
		/// Fires once, 30 seconds after the first car reaches the limit, then lists the remaining
		/// cars and logs the result.
		/// </summary>
		private void tEnd_Tick (object sender, System.EventArgs e)
		{
			deadtime = true;
			tEnd.Enabled = false;
			dispResult();
		}
		
		/// <summary>
		/// Shows the laps logged for the row's car in a modal dialog, looked up by the name text in
		/// that row.
		/// </summary>
		private void btnShowLaps_Click (System.Object sender, System.EventArgs e)
		{
			int panelIndex = getIndex (sender);
			
			showLaps logShowLaps = new showLaps (logging.dispRaceLaps(arLblName[panelIndex].Text), arLblName[panelIndex].Text);
			logShowLaps.ShowDialog();
        }
		
		/// <summary>
		/// Accepts only digits and control keys such as backspace, so typed values are whole
		/// numbers.
		/// </summary>
		private void tb_KeyPress (System.Object sender, KeyPressEventArgs e)
		{
			e.Handled = !(char.IsDigit (e.KeyChar) || char.IsControl (e.KeyChar));
		}
		#endregion

	}
}
