/*
 * Adds horizontal and vertical streaks that trail from pixels brighter than Threshold.
 */
namespace Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
	//	Short cross-shaped streaks from the brightest points
	public class Glint : StandardFilter
	{
		public double Threshold { get; set; }
		public double Length { get; set; }
		public double Strength { get; set; }

		public Glint ()
		{
			Threshold=0.75;
			Length=0.2;
			Strength=0.5;
		}

		public override string[] PresetDescriptions
		{
			get { return new string[] { "Sparkle", "Long Glints" }; }
		}

		protected override void ApplyPreset (int preset)
		{
			Threshold=new double[] { 0.8, 0.65 }[preset];
			Length=new double[] { 0.1, 0.5 }[preset];
			Strength=new double[] { 0.6, 0.8 }[preset];
		}

		protected override float[] Apply (float[] px, int width, int height, double pixelAspect)
		{
			// Passing false limits the streaks to four directions, and Length is halved compared
			// with Starburst.
			return Streaks(px,width,height,Threshold,Length*0.5,Strength,false);
		}
	}
}
