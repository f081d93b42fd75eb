/*
 * Brightens dark pixels by a gain that fades to 1 as luma reaches a threshold, so highlights are
 * untouched.
 */
using System;

namespace Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
	//	Lifts the shadows, leaving the highlights as they are
	public class FillLight : StandardFilter
	{
		public double Amount { get; set; }
		public double Range { get; set; }

		public FillLight ()
		{
			Amount=0.5;
			Range=0.5;
		}

		public override string[] PresetDescriptions
		{
			get { return new string[] { "Subtle Fill", "Strong Fill", "Deep Shadows" }; }
		}

		protected override void ApplyPreset (int preset)
		{
			Amount=new double[] { 0.3, 0.9, 0.7 }[preset];
			Range=new double[] { 0.5, 0.6, 0.25 }[preset];
		}

		protected override float[] Apply (float[] px, int width, int height, double pixelAspect)
		{
			// Range 0..1 maps onto 0.1..1, so the division below never has a zero divisor.
			double range=0.1+0.9*Range;
			for (int i=0; i<px.Length; i+=4) {
				// Shadow is 1 at black and falls linearly to 0 at luma equal to range.
				double shadow=Math.Max(0,1-Luma(px,i)/range);
				// With the defaults (range 0.55), a black pixel gets gain 3 plus a lift of 0.05
				// times its alpha.
				float gain=(float)(1+4*Amount*shadow*shadow);
				// Each channel is capped at alpha, so the result stays a valid premultiplied
				// colour.
				for (int c=0; c<3; c++)
					px[i+c]=Math.Min(px[i+3],px[i+c]*gain+(float)(0.1*Amount*shadow)*px[i+3]);
			}
			return px;
		}
	}
}
