/*
 * Wraps a filter or titler object in a widget editor and exposes that editor to a native host
 * through COM interfaces. The UIObject constructor picks a TitlerEditor for Titler objects and a
 * MetaObjectEditor for everything else. It binds the object as the editor's data context and hooks
 * the change, undo and command events, while GetHandle builds the hosting window only on first
 * request. The host pushes state in through Deserialize, SetChangeNotification,
 * SetFormatTimecodeService and the ruler setters, and edits made in the editor flow back out
 * through the IUIChangeNotify callback. UIObject also acts as the ruler's TimecodeFormatter,
 * converting seconds to and from the host timecode service's integer units.
 */
namespace Sony.RaldaVo.TextGen.Interop {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Imaging;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Sony.RaldaVo.TextGen.CoreUI;
    using Sony.RaldaVo.TextGen.WidgetLibrary;
    using Sony.RaldaVo.TextGen.WidgetLibrary.TimelineEditor;
    using Sony.RaldaVo.TextGen.CoreGraphics;
    using Sony.RaldaVo.TextGen.CoreGraphics.Layout;
    using Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary;
    using Sony.RaldaVo.TextGen.ControlLibrary;

    /// <summary>
    /// Holds one edited object and the editor bound to it, and routes editor events to the host's
    /// change callback; the host replaces the object on Deserialize, and the editor is rebound to
    /// the new instance each time.
    /// </summary>
    public class UIObject : IUIObject, TimecodeFormatter
    {
        /// <summary>
        /// Both style sheets are static, so each is deserialized on the first construction of its
        /// editor kind and then shared by every later instance in the process.
        /// </summary>
        private static StyleSheet dialogStyleSheet = null;
        private static StyleSheet titlerStyleSheet = null;
        private static int undoCount = 0;

        static Dictionary<Type, int> HtmlTopicIDs = new Dictionary<Type, int>()
        { 
            { typeof(Softlight),    6080 },
            { typeof(FillLight),    6090 },
            { typeof(Glint),        6040 },
            { typeof(Rays),         6050 },
            { typeof(Defocus),      6060 },
            { typeof(Starburst),    6070 },
        };

        /// <summary>
        /// Number of the timecode service's integer units in one second; for example 2.5 seconds is
        /// 25,000,000 units, and every conversion in this class divides or multiplies by it.
        /// </summary>
        const long NanosPerSecond = 10000000L;
        /// <summary>
        /// Deserialize replaces this with a new instance built from obj.GetType(), so the type
        /// chosen at construction, and with it the editor kind, never changes.
        /// </summary>
        object obj;
        Editor editor;
        /// <summary>
        /// Stays null until GetHandle runs, which is why UpdateEditor and Deserialize test it
        /// before touching the widget host.
        /// </summary>
        WidgetHostControl control;
        /// <summary>
        /// COM callback supplied by the host; the previous reference is released whenever a new one
        /// is set.
        /// </summary>
        IUIChangeNotify notify;
        ISfFormatTimecode formatService;
        /// <summary>
        /// Default format until SetRulerFormat builds one from the host's parameters; in both cases
        /// its Formatter is pointed back at this object before use.
        /// </summary>
        RulerFormat rulerFormat = new RulerFormat();
        bool testScripting;

        /// <summary>
        /// Filled by SetHelpInfo and read only when the editor raises its "help" command.
        /// </summary>
        int m_topicid = 0;
        string m_helppath = string.Empty;

        // ctor
        public UIObject(object obj, string referencePage)
        {
            this.obj = obj;

            // Titler objects get the full titler editor and a preferences file; the dialog branch
            // below builds a MetaObjectEditor sized for the object's own type instead.
            if (obj is Titler)
            {
                if (titlerStyleSheet == null)
                {
                    titlerStyleSheet = StyleSheet.Deserialize(typeof(TitlerEditor), "titlerappstylesheet.xml");
                }

                TitlerEditor titlerEditor = new TitlerEditor(titlerStyleSheet, titlerStyleSheet.GetSkin(null, typeof(TitlerEditor),
                    "editor"));
                // Saved preferences replace the editor defaults only when loading returns a
                // non-null object; SetChangeNotification writes them back to the same file name.
                Titler.Preferences preferences = (Titler.Preferences)TitlerEnvironment.LoadConfiguration(
                    "config.xml", typeof(Titler.Preferences));

                if(preferences != null)
                {
                    titlerEditor.Preferences = preferences;
                }

                editor = titlerEditor;
            }
            else
            {
                if (dialogStyleSheet == null)
                {
                    // Only MetaObjectEditor raises Command, so help and logo commands are wired up
                    // only in this branch.
                    dialogStyleSheet = StyleSheet.Deserialize(typeof(MetaObjectEditor), "plugindialogstylesheet.xml");
                }
                editor = new MetaObjectEditor(dialogStyleSheet, dialogStyleSheet.GetSkin(null, typeof(MetaObjectEditor),
                    "editor"), this.obj.GetType());
                editor.ParameterMaskTags.AddTags("Enable");
                ((MetaObjectEditor)editor).Command += editor_Command;
            }

            editor.Binding = string.Empty;

            if (editor is MetaObjectEditor)
            {
                // This avoids back-fire property-change notifications due to property field initialization
                MetaObjectEditor ed = (MetaObjectEditor)editor;
                ed.ActivePropertyPage = referencePage;
                ed.DataContext = this.obj;
                // The reference page is active only while the data context is assigned and is
                // cleared right after.
                ed.ActivePropertyPage = string.Empty;
            }
            else
            {
                editor.DataContext = this.obj;
            }

            // Starts from a full-size content rectangle and then shrinks its width and height by
            // one pixel each.
            editor.Box.ContentRectangle = new LayoutRectangle(LayoutRectangle.Preset.FullSize);
            editor.Box.ContentRectangle.Width.Offset = -1.0;
            editor.Box.ContentRectangle.Width.OffsetType = LayoutValue.UnitType.Pixels;
            editor.Box.ContentRectangle.Height.Offset = -1.0;
            editor.Box.ContentRectangle.Height.OffsetType = LayoutValue.UnitType.Pixels;
            editor.Visible = true;

            // These handlers are attached after the data context is assigned, so any change raised
            // by that first binding is not passed on to the host.
            editor.Changed += editor_Changed;
            editor.ChangedEx += editor_ChangedEx;
            editor.UndoRedoRequested += editor_UndoRedo;
        }

        #region IUIObject

        /// <summary>
        /// Creates the host control on the first call and returns the same handle on every later
        /// call, so the editor is added to a host only once.
        /// </summary>
        public IntPtr GetHandle()
        {
            if (control != null)
            {
                return control.Handle;
            }

            control = new WidgetHostControl();
            control.Host.Add(editor);
            control.Host.RootStyleSheet = editor.StyleSheet;
            return control.Handle;
        }

        /// <summary>
        /// Fixed widths in pixels: 880 for the titler editor and 440 for every other dialog.
        /// </summary>
        public int GetRecommendedWidth()
        {
            if (obj is Titler)
            {
                return 880;
            }

            return 440;
        }

        // All dialogs must do height autosizing
        public int GetHeight(int width)
        {
            // The titler uses a fixed 540; other editors are laid out at the given width and their
            // height rounded up, so 312.2 becomes 313 before any per-type addition.
            if (obj is Titler)
            {
                return 540;
            }

            editor.Autosize(width);
            int height = (int)Math.Ceiling(editor.Dimensions.Height);

            // workaround for future CCs support
            if (obj is Softlight)
            {
                height += 80;
            }

            return height;
        }

        void ScriptChange()
        {
        }

        // Support scripting
        [Conditional("DEBUG")]
        void TestScripting()
        {
            // Calls to this method are removed unless DEBUG is defined, and even then it runs only
            // when testScripting is set; it wraps a Titler, fetches each block in turn and
            // replaces the whole text of block 0.
            if (testScripting)
            {
                if (obj is Titler)
                {
                    Sony.RaldaVo.TextGen.CoreGraphics.Scripting.ScriptableTitler titler = new
                        Sony.RaldaVo.TextGen.CoreGraphics.Scripting.ScriptableTitler(obj as Titler);

                    titler.Modified += ScriptChange;

                    int n = titler.BlockCount;

                    for (int i = 0; i < n; i++)
                    {
                        titler.GetBlock(i);
                    }

                    Sony.RaldaVo.TextGen.CoreGraphics.Scripting.ScriptableTextBlock sb = titler.GetBlock(0);

                    if (sb != null)
                    {
                        // The range starts at 0 and spans the current text length, so the entire
                        // text of the block is replaced with the literal string.
                        sb.ReplaceSubstring(0, sb.Text.Length, "one two three\nfour five siz");
                    }
                }
            }
        }

        /// <summary>
        /// Rebinds the editor to the current obj and redraws it; invalidations are paused only when
        /// the host control exists and are turned back on before the single final Invalidate.
        /// </summary>
        void UpdateEditor()
        {
            // Ensure Editor functions and refreshes on a single thread
            if (control != null)
            {
                editor.WidgetHost.DisableInvalidations(true);
            }

            // Trigger Editor animation
            editor.DataContext = obj;
            // RestoreView and the layout change run while invalidations are paused, so the host
            // does not repaint between steps.
            editor.RestoreView();
            editor.Skin.ApplyLayoutChange();
            if (control != null)
            {
                editor.WidgetHost.DisableInvalidations(false);
            }
            editor.Invalidate();
        }

        /// <summary>
        /// Loads new object state from a COM stream of cbStream bytes and refreshes the editor.
        /// </summary>
        public void Deserialize(System.Runtime.InteropServices.UCOMIStream stream, Int32 cbStream)
        {
            try
            {
                // While the host holds mouse capture, for example during a drag in the editor, the
                // incoming state is dropped so it cannot replace the object being edited.
                if (control != null && control.Host.HasCapture)
                {
                    return;
                }

                obj = FilterFactory3.Deserialize(obj.GetType(), stream, cbStream);
                UpdateEditor();
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The stream is released on every path, including the early return and a failed
                // load, so the caller's reference must not be used afterward.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(stream);
            }
        }

        public void Serialize(System.Runtime.InteropServices.UCOMIStream stream)
        {
            try
            {
                // Writes the current object to the COM stream; as in Deserialize, the stream
                // reference is released in the finally block whether writing succeeds or fails.
                FilterFactory3.Serialize(obj, stream);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(stream);
            }
        }

        /// <summary>
        /// Copies bytes the editor has already serialized into the host's stream instead of
        /// serializing obj again.
        /// </summary>
        public void SerializeEx(System.Runtime.InteropServices.UCOMIStream streamTarget,
            System.IO.Stream preserializedStream, bool disposePreserializedStream)
        {
            try
            {
                FilterFactory3.CopyStream(streamTarget, preserializedStream, true);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(streamTarget);
                
                // The managed stream is closed only when the caller asks for it; otherwise the
                // caller still owns it.
                if(disposePreserializedStream)
                {
                    preserializedStream.Close();
                    preserializedStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Replaces the host callback. Passing null detaches the host, and a titler editor saves
        /// its preferences at that moment, so preferences persist when the host lets go of the
        /// editor.
        /// </summary>
        public void SetChangeNotification(IUIChangeNotify notify)
        {
            if (this.notify != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.notify);
            }

            // Post load of plugin, save preferences
            if (notify == null)
            {
                if(editor is TitlerEditor)
                {
                    TitlerEditor titleredit = (TitlerEditor)editor;
                    TitlerEnvironment.SaveConfiguration("config.xml", titleredit.Preferences);
                }
            }

            this.notify = notify;
        }

        /// <summary>
        /// Stores the host's timecode service after releasing any previous one; for the titler
        /// editor it also attaches the current ruler format with this object as formatter, so ruler
        /// labels go through the service.
        /// </summary>
        public void SetFormatTimecodeService(ISfFormatTimecode service)
        {
            if (formatService != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(formatService);
            }

            formatService = service;

            if (editor != null)
            {
                if (editor is TitlerEditor)
                {
                    TitlerEditor titlerEditor = (TitlerEditor)editor;
                    rulerFormat.Formatter = this;
                    titlerEditor.SetRulerFormat(rulerFormat);
                }
            }
        }

        /// <summary>
        /// Only the titler editor has a ruler; for any other editor the call does nothing and
        /// rulerFormat is left unchanged.
        /// </summary>
        public void SetRulerFormat(int eFormat, UInt32 dwSampleRate, double dFrameRate, double dTempo, Int16 wBeatValue, Int16 wBeatsPerMeasure, int cTicksPerBeat)
        {
            if (editor is TitlerEditor)
            {
                TitlerEditor titlerEditor = editor as TitlerEditor;

                // A new RulerFormat replaces the old one, so its Formatter must be set again
                // before it is handed to the editor.
                rulerFormat = new RulerFormat(eFormat, dwSampleRate, dFrameRate,
                    dTempo, wBeatValue, wBeatsPerMeasure, cTicksPerBeat);
                rulerFormat.Formatter = this;
                titlerEditor.SetRulerFormat(rulerFormat);
            }
        }

        /// <summary>
        /// Lengths of zero or less are ignored; a positive length is converted to seconds, so
        /// 50,000,000 units becomes a 5.0 second ruler.
        /// </summary>
        public void SetRulerLength(long nanoTime)
        {
            if (nanoTime <= 0)
            {
                return;
            }

            if (editor is TitlerEditor)
            {
                TitlerEditor titlerEditor = editor as TitlerEditor;
                titlerEditor.SetRulerLength(nanoTime / (double)NanosPerSecond);
            }
        }

        /// <summary>
        /// Passes the frame size and pixel aspect to the titler editor only; other editors ignore
        /// the call.
        /// </summary>
        public void SetDisplayAspect(int width, int height, double pixelAspect)
        {
            if (editor is TitlerEditor)
            {
                TitlerEditor titlerEditor = editor as TitlerEditor;
                titlerEditor.SetDisplayAspect(width, height, pixelAspect);
            }
        }

        /// <summary>
        /// Shared by both change handlers: only a defined change with PeerModifier set makes the
        /// editor reload its data context and relayout before the host is notified.
        /// </summary>
        private void editor_ChangedCommon(Editor.ChangeDetails change)
        {
            // Avoid any undo changes
            if (change != Editor.ChangeDetails.Undefined && change.PeerModifier)
            {
                editor.OnDataContextChange(true);
                editor.ApplyLayoutChange();

                // After possible layout changes, restore the keyboard focus
                WidgetHost host = editor.Host as WidgetHost;
                // Relayout can move or rebuild widgets, so focus is restored afterward to keep
                // keyboard input on the same control.
                host.RestoreFocus();
            }
        }

        /// <summary>
        /// Compiled only in DEBUG builds; it just counts calls in the static undoCount.
        /// </summary>
        [Conditional("DEBUG")]
        void DebugUndo()
        {
            undoCount++;
        }

        /// <summary>
        /// Sends the editor's preserialized stream to the host together with an undo hint, which is
        /// false whenever the change is Undefined.
        /// </summary>
        void editor_ChangedEx(Node editor, Stream preserializedStream, Editor.ChangeDetails change)
        {
            editor_ChangedCommon(change);

            if (notify != null)
            {
                bool undoHint = change != Editor.ChangeDetails.Undefined ? change.UndoHint : false;
                notify.ChangedEx(preserializedStream, undoHint);
            }
        }
        
        /// <summary>
        /// Plain change path: after the common handling the host only learns that something
        /// changed, not what.
        /// </summary>
        void editor_Changed(Node editor, Editor.ChangeDetails change)
        {
            editor_ChangedCommon(change);

            if (notify != null)
            {
                notify.UIChanged();
            }
        }

        /// <summary>
        /// Undo and redo are not done here; the request is passed to the host, and nothing happens
        /// if no callback is set.
        /// </summary>
        void editor_UndoRedo(Editor editor, bool redo)
        {
            if (notify != null)
            {
                notify.RequestUndoRedo(redo);
            }
        }

        /// <summary>
        /// Stores the help file path and topic number used later by the editor's help command.
        /// </summary>
        public void SetHelpInfo([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string helppath, int topicid)
        {
            m_helppath = helppath;
            m_topicid = topicid;
        }

        void editor_DoHelp()
        {
            // The topic number is passed as its decimal text, so topic 6080 is sent as "6080".
            Help.ShowHelp(control, m_helppath, HelpNavigator.TopicId, m_topicid.ToString());
        }

        /// <summary>
        /// Handles the editor's "help" and "logo" commands and ignores any other id. Errors from
        /// showing help are swallowed so a failed help lookup does not escape the event handler,
        /// and "logo" opens a fixed web page through the shell.
        /// </summary>
        void editor_Command(MetaObjectEditor editor, string id, Node node)
        {
            if (id == "help")
            {
                try
                {
                    editor_DoHelp();
                }
                catch 
                {
                }
            }
            else if (id == "logo")
            {
                Process.Start("http://www.titler-vendor.example");
            }
        }

        #endregion

        #region TimecodeFormatter

        /// <summary>
        /// Converts seconds to timecode text through the host service, rounding to the nearest
        /// unit: 1.23456789 s becomes 12,345,678.9 + 0.5, truncated to 12,345,679. Returns an empty
        /// string when no service is set.
        /// </summary>
        public string Convert(double time, RulerFormat format, bool truncateDecimal)
        {
            string timecode = string.Empty;

            if (formatService != null)
            {
                formatService.NanosToString((long)(time * NanosPerSecond + 0.5),
                    false, truncateDecimal, out timecode);
            }

            return timecode;
        }

        /// <summary>
        /// Parses timecode text into units through the host service and divides back to seconds;
        /// without a service the result is 0.0.
        /// </summary>
        public double Convert(string timecode, RulerFormat format)
        {
            double time = 0.0;

            if (formatService != null)
            {
                long t;
                formatService.StringToNanos(timecode, false, out t);
                time = t / (double)NanosPerSecond;
            }

            return time;
        }

        /// <summary>
        /// Starts from a 1 second major spacing with 10 minor ticks and no quantizing, then lets
        /// the service override these when present.
        /// </summary>
        public void GetRecommendedRulerSpacing(RulerFormat format, double minimumTime,
            double timeToPixelScaler, out double major, out UInt32 minorTicks,
            out double fpsQuantize, out bool truncateDecimal)
        {
            major = 1.0;
            minorTicks = 10;
            fpsQuantize = 0.0;
            truncateDecimal = false;

            if (formatService != null)
            {
                double nanosMajor;
                // The scale is per second, so it is divided down to a per-unit scale: 100 pixels
                // per second becomes 0.00001 pixels per unit. The major spacing the service
                // returns is converted back to seconds.
                double nanosToPixelScale = timeToPixelScaler / NanosPerSecond;
                formatService.GetRecommendedRulerSpacing((long)(minimumTime * NanosPerSecond + 0.5),
                    nanosToPixelScale, out nanosMajor, out minorTicks, out fpsQuantize, out truncateDecimal);
                major = nanosMajor / NanosPerSecond;
            }
        }

        #endregion
    }

    #region Interfaces

    /// <summary>
    /// COM contract the native host uses to drive an editor. It derives from IUnknown, so callers
    /// bind by method order, and reordering or inserting members breaks existing callers.
    /// </summary>
    [ComVisible(true), Guid("D2BBA8D2-7072-435f-9C5C-729C4A0804D9"),
    InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIObject
    {
        IntPtr GetHandle();
        int GetRecommendedWidth();
        int GetHeight(int width);
        void Deserialize([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] System.Runtime.InteropServices.UCOMIStream stream, Int32 cbStream);
        void Serialize([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] System.Runtime.InteropServices.UCOMIStream stream);
        void SerializeEx([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            System.Runtime.InteropServices.UCOMIStream streamTarget, System.IO.Stream preserializedStream,
            bool closePreserializedStream);
        void SetChangeNotification([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IUIChangeNotify notify);
        void SetFormatTimecodeService([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            ISfFormatTimecode service);
        void SetRulerFormat(int eFormat, UInt32 dwSampleRate, double dFrameRate,
            double dTempo, Int16 wBeatValue, Int16 wBeatsPerMeasure, int cTicksPerBeat);
        void SetRulerLength(long nanoLength);
        void SetDisplayAspect(int width, int height, double pixelAspect);
        void SetHelpInfo([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string helppath, int topicid);
    }

    /// <summary>
    /// Callback the host implements to hear about edits: a plain change, a change carrying
    /// preserialized data with an undo hint, and undo or redo requests.
    /// </summary>
    [ComVisible(true), Guid("1A7B5BCA-0497-41df-956B-FFAD4EFBC36C"),
    InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUIChangeNotify
    {
        void UIChanged();
        void ChangedEx(Stream preSerializedStream, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool createUndoHint);
        void RequestUndoRedo([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool redo);
    }

    /// <summary>
    /// Timecode service implemented by the host and passed in through SetFormatTimecodeService; all
    /// times cross it as integer units plus bool flags marshalled as Win32 BOOL.
    /// </summary>
    [ComVisible(false), Guid("3C142471-72C9-49cc-AACC-C5ADC5C4D66F"),
    InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISfFormatTimecode
    {
        void StringToNanos(String timecode, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool isLength, out long nanos);
        void NanosToString(long nanos, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
            bool isLength, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool truncateDecimal, out String timecode);
        void GetRecommendedRulerSpacing(long nanos, double nanosToPixelScaler, out double nanosMajor,
            out uint minorTicks, out double dFPSQuantize, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool truncateDecimal);
    }

    /// <summary>
    /// Creates filter objects and their editors by filter name, and lists the presets for a filter;
    /// every string crosses as a null-terminated UTF-16 pointer.
    /// </summary>
    [ComVisible(true), Guid("90BB05B3-C1B8-4cdc-84F0-4B17A944D81F"),
    InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFilterFactory
    {
        IFilterObject CreateFilter([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string filter);
        IFilterObject CreateFilterEx([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string filter, int preset);
        IUIObject CreateEditor([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string filter, int preset,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string referencePage);
        int PresetCount([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string filter);
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
        string PresetDescription([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string filter, int index);
    }

    /// <summary>
    /// Renders one frame between raw destination and source buffers given with byte sizes, and
    /// reads, writes or interpolates filter state through COM streams at a progress value.
    /// </summary>
    [ComVisible(true), Guid("653EDC7D-6D4F-4a52-B763-59A46F296325"),
    InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFilterObject
    {
        void Execute(IntPtr scanDst, int cbScanDst, IntPtr scanSrc, int cbScanSrc, int width, int height,
                double pixelAspect, double progress);
        void Deserialize([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] UCOMIStream stream, Int32 cbStream);
        void Serialize([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] System.Runtime.InteropServices.UCOMIStream stream);
        void Interpolate(
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] System.Runtime.InteropServices.UCOMIStream strmOut,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] System.Runtime.InteropServices.UCOMIStream strmFrom, int cbStreamFrom,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] System.Runtime.InteropServices.UCOMIStream strmTo, int cbStreamTo,
        double progress);
    }

    /// <summary>
    /// Same argument layout as IFilterObject.Execute, offered as a separate interface for
    /// float-format frames.
    /// </summary>
    [ComVisible(true), Guid("966771EA-9B43-4520-8D27-BD6A16B3A04E"),
    InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFilterFloatFormatExecute
    {
        void FloatFormatExecute(IntPtr scanDst, int cbScanDst, IntPtr scanSrc, int cbScanSrc,
            int width, int height, double pixelAspect, double progress);
    }

    #endregion
}
