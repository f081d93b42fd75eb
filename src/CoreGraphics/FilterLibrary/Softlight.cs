/*
 * Diffuse glow: each colour channel is soft-light blended with a blurred, brightened copy of the
 * image, then mixed back by Amount.
 */
using System;

namespace Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
	//	Soft-light blend of the image with a blurred copy of itself: a diffuse glow
	public class Softlight : StandardFilter
	{
		public double Amount { get; set; }
		public double Softness { get; set; }

		public Softlight ()
		{
			Amount=0.6;
			Softness=0.4;
		}

		public override string[] PresetDescriptions
		{
			get { return new string[] { "Gentle Glow", "Dreamy" }; }
		}

		protected override void ApplyPreset (int preset)
		{
			Amount=new double[] { 0.4, 1.0 }[preset];
			Softness=new double[] { 0.3, 0.8 }[preset];
		}

		protected override float[] Apply (float[] px, int width, int height, double pixelAspect)
		{
			// The radius is at least 1, so a blur always happens even at Softness 0.
			float[] blend=Blur(px,width,height,1+(int)(Softness*0.02*Math.Max(width,height)));
			for (int i=0; i<px.Length; i++) {
				// Alpha, every fourth value, is left unchanged.
				if (i%4==3)
					continue;
				// The blurred value is brightened by 1+2*Amount and capped at 1.
				float a=px[i], b=Math.Min(1f,blend[i]*(float)(1+2*Amount));
				// Soft light: b=0 gives a², b=0.5 leaves a, and b=1 gives 2a-a².
				float soft=(1-2*b)*a*a+2*b*a;
				px[i]=a+(soft-a)*(float)Amount;
			}
			return px;
		}
	}
}
