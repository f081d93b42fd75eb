/*
 * Draws its children into an offscreen premultiplied bitmap the size of the visible clip, runs the
 * filter over it, and draws the result at the origin.
 */
using System;
using System.Drawing;

namespace Sony.RaldaVo.TextGen.CoreGraphics.NodeLibrary
{
	//	Draws its children through a StandardFilter of FilterLibrary, found by class name
	public class FilterNode : Node
	{
		public StandardFilter StandardFilter;

		public FilterNode (string name)
		{
			// Passing true makes an unknown name throw rather than give null.
			Type type=typeof(StandardFilter).Assembly.GetType(typeof(StandardFilter).Namespace+".FilterLibrary."+name,true);
			// The filter class must have a public parameterless constructor.
			StandardFilter=(StandardFilter)Activator.CreateInstance(type);
		}

		public object PrimaryObject
		{
			get { return StandardFilter; }
		}

		public override void OnDraw (GraphicsState state)
		{
			// The size is truncated to whole pixels.
			RectangleF bounds=state.Graphics.VisibleClipBounds;
			using (Bitmap buffer=new Bitmap((int)bounds.Width,(int)bounds.Height,System.Drawing.Imaging.PixelFormat.Format32bppPArgb)) {
				using (Graphics g=Graphics.FromImage(buffer)) {
					// Children draw offscreen with the caller's pixel aspect.
					GraphicsState offscreen=new GraphicsState(g);
					offscreen.PixelAspect=state.PixelAspect;
					base.OnDraw(offscreen);
				}
				// A disabled filter still draws its children, only unfiltered.
				if (StandardFilter.Enabled) {
					// Process returns a new lock, which is copied back into the buffer; both locks
					// are disposed before the buffer is drawn.
					using (ImageLock src=ImageManager.Instance.ConvertToImageLock(ImageManager.LockType.Write,buffer,false))
					using (ImageLock result=StandardFilter.Process(src,state.PixelAspect))
						src.Copy(result);
				}
				state.Graphics.DrawImageUnscaled(buffer,0,0);
			}
		}
	}
}
