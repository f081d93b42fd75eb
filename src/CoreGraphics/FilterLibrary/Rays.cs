/*
 * Reuses Glint's Threshold, Length and Strength but replaces its streaks with a radial smear of
 * the highlights towards a centre given as fractions of the frame.
 */
using System;

namespace Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
	//	Light from the highlights, streaming away from a centre
	public class Rays : Glint
	{
		public double CenterX { get; set; }
		public double CenterY { get; set; }

		/// <summary>
		/// Glint's constructor runs first; these assignments replace its defaults.
		/// </summary>
		public Rays ()
		{
			Threshold=0.6;
			Length=0.5;
			Strength=0.6;
			CenterX=0.5;
			CenterY=0.3;
		}

		public override string[] PresetDescriptions
		{
			get { return new string[] { "Sunbeams", "Spotlight", "Short Rays" }; }
		}

		/// <summary>
		/// The presets leave Strength and CenterX at their current values.
		/// </summary>
		protected override void ApplyPreset (int preset)
		{
			Threshold=new double[] { 0.6, 0.7, 0.5 }[preset];
			Length=new double[] { 0.7, 0.5, 0.2 }[preset];
			CenterY=new double[] { 0.0, 0.5, 0.3 }[preset];
		}

		protected override float[] Apply (float[] px, int width, int height, double pixelAspect)
		{
			const int samples=24;
			// Each highlight is scaled by Strength*4/24, so the 24 samples together add up to at
			// most Strength*4 times the brightest contribution.
			float[] light=Highlights(px,Threshold,Strength*4/samples);
			double cx=CenterX*width, cy=CenterY*height;
			// Each pixel gathers light from the separate highlight array, so the additions never
			// feed back into later samples.
			for (int y=0; y<height; y++) {
				for (int x=0; x<width; x++) {
					int i=(y*width+x)*4;
					for (int s=1; s<=samples; s++) {
						// The samples lie between the pixel and the centre, with t running from
						// 1-Length/24 down to 1-Length; at Length 0.5 the last sample is halfway.
						double t=1-Length*s/samples;
						// Only the upper edges are clamped here.
						int sx=Math.Min(width-1,(int)(cx+(x-cx)*t)), sy=Math.Min(height-1,(int)(cy+(y-cy)*t));
						int j=(sy*width+sx)*4;
						for (int c=0; c<4; c++)
							px[i+c]+=light[j+c];
					}
				}
			}
			return px;
		}
	}
}
