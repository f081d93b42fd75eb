/*
 * Gives one premultiplied-RGBA-float view of pixels held either in a managed float array or behind
 * a locked bitmap's scan lines. ImageLock.Read and Write convert row by row between that view and
 * the two raw formats; a lock over a float array reads a copy and writes into the array in place.
 * ImageManager locks a GDI+ bitmap as 32-bit premultiplied ARGB and hands the unlock, plus an
 * optional dispose, to the ImageLock as its release action, so the lock must be disposed to unlock
 * it. Composite.Fill builds one solid colour buffer and writes it through the same path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Sony.RaldaVo.TextGen.CoreGraphics
{
	public enum PixelFormat
	{
		PArgb32Format,		// bytes B,G,R,A premultiplied, as GDI+ Format32bppPArgb
		RgbaFloatFormat		// floats R,G,B,A premultiplied
	}

	public class RawBitmap
	{
		public IntPtr Scan0;
		public int Stride, Width, Height;
		public PixelFormat Format;

		public RawBitmap (IntPtr scan0, int stride, int width, int height, PixelFormat format)
		{
			Scan0=scan0;
			Stride=stride;
			Width=width;
			Height=height;
			Format=format;
		}
	}

	//	Pixels read and written as premultiplied RGBA floats, whatever their format
	public class ImageLock : IDisposable
	{
		private RawBitmap bitmap;
		private float[] pixels;
		private Action release;
		public readonly int Width, Height;

		public ImageLock (RawBitmap bitmap, ImageManager.LockType type, object owner)
		{
			this.bitmap=bitmap;
			// An owner that is not an Action leaves Dispose with nothing to release.
			release=owner as Action;
			Width=bitmap.Width;
			Height=bitmap.Height;
		}

		public ImageLock (int width, int height, float[] pixels)
		{
			this.pixels=pixels;
			Width=width;
			Height=height;
		}

		/// <summary>
		/// Float slot for each byte of a B,G,R,A pixel: byte 0 (blue) goes to index 2, byte 2 (red)
		/// to index 0, while green and alpha keep their places.
		/// </summary>
		private static readonly int[] rgba={ 2, 1, 0, 3 };

		public float[] Read ()
		{
			if (pixels!=null)
				return (float[])pixels.Clone();
			float[] px=new float[Width*Height*4];
			for (int y=0; y<Height; y++) {
				// Rows start Stride bytes apart, so any padding past Width pixels is skipped.
				IntPtr line=bitmap.Scan0+y*bitmap.Stride;
				if (bitmap.Format==PixelFormat.RgbaFloatFormat)
					Marshal.Copy(line,px,y*Width*4,Width*4);
				else
					for (int x=0; x<Width*4; x++)
						px[y*Width*4+x-x%4+rgba[x%4]]=Marshal.ReadByte(line,x)/255f;
			}
			return px;
		}

		public void Write (float[] px)
		{
			// A lock over an array takes the new pixels in place, and the row loop below then does
			// not run.
			if (pixels!=null)
				Array.Copy(px,pixels,pixels.Length);
			for (int y=0; y<Height && pixels==null; y++) {
				IntPtr line=bitmap.Scan0+y*bitmap.Stride;
				if (bitmap.Format==PixelFormat.RgbaFloatFormat)
					Marshal.Copy(px,y*Width*4,line,Width*4);
				else
					for (int x=0; x<Width*4; x++) {
						int i=y*Width*4+x-x%4;
						// added light raises coverage: the bytes stay premultiplied
						float v=x%4==3 ? Math.Max(px[i+3],Math.Max(px[i],Math.Max(px[i+1],px[i+2]))) : px[i+rgba[x%4]];
						// Rounds to nearest and clamps: 0.8 becomes 204, and values outside 0 to 1
						// become 0 or 255.
						Marshal.WriteByte(line,x,(byte)Math.Max(0,Math.Min(255,(int)(v*255f+0.5f))));
					}
			}
		}

		public void Copy (ImageLock src)
		{
			Write(src.Read());
		}

		public void Dispose ()
		{
			if (release!=null)
				release();
		}
	}

	public class ImageManager
	{
		public enum LockType
		{
			Read,
			Write
		}

		public static readonly ImageManager Instance=new ImageManager();

		public ImageLock ConvertToImageLock (LockType type, Bitmap bitmap, bool disposeBitmap)
		{
			BitmapData data=bitmap.LockBits(new Rectangle(0,0,bitmap.Width,bitmap.Height),type==LockType.Read ? ImageLockMode.ReadOnly : ImageLockMode.ReadWrite,System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
			// Runs on Dispose; the bitmap stays locked until then.
			Action release=delegate {
				bitmap.UnlockBits(data);
				if (disposeBitmap)
					bitmap.Dispose();
			};
			return new ImageLock(new RawBitmap(data.Scan0,data.Stride,bitmap.Width,bitmap.Height,PixelFormat.PArgb32Format),type,release);
		}
	}

	public static class Composite
	{
		public static void Fill (ImageLock dest, Color color)
		{
			float a=color.A/255f;
			float[] px=new float[dest.Width*dest.Height*4];
			for (int i=0; i<px.Length; i+=4) {
				// Premultiplied: red 255 at alpha 128 stores about 0.502 for both red and alpha.
				px[i]=color.R/255f*a;
				px[i+1]=color.G/255f*a;
				px[i+2]=color.B/255f*a;
				px[i+3]=a;
			}
			dest.Write(px);
		}
	}
}
