/*
 * Editors draw in the order they were added, and each gets its Bounds recomputed from its layout
 * and the control's size before drawing. Mouse down takes capture; moves are passed on only while
 * captured, and mouse up ends the capture. Input needs at least one Add beforehand, since focus is
 * null until then.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Sony.RaldaVo.TextGen.CoreGraphics;

namespace Sony.RaldaVo.TextGen.WidgetLibrary
{
	//	Lays out and draws the editors of a control, and passes its input to the last one added
	public class WidgetHost
	{
		private Control control;
		private List<Editor> editors=new List<Editor>();
		private Editor focus;
		private bool invalidationsDisabled;
		public StyleSheet RootStyleSheet;
		public bool HasCapture;

		public WidgetHost (Control control)
		{
			this.control=control;
		}

		public void Add (Editor editor)
		{
			editor.Host=this;
			editors.Add(editor);
			// Each Add moves the focus to the new editor.
			focus=editor;
		}

		public void DisableInvalidations (bool disable)
		{
			invalidationsDisabled=disable;
		}

		public void Invalidate ()
		{
			// While disabled, invalidations are dropped, not queued.
			if (!invalidationsDisabled)
				control.Invalidate();
		}

		public void RestoreFocus ()
		{
			control.Focus();
		}

		public void Draw (Graphics g)
		{
			GraphicsState state=new GraphicsState(g);
			foreach (Editor editor in editors) {
				// Bounds are updated even for invisible editors.
				editor.Bounds=editor.Box.ContentRectangle.Resolve(control.ClientSize);
				if (editor.Visible)
					editor.OnDraw(state);
			}
		}

		public void MouseDown (Point point)
		{
			// Bounds are refreshed here as well, since a click can come after a resize but before
			// the next paint.
			focus.Bounds=focus.Box.ContentRectangle.Resolve(control.ClientSize);
			HasCapture=true;
			focus.OnMouseDown(point);
		}

		public void MouseMove (Point point)
		{
			if (HasCapture)
				focus.OnMouseMove(point);
		}

		public void MouseUp (Point point)
		{
			if (HasCapture)
				focus.OnMouseUp(point);
			// Capture is cleared on every mouse up.
			HasCapture=false;
		}

		public void KeyDown (Keys keys)
		{
			focus.OnKeyDown(keys);
		}

		public void KeyPress (char key)
		{
			focus.OnKeyPress(key);
		}
	}
}
