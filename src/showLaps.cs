/*
 * Builds a small fixed tool window with one read-only, multiline text box that fills the window
 * and shows the laps text exactly as given. The driver's name goes into the title, and the window
 * is placed centred on its parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanriNex
{
	/// <summary>
	/// Shows one driver's laps of the race, with the driver's name in the title.
	/// </summary>
	public class showLaps : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tbLaps;
		
		public showLaps (string laps, string name) : base()
		{
			this.tbLaps = new System.Windows.Forms.TextBox();
			this.tbLaps.Multiline = true;
			this.tbLaps.ReadOnly = true;
			// Multiline is what lets line breaks in laps show as separate rows, and the vertical
			// scroll bar reaches laps beyond the 320-pixel height.
			this.tbLaps.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbLaps.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbLaps.Text = laps;
			this.ClientSize = new System.Drawing.Size (240, 320);
			this.Controls.Add (this.tbLaps);
			this.Font = new System.Drawing.Font ("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Runden - " + name;
		}
	}
}
