/*
 * WinForms control that owns a WidgetHost and passes it every paint and every mouse and key event,
 * so all drawing and input go through the host's editors.
 */
using System.Windows.Forms;

using Sony.RaldaVo.TextGen.WidgetLibrary;

namespace Sony.RaldaVo.TextGen.ControlLibrary
{
	public class WidgetHostControl : Control
	{
		public readonly WidgetHost Host;

		public WidgetHostControl ()
		{
			Host=new WidgetHost(this);
			// Host.Draw repaints everything on each paint, so double buffering keeps that from
			// flickering.
			DoubleBuffered=true;
		}

		protected override void OnPaint (PaintEventArgs e)
		{
			Host.Draw(e.Graphics);
		}

		protected override void OnMouseDown (MouseEventArgs e)
		{
			// Taking focus on a click lets the key events that follow reach this control.
			Focus();
			Host.MouseDown(e.Location);
		}

		protected override void OnMouseMove (MouseEventArgs e)
		{
			Host.MouseMove(e.Location);
		}

		protected override void OnMouseUp (MouseEventArgs e)
		{
			Host.MouseUp(e.Location);
		}

		protected override void OnKeyDown (KeyEventArgs e)
		{
			Host.KeyDown(e.KeyData);
		}

		protected override void OnKeyPress (KeyPressEventArgs e)
		{
			Host.KeyPress(e.KeyChar);
		}
	}
}
