/*
 * Draws one image, or part of it, into a target rectangle beneath its children, and can own the
 * image it holds.
 */
using System.Drawing;

namespace Sony.RaldaVo.TextGen.CoreGraphics.NodeLibrary
{
	public class ImageNode : Node
	{
		private Image image;
		public bool AutoDispose=true;	// dispose the image when it is replaced
		public RectangleF RectfSrc, RectfDst;

		public Image Image
		{
			get { return image; }
			set {
				// Reassigning the same image does not dispose it; with AutoDispose false, the
				// caller keeps ownership.
				if (AutoDispose && image!=null && image!=value)
					image.Dispose();
				image=value;
			}
		}

		public override void OnDraw (GraphicsState state)
		{
			// RectfSrc is measured in image pixels.
			if (image!=null)
				state.Graphics.DrawImage(image,RectfDst,RectfSrc,GraphicsUnit.Pixel);
			base.OnDraw(state);
		}
	}
}
