/*
 * Glint variant that streaks highlights in all eight directions.
 */
namespace Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
	//	A glint of eight long rays from each bright point
	public class Starburst : Glint
	{
		public Starburst ()
		{
			Threshold=0.7;
			Length=0.5;
			Strength=0.4;
		}

		public override string[] PresetDescriptions
		{
			get { return new string[] { "Small Stars", "Big Bursts" }; }
		}

		protected override void ApplyPreset (int preset)
		{
			Threshold=new double[] { 0.8, 0.6 }[preset];
			Length=new double[] { 0.3, 0.9 }[preset];
			Strength=new double[] { 0.4, 0.7 }[preset];
		}

		protected override float[] Apply (float[] px, int width, int height, double pixelAspect)
		{
			// True adds the diagonals, and Length is used in full.
			return Streaks(px,width,height,Threshold,Length,Strength,true);
		}
	}
}
