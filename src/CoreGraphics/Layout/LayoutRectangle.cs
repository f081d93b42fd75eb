/*
 * LayoutValue turns a container length into a size: a fraction of it plus an offset, given either
 * in pixels or as a further fraction; LayoutRectangle applies this to width and height.
 */
using System.Drawing;

namespace Sony.RaldaVo.TextGen.CoreGraphics.Layout
{
	//	A rectangle laid out against the size of its container
	public class LayoutValue
	{
		public enum UnitType
		{
			Pixels,
			Fraction
		}

		public double Fraction;
		public double Offset;
		public UnitType OffsetType=UnitType.Fraction;

		public float Resolve (float length)
		{
			// For length 720 and Fraction 1, a fractional offset of -0.1 gives 648, while a pixel
			// offset of -10 gives 710.
			double offset=OffsetType==UnitType.Pixels ? Offset : Offset*length;
			return (float)(Fraction*length+offset);
		}
	}

	public class LayoutRectangle
	{
		public enum Preset
		{
			FullSize
		}

		public LayoutValue Width=new LayoutValue();
		public LayoutValue Height=new LayoutValue();

		public LayoutRectangle (Preset preset)
		{
			Width.Fraction=1.0;
			Height.Fraction=1.0;
		}

		public RectangleF Resolve (Size container)
		{
			// The origin is always 0,0; only the size depends on the container.
			return new RectangleF(0,0,Width.Resolve(container.Width),Height.Resolve(container.Height));
		}
	}
}
