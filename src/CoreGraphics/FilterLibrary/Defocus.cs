/*
 * Lens blur: bright pixels are boosted before a box blur, so highlights spread into larger,
 * brighter discs.
 */
using System;

namespace Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
	//	Lens blur, with the highlights blooming as an out-of-focus lens shows them
	public class Defocus : StandardFilter
	{
		public double Radius { get; set; }
		public double Bloom { get; set; }

		public Defocus ()
		{
			Radius=0.2;
			Bloom=0.3;
		}

		public override string[] PresetDescriptions
		{
			get { return new string[] { "Slightly Soft", "Out of Focus" }; }
		}

		protected override void ApplyPreset (int preset)
		{
			// The preset index selects from parallel arrays; any index other than 0 or 1 throws.
			Radius=new double[] { 0.1, 0.7 }[preset];
			Bloom=new double[] { 0.2, 0.6 }[preset];
		}

		protected override float[] Apply (float[] px, int width, int height, double pixelAspect)
		{
			for (int i=0; i<px.Length; i+=4) {
				// The gain grows with the fourth power of luma, e.g. Bloom 0.3 gives 2.2 at luma 1
				// but only 1.075 at luma 0.5.
				float gain=1+(float)(Bloom*4*Math.Pow(Luma(px,i),4));
				for (int c=0; c<3; c++)
					px[i+c]*=gain;
			}
			// The radius scales with the larger side, e.g. 0.2*0.05*1280 gives 12 pixels; under 1
			// it becomes 0 and no blur is done.
			return Blur(px,width,height,(int)(Radius*0.05*Math.Max(width,height)));
		}
	}
}
