using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LanriNex
{
	/// <summary>
	/// One lamp of the start lights: a red disc when lit, a dark one when not.
	/// </summary>
	public class customLbl : System.Windows.Forms.Label
	{
		public bool lit = false;
		
		public void drwLbl ()
		{
			this.Refresh();
		}
		
		protected override void OnPaint (PaintEventArgs e)
		{
			base.OnPaint (e);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (SolidBrush brush = new SolidBrush (this.lit ? Color.Red : Color.FromArgb (64, 0, 0)))
			{
				e.Graphics.FillEllipse (brush, 0, 0, this.Width - 1, this.Height - 1);
			}
		}
	}
}
