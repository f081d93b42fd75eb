/*
 * Command-line driver for the filter plug-in, playing the host's side through the factory and the
 * COM interfaces. Main reads the verb from args[0] and creates the filter named by args[1]. It
 * then lists presets, saves a preset's state, blends two saved states, renders a bitmap, or opens
 * the editor window. Output for "state" and "interpolate" is gathered in a memory stream and
 * written to the last argument at the end. Render passes pixels to the filter either directly as
 * premultiplied 32-bit ARGB or through float RGBA buffers built by Lock. Edit keeps the state file
 * in step with the editor's change notifications.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Sony.RaldaVo.TextGen.CoreGraphics;
using Sony.RaldaVo.TextGen.Interop;
using Format = Sony.RaldaVo.TextGen.CoreGraphics.PixelFormat;

namespace Sony.RaldaVo.TextGen.Example
{
	//	A stand-in for the video editor that loads the plug-in: it does the host's part, through
	//	FilterFactory3 and the COM interfaces, and no more
	public static class Program
	{
		/// <summary>
		/// One factory serves both Main and Edit, which creates its editor from it.
		/// </summary>
		private static FilterFactory3 factory=new FilterFactory3();

		public static int Main (string[] args)
		{
			// The filter is created for every verb, even those that don't use it, so an unknown
			// filter name ends with the usage text and exit code 1 whatever the verb.
			IFilterObject fobj=args.Length>1 ? factory.CreateFilter(args[1]) : null;
			if (fobj==null) {
				Console.Error.WriteLine("usage: presets|state|interpolate|render|edit FILTER ... (see README)");
				return 1;
			}
			// Only "state" and "interpolate" write here; the other verbs leave it empty, so the
			// final write is skipped for them.
			MemoryStream state=new MemoryStream();
			if (args[0]=="presets") {
				for (int i=0; i<factory.PresetCount(args[1]); i++)
					Console.WriteLine(i+" "+factory.PresetDescription(args[1],i));
			}
			else if (args[0]=="state")
				factory.CreateFilterEx(args[1],int.Parse(args[2])).Serialize(Com.Stream(state));
			else if (args[0]=="interpolate") {
				// Both saved states are passed as streams along with their byte counts, and
				// args[4] gives the blend position.
				byte[] from=File.ReadAllBytes(args[2]), to=File.ReadAllBytes(args[3]);
				fobj.Interpolate(Com.Stream(state),Com.Stream(new MemoryStream(from)),from.Length,Com.Stream(new MemoryStream(to)),to.Length,double.Parse(args[4]));
			}
			else if (args[0]=="render") {
				// A "-" keeps the filter's defaults; a "-" for the image gives a blank 1280x720
				// frame; args[5] is the progress and any args[6] selects the float path.
				if (args[2]!="-")
					Load(fobj,File.ReadAllText(args[2]));
				Bitmap src=args[3]=="-" ? new Bitmap(1280,720) : new Bitmap(args[3]);
				Render(fobj,src,args.Length>5 ? double.Parse(args[5]) : 0.0,args.Length>6).Save(args[4]);
			}
			else if (args[0]=="edit")
				Edit(args[1],args[2]);
			// The output file is the last argument, e.g. args[3] for "state FILTER 1 out.bin".
			if (state.Length>0)
				File.WriteAllBytes(args[args.Length-1],state.ToArray());
			return 0;
		}

		/// <summary>
		/// The state text is encoded as UTF-8, and its byte length, not its character count, is
		/// passed along.
		/// </summary>
		public static void Load (IFilterObject fobj, string state)
		{
			byte[] bytes=Encoding.UTF8.GetBytes(state);
			fobj.Deserialize(Com.Stream(new MemoryStream(bytes)),bytes.Length);
		}

		/// <summary>
		/// The frame is cloned as premultiplied 32-bit ARGB so that source and destination share
		/// one format, then both are locked for the filter call.
		/// </summary>
		public static Bitmap Render (IFilterObject fobj, Bitmap frame, double progress, bool floats)
		{
			int w=frame.Width, h=frame.Height;
			Rectangle all=new Rectangle(0,0,w,h);
			Bitmap src=frame.Clone(all,System.Drawing.Imaging.PixelFormat.Format32bppPArgb), dst=new Bitmap(w,h,src.PixelFormat);
			BitmapData s=src.LockBits(all,ImageLockMode.ReadOnly,src.PixelFormat), d=dst.LockBits(all,ImageLockMode.WriteOnly,dst.PixelFormat);
			if (floats) {
				// Each buffer holds four 4-byte floats per pixel, so a row is w*16 bytes, e.g.
				// 20480 for a 1280-wide frame.
				IntPtr from=Marshal.AllocHGlobal(w*h*16), to=Marshal.AllocHGlobal(w*h*16);
				Lock(from,w*16,w,h,Format.RgbaFloatFormat).Copy(Lock(s.Scan0,s.Stride,w,h,Format.PArgb32Format));
				((IFilterFloatFormatExecute)fobj).FloatFormatExecute(to,w*16,from,w*16,w,h,1.0,progress);
				Lock(d.Scan0,d.Stride,w,h,Format.PArgb32Format).Copy(Lock(to,w*16,w,h,Format.RgbaFloatFormat));
				Marshal.FreeHGlobal(from);
				Marshal.FreeHGlobal(to);
			}
			else
				fobj.Execute(d.Scan0,d.Stride,s.Scan0,s.Stride,w,h,1.0,progress);
			// Scan0 pointers are valid only while locked, so unlocking waits until the filter has
			// written the destination.
			src.UnlockBits(s);
			dst.UnlockBits(d);
			return dst;
		}

		/// <summary>
		/// Wraps raw pixel memory as an ImageLock so that Copy can move pixels between the bitmap's
		/// format and the float buffers.
		/// </summary>
		private static ImageLock Lock (IntPtr scan0, int stride, int w, int h, Format format)
		{
			return new ImageLock(new RawBitmap(scan0,stride,w,h,format),ImageManager.LockType.Write,null);
		}

		// the editor in a window; each change goes to the state file
		private static void Edit (string filter, string file)
		{
			// The editor's window handle is wrapped as a WinForms control so that it can be docked
			// into an ordinary form.
			IUIObject ui=factory.CreateEditor(filter,-1,"");
			Control control=Control.FromHandle(ui.GetHandle());
			MemoryStream start=new MemoryStream();
			// An existing file is loaded before the snapshot, so undo can return to the loaded
			// state rather than the defaults.
			if (File.Exists(file))
				ui.Deserialize(Com.Stream(new MemoryStream(File.ReadAllBytes(file))),(int)new FileInfo(file).Length);
			ui.Serialize(Com.Stream(start));
			// Both history slots start at the initial state, so an undo before any change restores
			// it.
			byte[] before=start.ToArray(), after=before;
			ui.SetHelpInfo("textgen.chm",6040);
			ui.SetFormatTimecodeService(Com.Timecode(30));
			ui.SetRulerFormat(0,48000,30.0,120.0,4,4,960);
			ui.SetRulerLength(10*10000000L);
			ui.SetDisplayAspect(1280,720,1.0);
			// Every notification is logged and then ends with the resulting state written to the
			// file.
			ui.SetChangeNotification(Com.Notify(delegate(string call, Stream changed, bool flag) {
				Console.WriteLine(call+" "+flag);
				MemoryStream state=new MemoryStream();
				if (call=="UIChanged")
					ui.Serialize(Com.Stream(state));
				else if (call=="ChangedEx") {
					ui.SerializeEx(Com.Stream(state),changed,true);
					// Only one step of history is kept: after a change, undo gives the state
					// before it and redo the state after it.
					before=after;
					after=state.ToArray();
				}
				else {
					// undo hands back the state before the last change, redo the one after it
					state=new MemoryStream(flag ? after : before);
					ui.Deserialize(Com.Stream(state),(int)state.Length);
				}
				File.WriteAllBytes(file,state.ToArray());
			}));
			Form form=new Form();
			form.Text="TextGen "+filter;
			// The window is sized to the editor's recommended width and the height it asks for at
			// that width.
			form.ClientSize=new Size(ui.GetRecommendedWidth(),ui.GetHeight(ui.GetRecommendedWidth()));
			control.Dock=DockStyle.Fill;
			form.Controls.Add(control);
			// Removing the callback on close stops further writes to the state file once the
			// window is gone.
			form.FormClosed+=delegate { ui.SetChangeNotification(null); };
			Application.Run(form);
		}
	}
}
