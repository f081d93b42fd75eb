/*
 * Editor for a Titler, which is its DataContext. It draws the title scaled into a preview above a
 * ruler in the host's timecode, with a box that toggles the safe border. A click on the ruler sets
 * the current time, a click on the box toggles the border, and a click elsewhere picks the block
 * under the pointer for dragging. Keys edit the selected block's text. Preview, Ruler and SafeBox
 * are recomputed from Bounds on each call, so drawing and hit tests agree.
 */
using System;
using System.Drawing;

using Sony.RaldaVo.TextGen.CoreGraphics;
using Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary;
using Sony.RaldaVo.TextGen.WidgetLibrary;
using Sony.RaldaVo.TextGen.WidgetLibrary.TimelineEditor;

namespace Sony.RaldaVo.TextGen.CoreUI
{
	//	The title's preview, to type in and drag blocks on, over a ruler in the host's timecode
	public class TitlerEditor : Editor
	{
		public Titler.Preferences Preferences=new Titler.Preferences();
		private RulerFormat rulerFormat=new RulerFormat();
		/// <summary>
		/// Times and the ruler length are in seconds.
		/// </summary>
		private double rulerLength=10.0, pixelAspect=1.0, time;
		/// <summary>
		/// The selection starts at the first block.
		/// </summary>
		private int frameWidth=720, frameHeight=480, selected;
		private bool dragRuler;
		/// <summary>
		/// The offset from the block's position to the pointer, null when no block is being
		/// dragged.
		/// </summary>
		private PointF? grab;

		public TitlerEditor (StyleSheet styleSheet, Skin skin) : base(styleSheet,skin)
		{
		}

		private Titler Titler
		{
			// The cast throws when DataContext holds anything but a Titler.
			get { return (Titler)DataContext; }
		}

		public void SetRulerFormat (RulerFormat format)
		{
			rulerFormat=format;
			Invalidate();
		}

		public void SetRulerLength (double seconds)
		{
			rulerLength=seconds;
			Invalidate();
		}

		public void SetDisplayAspect (int width, int height, double pixelAspect)
		{
			frameWidth=width;
			frameHeight=height;
			this.pixelAspect=pixelAspect;
			Invalidate();
		}

		public override void OnDataContextChange (bool peerModified)
		{
			// The current ruler time is applied to the new data before redrawing.
			Titler.AnimationTimeline.UpdateTime(time,true);
			base.OnDataContextChange(peerModified);
		}

		private RectangleF SafeBox ()
		{
			return new RectangleF(8,6,Skin.RowHeight-12,Skin.RowHeight-12);
		}

		private RectangleF Preview ()
		{
			// Bounds of 800x600 with 24-pixel rows give h=528; a 720x480 frame (aspect 1.5) gives
			// w=784, a height of about 522.7 and y of about 26.7.
			float h=Bounds.Height-3*Skin.RowHeight, aspect=(float)(frameWidth*pixelAspect/frameHeight);
			float w=Math.Min(Bounds.Width-16,h*aspect);
			return new RectangleF((Bounds.Width-w)/2,Skin.RowHeight+(h-w/aspect)/2,w,w/aspect);
		}

		private RectangleF Ruler ()
		{
			// The ruler fills the bottom two rows with a 12-pixel side margin.
			return new RectangleF(12,Bounds.Height-2*Skin.RowHeight,Bounds.Width-24,2*Skin.RowHeight-4);
		}

		public override void OnDraw (GraphicsState state)
		{
			Graphics g=state.Graphics;
			g.Clear(ColorTranslator.FromHtml(Skin.Back));
			RectangleF preview=Preview(), ruler=Ruler(), safe=SafeBox();
			// The scale fits the frame's height to the preview's height.
			RenderSettings settings=new RenderSettings(frameWidth,frameHeight,pixelAspect,preview.Height/frameHeight);
			settings.Background=Color.Black;
			// The extra pixel keeps truncation from losing the last row or column.
			using (Bitmap bmp=new Bitmap((int)(frameWidth*settings.Scale)+1,(int)preview.Height+1)) {
				using (ImageLock dest=ImageManager.Instance.ConvertToImageLock(ImageManager.LockType.Write,bmp,false))
					Titler.RenderTo(dest,settings);
				g.DrawImage(bmp,preview);
			}
			using (Brush fore=new SolidBrush(ColorTranslator.FromHtml(Skin.Fore)))
			using (Pen pen=new Pen(fore))
			using (Pen accent=new Pen(ColorTranslator.FromHtml(Skin.Accent),2)) {
				g.DrawRectangle(pen,safe.X,safe.Y,safe.Width,safe.Height);
				g.DrawString("Safe border",Skin.Font,fore,safe.Right+6,safe.Y);
				if (Preferences.ShowSafeBorder) {
					g.FillRectangle(fore,safe.X+3,safe.Y+3,safe.Width-5,safe.Height-5);
					// The safe border is inset 10% on each side.
					preview.Inflate(-preview.Width/10,-preview.Height/10);
					g.DrawRectangle(pen,preview.X,preview.Y,preview.Width,preview.Height);
				}

				// The scaler is pixels per second; the formatter is asked for a spacing of at
				// least 80 pixels, else one-second major ticks with ten minor ticks are used.
				double scaler=ruler.Width/rulerLength, major=1.0, fps;
				uint minor=10;
				bool truncate=false;
				if (rulerFormat.Formatter!=null)
					rulerFormat.Formatter.GetRecommendedRulerSpacing(rulerFormat,80/scaler,scaler,out major,out minor,out fps,out truncate);
				// The tolerance absorbs rounding that builds up as t is stepped.
				for (double t=0; t<=rulerLength; t+=major/minor) {
					float x=ruler.X+(float)(t*scaler);
					bool labelled=Math.Abs(t/major-Math.Round(t/major))<1e-6;
					// Labelled ticks span the ruler's height, others a quarter of it.
					g.DrawLine(pen,x,ruler.Y,x,ruler.Y+ruler.Height/(labelled ? 1 : 4));
					if (labelled && rulerFormat.Formatter!=null)
						g.DrawString(rulerFormat.Formatter.Convert(t,rulerFormat,truncate),Skin.Font,fore,x+2,ruler.Y+ruler.Height/2);
				}
				// The playhead at the current time.
				g.DrawLine(accent,ruler.X+(float)(time*scaler),ruler.Y,ruler.X+(float)(time*scaler),ruler.Bottom);
			}
		}

		/// <summary>
		/// Maps a control point to 0..1 across the preview.
		/// </summary>
		private PointF ToFrame (PointF point)
		{
			RectangleF preview=Preview();
			return new PointF((point.X-preview.X)/preview.Width,(point.Y-preview.Y)/preview.Height);
		}

		private void SetTime (PointF point)
		{
			// The time is clamped to the ruler and snapped to a frame, e.g. 1.01 s at 30 fps
			// becomes 30.3, rounds to 30, giving 1.0 s.
			time=Math.Max(0,Math.Min(rulerLength,(point.X-Ruler().X)/Ruler().Width*rulerLength));
			if (rulerFormat.FrameRate>0)
				time=Math.Round(time*rulerFormat.FrameRate)/rulerFormat.FrameRate;
			Titler.AnimationTimeline.UpdateTime(time,true);
			Invalidate();
		}

		public override void OnMouseDown (PointF point)
		{
			// The ruler is tested first, so it takes priority.
			dragRuler=Ruler().Contains(point);
			if (dragRuler)
				SetTime(point);
			else if (SafeBox().Contains(point)) {
				Preferences.ShowSafeBorder=!Preferences.ShowSafeBorder;
				Invalidate();
			}
			else {
				PointF p=ToFrame(point);
				// A 1x1 bitmap only supplies a Graphics to measure blocks with.
				using (Bitmap bmp=new Bitmap(1,1))
				using (Graphics g=Graphics.FromImage(bmp)) {
					// Later blocks are tested last, so the topmost block hit wins.
					for (int i=0; i<Titler.Blocks.Length; i++) {
						PointF at=Titler.Blocks[i].PositionAt(time);
						// Block bounds are in frame pixels at scale 1, so the normalised point is
						// scaled up to match.
						if (Titler.DrawBlock(g,Titler.Blocks[i],new RenderSettings(frameWidth,frameHeight,pixelAspect,1.0),false).Contains(p.X*frameWidth,p.Y*frameHeight)) {
							selected=i;
							grab=new PointF(p.X-at.X,p.Y-at.Y);
						}
					}
				}
			}
		}

		public override void OnMouseMove (PointF point)
		{
			if (dragRuler)
				SetTime(point);
			// A ruler drag has already been handled above; without a grabbed block there is
			// nothing to move.
			if (grab==null)
				return;
			PointF p=ToFrame(point);
			// Taking away the grab offset keeps the block from jumping to the pointer.
			double x=p.X-grab.Value.X, y=p.Y-grab.Value.Y;
			TextBlock block=Titler.Blocks[selected];
			// at time 0 the block moves; later, it gets a keyframe at the ruler's time
			if (time>0)
				block.SetKeyframe(time,x,y);
			else {
				block.X=x;
				block.Y=y;
			}
			Titler.AnimationTimeline.UpdateTime(time,true);
			Invalidate();
			// Every move raises an undefined change; the release adds a single ChangedEx.
			RaiseChanged(ChangeDetails.Undefined);
		}

		public override void OnMouseUp (PointF point)
		{
			dragRuler=false;
			if (grab!=null)
				RaiseChangedEx(false);
			grab=null;
		}

		public override void OnKeyPress (char key)
		{
			// Keys are ignored when the selection is out of range or the key is a control
			// character other than backspace or Enter.
			if (selected>=Titler.Blocks.Length || (char.IsControl(key) && key!='\b' && key!='\r'))
				return;
			TextBlock block=Titler.Blocks[selected];
			// Enter is stored as '\n'; backspace on empty text does nothing.
			if (key!='\b')
				block.Text+=key=='\r' ? '\n' : key;
			else if (block.Text.Length>0)
				block.Text=block.Text.Substring(0,block.Text.Length-1);
			Invalidate();
			RaiseChangedEx(false);
		}
	}
}
