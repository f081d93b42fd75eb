/*
 * Models a title filter: text blocks with a base centre, size and colour, moved over time by
 * sorted position keyframes. AnimationTimeline finds the last keyframe time and, on UpdateTime,
 * stores each block's interpolated position in Location, which DrawBlock prefers over X and Y.
 * RenderTo draws every block with GDI+ onto a premultiplied 32-bit bitmap, then copies it through
 * an ImageLock into the destination; Apply wraps the filter's float pixels this way. Location is
 * not serialized, so a loaded title draws at its base position until UpdateTime sets it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Xml.Serialization;

namespace Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
	public class Keyframe
	{
		public double Time { get; set; }
		public double X { get; set; }
		public double Y { get; set; }
	}

	public class TextBlock
	{
		public string Text { get; set; }
		public double X { get; set; }		// centre at time 0, as fractions of the frame
		public double Y { get; set; }
		public double Size { get; set; }	// font height, as a fraction of the frame's
		public int Argb { get; set; }
		public List<Keyframe> Keyframes { get; set; }

		[XmlIgnore]
		public PointF? Location;

		public TextBlock ()
		{
			Text="";
			X=0.5;
			Y=0.5;
			Size=0.1;
			Argb=Color.White.ToArgb();
			Keyframes=new List<Keyframe>();
		}

		/// <summary>
		/// Interpolates linearly from the base point at time 0 through keyframes in ascending time,
		/// as SetKeyframe keeps them; past the last key the last position holds. With X 0.5 and one
		/// key at time 2 with X 0.2, time 1 gives f 0.5 and x 0.35.
		/// </summary>
		public PointF PositionAt (double time)
		{
			double x=X, y=Y, t=0;
			foreach (Keyframe key in Keyframes) {
				if (key.Time>=time) {
					// A key at the same time as the point before it gives f 1, jumping straight to
					// the key.
					double f=key.Time>t ? (time-t)/(key.Time-t) : 1;
					return new PointF((float)(x+(key.X-x)*f),(float)(y+(key.Y-y)*f));
				}
				x=key.X;
				y=key.Y;
				t=key.Time;
			}
			return new PointF((float)x,(float)y);
		}

		public void SetKeyframe (double time, double x, double y)
		{
			// Removing any key at exactly this time keeps times unique, so the sort leaves a
			// strict ascending order.
			Keyframes.RemoveAll(delegate(Keyframe k) { return k.Time==time; });
			Keyframe key=new Keyframe();
			key.Time=time;
			key.X=x;
			key.Y=y;
			Keyframes.Add(key);
			Keyframes.Sort(delegate(Keyframe a, Keyframe b) { return a.Time.CompareTo(b.Time); });
		}
	}

	public class AnimationTimeline
	{
		private Titler titler;

		public AnimationTimeline (Titler titler)
		{
			this.titler=titler;
		}

		public double Range
		{
			get {
				double range=-1;
				foreach (TextBlock block in titler.Blocks)
					foreach (Keyframe key in block.Keyframes)
						range=Math.Max(range,key.Time);
				// Infinity when no key has a time of zero or more, including when no block has
				// keyframes.
				return range<0 ? double.PositiveInfinity : range;
			}
		}

		// apply: each block where its keyframes say at time; else where it is at time 0
		public void UpdateTime (double time, bool apply)
		{
			// Clearing Location makes DrawBlock fall back to each block's base X and Y.
			foreach (TextBlock block in titler.Blocks)
				block.Location=apply ? block.PositionAt(time) : (PointF?)null;
		}
	}

	//	Text blocks on a clear frame, moved over time by their position keyframes
	public class Titler : StandardFilter
	{
		public TextBlock[] Blocks { get; set; }

		[XmlIgnore]
		public AnimationTimeline AnimationTimeline;

		public Titler ()
		{
			TextBlock title=new TextBlock();
			title.Text="Title";
			Blocks=new TextBlock[] { title };
			AnimationTimeline=new AnimationTimeline(this);
		}

		public class Preferences
		{
			public bool ShowSafeBorder { get; set; }

			public Preferences ()
			{
				ShowSafeBorder=true;
			}
		}

		public RectangleF DrawBlock (Graphics g, TextBlock block, RenderSettings settings, bool draw)
		{
			float w=(float)(settings.Width*settings.Scale), h=(float)(settings.Height*settings.Scale);
			PointF p=block.Location.HasValue ? block.Location.Value : new PointF((float)block.X,(float)block.Y);
			// Font height in pixels: Size 0.1 on a 240-pixel frame at scale 1 is 24, and never
			// below 1.
			using (Font font=new Font(FontFamily.GenericSansSerif,(float)Math.Max(1,block.Size*h),FontStyle.Bold,GraphicsUnit.Pixel))
			using (Brush brush=new SolidBrush(Color.FromArgb(block.Argb))) {
				SizeF size=g.MeasureString(block.Text,font);
				// Drawing is squeezed horizontally by 1/PixelAspect, so the measured width shrinks
				// the same way before the box is centred on p.
				size.Width/=(float)settings.PixelAspect;
				RectangleF bounds=new RectangleF(p.X*w-size.Width/2,p.Y*h-size.Height/2,size.Width,size.Height);
				if (draw) {
					g.TranslateTransform(bounds.X,bounds.Y);
					g.ScaleTransform((float)(1/settings.PixelAspect),1);
					g.DrawString(block.Text,font,brush,0,0);
					// Clears every transform on g, including any the caller had set.
					g.ResetTransform();
				}
				return bounds;
			}
		}

		public void RenderTo (ImageLock dest, RenderSettings settings)
		{
			using (Bitmap bmp=new Bitmap(dest.Width,dest.Height,System.Drawing.Imaging.PixelFormat.Format32bppPArgb)) {
				using (Graphics g=Graphics.FromImage(bmp)) {
					g.Clear(settings.Background);
					g.TextRenderingHint=TextRenderingHint.AntiAlias;
					foreach (TextBlock block in Blocks)
						DrawBlock(g,block,settings,true);
				}
				// The bitmap is locked for reading as premultiplied ARGB and unlocked when src is
				// disposed, after its pixels are copied into dest.
				using (ImageLock src=ImageManager.Instance.ConvertToImageLock(ImageManager.LockType.Read,bmp,false))
					dest.Copy(src);
			}
		}

		protected override float[] Apply (float[] px, int width, int height, double pixelAspect)
		{
			ImageLock title=new ImageLock(width,height,px);
			RenderTo(title,new RenderSettings(width,height,pixelAspect,1.0));
			// RenderTo wrote into the same array given to the lock; Read returns a copy of it.
			return title.Read();
		}
	}
}
