/*
 * Builds native COM objects out of managed delegates, so code expecting the host's stream, change
 * sink or timecode service can be handed managed implementations. Create lays out one block whose
 * first word points at a function table stored right after it: the three IUnknown slots, then the
 * given delegates in the order passed. That order must be the interface's method order, since
 * callers reach methods by slot. Stream, Notify and Timecode each fill the table with closures
 * over their argument and wrap the block for managed use, the last two typed through HostObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Sony.RaldaVo.TextGen.Interop;

namespace Sony.RaldaVo.TextGen.Example
{
	//	The video editor's streams, change-notify sink and timecode service, as native COM objects:
	//	blocks whose first word points at a table of function pointers
	public static class Com
	{
		private delegate int Call (IntPtr self);
		private delegate int PointerCall (IntPtr self, IntPtr a, IntPtr b);
		private delegate int StreamCall (IntPtr self, IntPtr data, int count, IntPtr done);
		private delegate int FlagCall (IntPtr self, int flag);
		private delegate int StreamFlagCall (IntPtr self, IntPtr stream, int flag);
		private delegate int ToStringCall (IntPtr self, long nanos, int isLength, int truncate, out IntPtr timecode);
		private delegate int SpacingCall (IntPtr self, long nanos, double scaler, out double major, out uint minor, out double fps, out int truncate);

		/// <summary>
		/// Holds every delegate put in a table for the life of the process, so the garbage
		/// collector cannot reclaim one whose function pointer native code may still call.
		/// </summary>
		private static List<Delegate> kept=new List<Delegate>();

		private static IntPtr Create (params Delegate[] methods)
		{
			Call count=delegate(IntPtr self) { return 1; };
			// QueryInterface answers every interface id with the object itself, and AddRef and
			// Release both return 1 without keeping a count.
			List<Delegate> table=new List<Delegate>(new Delegate[] { (PointerCall)delegate(IntPtr self, IntPtr iid, IntPtr result) { Marshal.WriteIntPtr(result,self); return 0; }, count, count });
			table.AddRange(methods);
			kept.AddRange(table);
			IntPtr obj=Marshal.AllocHGlobal(IntPtr.Size*(table.Count+1));
			// For a table of 5 entries the block is 6 words: word 0 holds the address of word 1,
			// and words 1 to 5 hold the function pointers.
			Marshal.WriteIntPtr(obj,obj+IntPtr.Size);
			for (int i=0; i<table.Count; i++)
				Marshal.WriteIntPtr(obj,(i+1)*IntPtr.Size,Marshal.GetFunctionPointerForDelegate(table[i]));
			return obj;
		}

		// an IStream over data; the plug-in calls Read and Write only, asking no count back
		public static UCOMIStream Stream (MemoryStream data)
		{
			StreamCall read=delegate(IntPtr self, IntPtr buffer, int count, IntPtr done) {
				byte[] bytes=new byte[count];
				// Copies back only as many bytes as the MemoryStream delivered, so near its end
				// fewer than count are written and the rest of the buffer is left as it was.
				Marshal.Copy(bytes,0,buffer,data.Read(bytes,0,count));
				return 0;
			};
			StreamCall write=delegate(IntPtr self, IntPtr buffer, int count, IntPtr done) {
				byte[] bytes=new byte[count];
				Marshal.Copy(buffer,bytes,0,count);
				data.Write(bytes,0,count);
				return 0;
			};
			return (UCOMIStream)Marshal.GetObjectForIUnknown(Create(read,write));
		}

		// the sink: notified gets each call's name, state and flag
		public static IUIChangeNotify Notify (Action<string,Stream,bool> notified)
		{
			Call changed=delegate(IntPtr self) { notified("UIChanged",null,false); return 0; };
			StreamFlagCall changedEx=delegate(IntPtr self, IntPtr stream, int undoHint) {
				// Only this call passes a stream; the other two hand notified null.
				notified("ChangedEx",(Stream)Marshal.GetObjectForIUnknown(stream),undoHint!=0);
				return 0;
			};
			FlagCall undoRedo=delegate(IntPtr self, int redo) { notified("RequestUndoRedo",null,redo!=0); return 0; };
			// Slots 3 to 5 must stay in this order: UIChanged, ChangedEx, RequestUndoRedo.
			return (IUIChangeNotify)Marshal.GetTypedObjectForIUnknown(Create(changed,changedEx,undoRedo),typeof(HostObject));
		}

		// the timecode service: hh:mm:ss:ff, labels whole seconds apart
		public static ISfFormatTimecode Timecode (int fps)
		{
			// StringToNanos: the plug-in reads no timecode back
			StreamCall notImplemented=delegate { return unchecked((int)0x80004001); };
			ToStringCall toString=delegate(IntPtr self, long nanos, int isLength, int truncate, out IntPtr timecode) {
				// At 10,000,000 units a second, 55,000,000 units at 30 fps give 165 frames and 5
				// seconds, written 00:00:05:15.
				long frames=nanos*fps/10000000L, seconds=frames/fps;
				// The text goes back as a newly allocated BSTR for the caller to take.
				timecode=Marshal.StringToBSTR(string.Format("{0:00}:{1:00}:{2:00}:{3:00}",seconds/3600,seconds/60%60,seconds%60,frames%fps));
				return 0;
			};
			SpacingCall spacing=delegate(IntPtr self, long nanos, double scaler, out double major, out uint minor, out double quantize, out int truncate) {
				// Rounds the span up to whole seconds: 25,000,000 gives 30,000,000, so major
				// labels land at least a second apart.
				major=Math.Ceiling(nanos/10000000.0)*10000000.0;
				minor=5;
				quantize=fps;
				truncate=0;
				return 0;
			};
			return (ISfFormatTimecode)Marshal.GetTypedObjectForIUnknown(Create(notImplemented,toString,spacing),typeof(HostObject));
		}
	}

	/// <summary>
	/// Lets GetTypedObjectForIUnknown wrap a raw block as one object that casts to either
	/// interface; its extern methods have no managed body and are reached through the native table.
	/// </summary>
	[ComImport, Guid("1A7B5BCA-0497-41df-956B-FFAD4EFBC36C")]
	internal class HostObject : IUIChangeNotify, ISfFormatTimecode
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern void UIChanged ();
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern void ChangedEx (Stream preSerializedStream, bool createUndoHint);
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern void RequestUndoRedo (bool redo);
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern void StringToNanos (string timecode, bool isLength, out long nanos);
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern void NanosToString (long nanos, bool isLength, bool truncateDecimal, out string timecode);
		[MethodImpl(MethodImplOptions.InternalCall)]
		public extern void GetRecommendedRulerSpacing (long nanos, double nanosToPixelScaler, out double nanosMajor, out uint minorTicks, out double dFPSQuantize, out bool truncateDecimal);
	}
}
