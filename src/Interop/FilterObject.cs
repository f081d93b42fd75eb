using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Runtime.InteropServices;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

using Sony.RaldaVo.TextGen.Widget;
using Sony.RaldaVo.TextGen.CorePrimitives;
using Sony.RaldaVo.TextGen.CoreGraphics;
using Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary;
using Sony.RaldaVo.TextGen.CoreGraphics.NodeLibrary;

namespace Sony.RaldaVo.TextGen.Interop
{
	//
	//	FilterObject.cs
	//	Exposes a IFilterObject interface through which the underlying filter can be executed
	//	and serialized/deserialized.
	//

	public class FilterObject : IFilterObject, IFilterFloatFormatExecute
	{
		private FilterNode fnode;
		private ImageNode image;

		public FilterObject (FilterNode fnode)
		{
			// add a child image which the filter can reference,
			// so that it receives the original image for processing
			this.fnode=fnode;
			image=new ImageNode();
			this.fnode.Visible=true;
			image.Visible=true;
			this.fnode.Add(image);
		}

		public void Execute (IntPtr scanDst, int cbScanDst, IntPtr scanSrc, int cbScanSrc, int width, int height, double pixelAspect, double progress)
		{
			try {
				if (fnode.StandardFilter is Titler) {
					// if titler, use RenderTo method
					Titler titler=(Titler)fnode.StandardFilter;

                    // update slate to current progress
                    if (double.IsInfinity(titler.AnimationTimeline.Range)==false)
                        titler.AnimationTimeline.UpdateTime(titler.AnimationTimeline.Range * progress, true);

					// now render
					using (Bitmap bmp =new Bitmap(width,height,cbScanDst,PixelFormat.Format32bppPArgb,scanDst))
					using (ImageLock dest=ImageManager.Instance.ConvertToImageLock(ImageManager.LockType.Write,bmp,false)) {
						// erase to transparent
						Composite.Fill(dest,Color.FromArgb(0,0,0,0));
						// set parameters
						RenderSettings settings=new RenderSettings(width,height,pixelAspect,1.0);
						settings.Background=Color.FromArgb(0,0,0,0);
						// render the titler
						titler.RenderTo(dest,settings);
					}
				}
				else {
					// create a .NET bitmap out of the dest/src
					using (Bitmap bitmapDst=new Bitmap(width,height,cbScanDst,PixelFormat.Format32bppPArgb,scanDst)) {
						using (Graphics g=Graphics.FromImage(bitmapDst)) {
							// erase backbuffer
							GraphicsState state=new GraphicsState(g);
							state.Graphics.Clear(Color.FromArgb(0,0,0,0));

							// add image source node
							using (Bitmap bitmapSrc=new Bitmap(width,height,cbScanSrc,PixelFormat.Format32bppPArgb,scanSrc)) {
								image.AutoDispose=false;
								image.Image=bitmapSrc;
								image.RectfSrc=new RectangleF(0,0,width,height);
								image.RectfDst=new RectangleF(0,0,width,height);
								// draw the filter with image source node
								state.PixelAspect=pixelAspect;
								fnode.OnDraw(state);
								state.PopCompositingMode();
								// release the image
								image.Image=null;
							}
						}
					}
				}
			}
			catch (Exception ex) {
				throw ex;
			}
		}


		public void Deserialize (UCOMIStream stream, int cbStream)
		{
            object obj=null;
            try
            {
                // populate blank object
                obj = FilterFactory3.Deserialize(fnode.StandardFilter.GetType(), stream, cbStream);

                // we need to lock while we transfer since other threads will be calling this too
                lock (this)
                {
                    // now transfer
                    fnode.StandardFilter = (StandardFilter)obj;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                Marshal.ReleaseComObject(stream);
            }
		}

		public void Interpolate (UCOMIStream strmOut, UCOMIStream strmFrom, int cbStreamFrom, UCOMIStream strmTo, int cbStreamTo, double progress)
		{
			try {
                lock (this)
                {
                    // get the type of the filter
                    Type type = fnode.StandardFilter.GetType();

                    // deserialize
                    StandardFilter from = (StandardFilter)FilterFactory3.Deserialize(type, strmFrom, cbStreamFrom);
                    StandardFilter to = (StandardFilter)FilterFactory3.Deserialize(type, strmTo, cbStreamTo);

                    // interpolate
                    from.Interpolate(to, progress);

                    // serialize out
                    FilterFactory3.Serialize(from, strmOut);
                }
			}
			catch (Exception ex) {
				throw ex;
			}
			finally {
				Marshal.ReleaseComObject(strmOut);
				Marshal.ReleaseComObject(strmFrom);
				Marshal.ReleaseComObject(strmTo);
			}
		}


		public void Serialize (UCOMIStream stream)
		{
			try {
                // we need to lock while we serialize since other threads will be calling this too
                lock (this)
				    FilterFactory3.Serialize(fnode.StandardFilter,stream);
			}
			catch (Exception ex) {
				throw ex;
			}
			finally {
				Marshal.ReleaseComObject(stream);
			}
		}

		//
		//	ExecuteIF
		//
		public void FloatFormatExecute (IntPtr scanDst, int cbScanDst, IntPtr scanSrc, int cbScanSrc, int width, int height, double pixelAspect, double progress)
		{
			try {
				// create rawbitmap
				RawBitmap bmpSrc=new RawBitmap(scanSrc,cbScanSrc,width,height,Sony.RaldaVo.TextGen.CoreGraphics.PixelFormat.RgbaFloatFormat);
				RawBitmap bmpDst=new RawBitmap(scanDst,cbScanDst,width,height,Sony.RaldaVo.TextGen.CoreGraphics.PixelFormat.RgbaFloatFormat);

				// now process filter
				using (ImageLock bitmapSrc=new ImageLock(bmpSrc,ImageManager.LockType.Read,null))
				using (ImageLock bitmapDst=fnode.StandardFilter.Process(bitmapSrc,pixelAspect)) {
					// now transfer from filter processed bitmap to target
					using (ImageLock lockDst=new ImageLock(bmpDst,ImageManager.LockType.Write,null)) {
						lockDst.Copy(bitmapDst);
					}
				}
			}
			catch (Exception ex) {	
				throw ex;
			}
		}
	}
}
