/*
 * Base of the image filters. Subclasses set parameters through presets and supply Apply, which
 * works on a flat row-major float array of premultiplied RGBA with four values per pixel. Process
 * reads a lock into that array and wraps the result in a new lock. The shared helpers give luma, a
 * thresholded highlight pass, a blur of three box passes, and directional streaks. Interpolate
 * blends every double property between two filters.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Sony.RaldaVo.TextGen.CoreGraphics
{
	//	Base of the filters: presets, interpolation and processing of premultiplied RGBA
	public abstract class StandardFilter
	{
		[Category("Enable")]
		public bool Enabled { get; set; }

		[Browsable(false)]
		public bool ExpandBoundingBox { get; set; }

		/// <summary>
		/// Preset names are kept out of the XML state.
		/// </summary>
		[XmlIgnore]
		public virtual string[] PresetDescriptions
		{
			get { return null; }
		}

		/// <summary>
		/// By default the preset index is ignored.
		/// </summary>
		protected virtual void ApplyPreset (int preset)
		{
		}

		public static StandardFilter CreateFromPreset (Type type, int preset, string description)
		{
			// The preset is applied after the constructor's defaults, so properties a preset
			// leaves out keep those defaults.
			StandardFilter filter=(StandardFilter)Activator.CreateInstance(type);
			filter.ApplyPreset(preset);
			return filter;
		}

		public virtual void Interpolate (StandardFilter other, double progress)
		{
			// Only double properties blend; e.g. Radius 0.2 towards 0.7 at progress 0.5 becomes
			// 0.45. Values from other are read with this object's descriptors, so it is expected
			// to be of the same type.
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(this)) {
				if (property.PropertyType==typeof(double)) {
					double from=(double)property.GetValue(this);
					property.SetValue(this,from+((double)property.GetValue(other)-from)*progress);
				}
			}
		}

		// returns a new lock, which the caller disposes
		public ImageLock Process (ImageLock src, double pixelAspect)
		{
			return new ImageLock(src.Width,src.Height,Apply(src.Read(),src.Width,src.Height,pixelAspect));
		}

		protected abstract float[] Apply (float[] px, int width, int height, double pixelAspect);

		protected static float Luma (float[] px, int i)
		{
			// Rec. 601 luma weights, applied to the premultiplied values.
			return 0.299f*px[i]+0.587f*px[i+1]+0.114f*px[i+2];
		}

		protected static float[] Highlights (float[] px, double threshold, double gain)
		{
			float[] bright=new float[px.Length];
			for (int i=0; i<px.Length; i+=4) {
				// The factor is 0 at or below the threshold and rises to about gain at luma 1;
				// 1.0001 keeps a threshold of 1 from dividing by zero.
				float k=(float)(gain*Math.Max(0,(Luma(px,i)-threshold)/(1.0001-threshold)));
				for (int c=0; c<4; c++)
					bright[i+c]=px[i+c]*k;
			}
			return bright;
		}

		protected static float[] Blur (float[] px, int width, int height, int r)
		{
			// Working on a clone leaves the input untouched and makes r of 0 or less return a
			// plain copy.
			float[] tmp=(float[])px.Clone();
			for (int pass=0; pass<3 && r>0; pass++) {
				// Horizontal pass: pixels are 4 floats apart and rows width*4 apart; the vertical
				// pass swaps the two.
				tmp=BoxBlur(tmp,width,height,r,4,width*4);
				tmp=BoxBlur(tmp,height,width,r,width*4,4);
			}
			return tmp;
		}

		private static float[] BoxBlur (float[] px, int count, int lines, int r, int step, int lineStep)
		{
			float[] res=new float[px.Length];
			// The window holds 2r+1 samples, e.g. r=2 averages 5 with weight 0.2.
			float scale=1f/(2*r+1);
			for (int line=0; line<lines; line++) {
				int start=line*lineStep;
				for (int c=0; c<4; c++) {
					float sum=0;
					// The sum is primed for x=0 with indexes clamped to the line, so edge pixels
					// are repeated past the border.
					for (int k=-r; k<=r; k++)
						sum+=px[start+Math.Min(count-1,Math.Max(0,k))*step+c];
					for (int x=0; x<count; x++) {
						res[start+x*step+c]=sum*scale;
						// The window slides by adding the sample that enters and subtracting the
						// one that leaves, so the cost per pixel does not depend on r.
						sum+=px[start+Math.Min(count-1,x+r+1)*step+c]-px[start+Math.Max(0,x-r)*step+c];
					}
				}
			}
			return res;
		}

		protected static float[] Streaks (float[] px, int width, int height, double threshold, double length, double strength, bool diagonals)
		{
			float[] light=Highlights(px,threshold,strength);
			// Decay per pixel step, e.g. length 0.5 on a 1280-wide frame gives 1-1/65, about
			// 0.985.
			double decay=1.0-1.0/(1.0+length*0.1*Math.Max(width,height));
			float[] dst=(float[])px.Clone();
			// Every neighbour direction except (0,0), keeping only the four axis directions when
			// diagonals is false.
			for (int dy=-1; dy<=1; dy++)
				for (int dx=-1; dx<=1; dx++)
					if ((dx!=0 || dy!=0) && (diagonals || dx==0 || dy==0))
						Streak(light,dst,width,height,dx,dy,decay);
			return dst;
		}

		private static void Streak (float[] light, float[] dst, int width, int height, int dx, int dy, double decay)
		{
			// Each direction builds its own trail before adding it to dst.
			float[] acc=new float[light.Length];
			for (int j=0; j<height; j++) {
				// Rows and columns are visited in the streak's direction, so the predecessor at
				// (x-dx, y-dy) is already accumulated.
				int y=dy>0 ? j : height-1-j;
				for (int k=0; k<width; k++) {
					int x=dx>0 ? k : width-1-k;
					int i=(y*width+x)*4;
					int px=x-dx, py=y-dy;
					bool inside=px>=0 && px<width && py>=0 && py<height;
					for (int c=0; c<4; c++) {
						// A trail is a pixel's own light plus the decayed trail of its
						// predecessor, which is a geometric falloff that stops at the frame's
						// edge.
						acc[i+c]=light[i+c]+(inside ? (float)decay*acc[(py*width+px)*4+c] : 0f);
						dst[i+c]+=acc[i+c];
					}
				}
			}
		}
	}
}
