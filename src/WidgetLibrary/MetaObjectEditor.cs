/*
 * Draws one row per editable parameter of a given type and edits those parameters on DataContext
 * by mouse. Parameters is recomputed on every draw, size and click, keeping browsable, writable
 * double and bool properties whose category is not in ParameterMaskTags, so a row's index is its
 * list index. A click on a bool row flips it and reports the full state at once. A click on a
 * double row starts a drag that sets the value from the pointer's x on each move with light
 * reports, and the release sends the full state. The row after the parameters raises Command with
 * "help" on its left half and "logo" on its right.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using Sony.RaldaVo.TextGen.CoreGraphics;

namespace Sony.RaldaVo.TextGen.WidgetLibrary
{
	//	A row a parameter of a type: doubles (0..1) as sliders, bools as check boxes;
	//	then a help button and the logo
	public class MetaObjectEditor : Editor
	{
		private Type type;
		private PropertyDescriptor drag;
		public string ActivePropertyPage;

		public event Action<MetaObjectEditor,string,Node> Command;

		public MetaObjectEditor (StyleSheet styleSheet, Skin skin, Type type) : base(styleSheet,skin)
		{
			this.type=type;
		}

		private List<PropertyDescriptor> Parameters ()
		{
			List<PropertyDescriptor> parameters=new List<PropertyDescriptor>();
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
				if (property.IsBrowsable && !property.IsReadOnly && !ParameterMaskTags.Contains(property.Category) && (property.PropertyType==typeof(double) || property.PropertyType==typeof(bool)))
					parameters.Add(property);
			return parameters;
		}

		public override void Autosize (float width)
		{
			// Three parameters at a row height of 28 give (3+1)*28+8 = 120: a row each plus the
			// footer row.
			Dimensions=new SizeF(width,(Parameters().Count+1)*Skin.RowHeight+8);
		}

		private RectangleF Track (int row)
		{
			// Every row shares the same horizontal span, 35% to 80% of the width, which
			// SetFromPoint relies on.
			return new RectangleF(Bounds.Width*0.35f,row*Skin.RowHeight+4,Bounds.Width*0.45f,Skin.RowHeight-8);
		}

		public override void OnDraw (GraphicsState state)
		{
			Graphics g=state.Graphics;
			g.Clear(ColorTranslator.FromHtml(Skin.Back));
			List<PropertyDescriptor> parameters=Parameters();
			using (Brush fore=new SolidBrush(ColorTranslator.FromHtml(Skin.Fore)))
			using (Brush accent=new SolidBrush(ColorTranslator.FromHtml(Skin.Accent)))
			using (Pen pen=new Pen(ColorTranslator.FromHtml(Skin.Fore))) {
				for (int row=0; row<parameters.Count; row++) {
					PropertyDescriptor property=parameters[row];
					RectangleF track=Track(row);
					object value=property.GetValue(DataContext);
					g.DrawString(property.Name,Skin.Font,fore,8,track.Y);
					if (value is bool) {
						g.DrawRectangle(pen,track.X,track.Y,track.Height,track.Height);
						if ((bool)value)
							g.FillRectangle(accent,track.X+3,track.Y+3,track.Height-5,track.Height-5);
						continue;
					}
					// Only the bar is clamped to 0..1; the number beside it shows the raw value.
					double v=Math.Max(0,Math.Min(1,(double)value));
					g.FillRectangle(accent,track.X,track.Y+track.Height/2-2,(float)(track.Width*v),4);
					g.DrawRectangle(pen,track.X,track.Y+track.Height/2-2,track.Width,4);
					g.DrawString(((double)value).ToString("0.00"),Skin.Font,fore,track.Right+8,track.Y);
				}
				RectangleF footer=Track(parameters.Count);
				g.DrawRectangle(pen,8,footer.Y,60,footer.Height);
				g.DrawString("Help",Skin.Font,fore,22,footer.Y+2);
				g.DrawString("TextGen",Skin.Font,accent,Bounds.Width-90,footer.Y+2);
			}
		}

		private void SetFromPoint (PointF point)
		{
			RectangleF track=Track(0);
			// On a 440-wide editor the track runs from x 154 for 198 pixels, so x 330 gives
			// (330-154)/198, about 0.89.
			double value=Math.Max(0,Math.Min(1,(point.X-track.X)/track.Width));
			drag.SetValue(DataContext,value);
			Invalidate();
			RaiseChanged(ChangeDetails.Undefined);
		}

		public override void OnMouseDown (PointF point)
		{
			List<PropertyDescriptor> parameters=Parameters();
			int row=(int)(point.Y/Skin.RowHeight);
			if (row<parameters.Count && parameters[row].PropertyType==typeof(bool)) {
				parameters[row].SetValue(DataContext,!(bool)parameters[row].GetValue(DataContext));
				Invalidate();
				// A toggle is complete at once, so it reports the full serialized state straight
				// away.
				RaiseChangedEx(true);
			}
			else if (row<parameters.Count) {
				drag=parameters[row];
				SetFromPoint(point);
			}
			else if (Command!=null)
				Command(this,point.X<Bounds.Width/2 ? "help" : "logo",this);
		}

		public override void OnMouseMove (PointF point)
		{
			if (drag!=null)
				SetFromPoint(point);
		}

		public override void OnMouseUp (PointF point)
		{
			if (drag!=null) {
				drag=null;
				// Each move sent only a light change; the release sends the full state once.
				RaiseChangedEx(false);
			}
		}
	}
}
