/*
 * Builds filter nodes from a filter name for native callers through COM, optionally swapping in a
 * numbered preset, and wraps them as filter objects or editors. Preset counts and localized preset
 * names come from a throwaway node built for each query. The internal static helpers move
 * serialized filter state between COM streams and in-memory streams through SerializerCache.
 * Creation methods turn any exception into a null result, while the serialization helpers rethrow.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Sony.RaldaVo.TextGen.CorePrimitives;
using Sony.RaldaVo.TextGen.CoreGraphics;
using Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary;
using Sony.RaldaVo.TextGen.CoreGraphics.NodeLibrary;
using Sony.RaldaVo.TextGen.Widget;

namespace Sony.RaldaVo.TextGen.Interop
{
	//
	//	FilterFactory3.cs
	//	Methods accessible by CPP interop
	//

	[GuidAttribute("FB34C5E7-E08C-42ad-8027-9FF0C8F7DFBD")]
	[ComVisible(true)]
	public class FilterFactory3 : IFilterFactory
	{
		public FilterFactory3 ()
		{
		}

		private FilterNode CreateFilterNode (string filter, int preset)
		{
			try {
				// create the base filter
				FilterNode fnode = new FilterNode(filter);

				// apply preset?
				if (preset>=0) {
					// A negative preset skips this block, so the node keeps the filter's default
					// settings.
					String[] presetDescriptions= fnode.StandardFilter.PresetDescriptions;
					// An out-of-range preset is ignored rather than reported, and the default
					// filter stays in place.
					if (preset<presetDescriptions.Length) {
						StandardFilter presetFilter=StandardFilter.CreateFromPreset(fnode.StandardFilter.GetType(),preset,presetDescriptions[preset]);
						if (presetFilter!=null)
							fnode.StandardFilter=presetFilter;
					}
				}
				// initialize filter
				fnode.Visible=true;
				fnode.StandardFilter.Enabled=true;
				fnode.StandardFilter.ExpandBoundingBox = false; 	//done intentionally so that we can render correct SafeBorder in RenderExtensionRegion
				return fnode;
			}
			catch (Exception) {}

			// fail
			return null;
		}

		public IFilterObject CreateFilterEx (string	filter, int preset)
		{
			FilterNode fnode=CreateFilterNode(filter,preset);
			if (fnode!=null) {
				return new FilterObject(fnode);
			}

			// fail
			return null;
		}

		public IFilterObject CreateFilter (string filter)
		{
			// Passing -1 means no preset is applied.
			return CreateFilterEx(filter,-1);
		}

		public IUIObject CreateEditor (string filter, int preset, string referencePage) {
			try {
				FilterNode fnode=CreateFilterNode(filter,preset);
				// If CreateFilterNode returned null, this dereference throws, and the catch turns
				// that into a null editor.
				return new UIObject(fnode.PrimaryObject,referencePage);
			}
			catch (Exception) {}

			// fail
			return null;
		}

		public int PresetCount (string filter) 
		{
			FilterNode fnode=new FilterNode(filter);

			// determine if preset is valid
			if (fnode.StandardFilter.PresetDescriptions==null)
				return 0;

			return fnode.StandardFilter.PresetDescriptions.Length;
		}

		public string PresetDescription (string filter, int preset) 
		{
			FilterNode fnode=new FilterNode(filter);

			// get description
			string desc = fnode.StandardFilter.PresetDescriptions[preset];

			// quick attempt to localize
			if (!desc.StartsWith("_")) {
				// For example, "Soft Glow" becomes "_Soft_Glow". If the display string for that
				// key still starts with an underscore, the key becomes "_preset_Soft_Glow" before
				// the final lookup.
				desc="_"+desc.Replace(' ','_');
				if (ResManager.GetDisplayString(fnode.StandardFilter.GetType(),desc).StartsWith("_"))
					desc="_preset"+desc;
			}

			return ResManager.GetDisplayString(fnode.StandardFilter.GetType(), desc);
		}

		//
		// Internal Serialzation
		//

		internal static object Deserialize (Type type, UCOMIStream stream, int cbStream)
		{
			object obj=null;
			try {
				Stream strm = new MemoryStream();

				// copy stream
				long len=cbStream;
				// Copies exactly cbStream bytes in 4 KB chunks. For example, 10000 bytes are read
				// as 4096, 4096 and 1808.
				byte[] buffer = new byte[1024*4];
				while (len>0) {
					int read = (int)Math.Min(len,buffer.Length);
					stream.Read(buffer,read,IntPtr.Zero);
					len-=read;
					strm.Write(buffer,0,read);
				}

				// Rewinds so the deserializer reads from the first copied byte.
				strm.Seek(0,SeekOrigin.Begin);
				obj=SerializerCache.Deserialize(strm,true,type);
			}
			catch (Exception ex) {
                throw ex;
			}

			return obj;
		}

		internal static void CopyStream (UCOMIStream streamTarget, Stream streamSrc, bool seekSrcToOrigin)
		{
			try {
				// reset src stream to beginning of data
				if (seekSrcToOrigin)
					streamSrc.Seek(0,SeekOrigin.Begin);
				// Only the bytes from the current position to the end are copied, so
				// seekSrcToOrigin decides whether earlier data is included.
				long outLength = streamSrc.Length-streamSrc.Position;

				// copy stream in 4k chunks
				byte[] buffer = new byte[1024*4];
				while (outLength>0) {
					int read = streamSrc.Read(buffer,0,(int)Math.Min(outLength,buffer.Length));
					outLength-=read;
					// Stops if the source ends before its reported length, so the loop cannot spin
					// on zero-byte reads.
					if (read<1)
						break;
					streamTarget.Write(buffer,read,IntPtr.Zero);
				}
			}
			catch (Exception ex) {
				throw ex;
			}
		}

		internal static void Serialize (object obj, UCOMIStream stream)
		{
			Stream strm = null;
			try {
				// serialize to a memory stream
				strm = new MemoryStream();
				// Serializing to memory first gives CopyStream a known length to transfer. The
				// memory stream is closed in the finally block even if the copy fails.
				SerializerCache.Serialize(obj,strm);

				// transfer stream
				CopyStream(stream,strm,true);
			}
			catch (Exception ex) {
				throw ex;
			}
			finally {
				if (strm!=null)
					strm.Close();
			}
		}
	}
}
