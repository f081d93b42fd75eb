/*
 * Drives the filter factory and its editors through their COM-facing interfaces, using Com's
 * managed streams, change sink and timecode service. State serializes a filter into a MemoryStream
 * and reads it as UTF-8 text, so assertions look for XML elements, and Program.Load writes edited
 * text back. Editor tests call Open, which records each sink call as its name and flag in calls
 * and the latest reported state in state. They then feed input by invoking Control's protected
 * handlers. The fields calls, state, ui and control are shared by the helpers within one test,
 * since xUnit makes a new instance for each test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

using Sony.RaldaVo.TextGen.CoreGraphics;
using Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary;
using Sony.RaldaVo.TextGen.Example;
using Sony.RaldaVo.TextGen.Interop;
using Sony.RaldaVo.TextGen.WidgetLibrary;
using Sony.RaldaVo.TextGen.WidgetLibrary.TimelineEditor;

namespace Sony.RaldaVo.TextGen.Tests
{
	public class PluginTests
	{
		private FilterFactory3 factory=new FilterFactory3();

		public static string State (IFilterObject fobj)
		{
			MemoryStream state=new MemoryStream();
			fobj.Serialize(Com.Stream(state));
			return Encoding.UTF8.GetString(state.ToArray());
		}

		/// <summary>
		/// A 320 by 240 dark frame with one white pixel at its centre, (160,120).
		/// </summary>
		private static Bitmap Frame ()
		{
			Bitmap frame=new Bitmap(320,240);
			Graphics.FromImage(frame).Clear(Color.FromArgb(20,20,40));
			frame.SetPixel(160,120,Color.White);
			return frame;
		}

		[Fact]
		public void CreatesFiltersByNameWithPresets ()
		{
			Assert.Contains("<Radius>0.7</Radius>",State(factory.CreateFilterEx("Defocus",1)));
			Assert.Contains("<Radius>0.2</Radius>",State(factory.CreateFilterEx("Defocus",9)));
			Assert.Null(factory.CreateFilter("NoSuchFilter"));
		}

		[Fact]
		public void PresetsHaveDisplayNames ()
		{
			Assert.Equal(3,factory.PresetCount("Rays"));
			Assert.Equal("Sunbeams from above",factory.PresetDescription("Rays",0));
			Assert.Equal(0,factory.PresetCount("Titler"));
		}

		[Fact]
		public void ExecuteStreaksTheBrightPointWhenEnabled ()
		{
			IFilterObject glint=factory.CreateFilter("Glint");
			Bitmap result=Program.Render(glint,Frame(),0,false);
			// The streak runs sideways: two pixels right of the point are lit, while two below
			// stays near the background.
			Assert.True(result.GetPixel(162,120).R>60 && result.GetPixel(162,122).R<30);
			Program.Load(glint,State(glint).Replace("<Enabled>true","<Enabled>false"));
			// Disabled, the pixel keeps the background's red of 20.
			Assert.Equal(20,Program.Render(glint,Frame(),0,false).GetPixel(162,120).R);
		}

		[Fact]
		public void FloatFormatExecuteStreaksTheBrightPoint ()
		{
			Assert.True(Program.Render(factory.CreateFilter("Starburst"),Frame(),0,true).GetPixel(164,124).R>60);
		}

		[Fact]
		public void StateRoundTrips ()
		{
			IFilterObject rays=factory.CreateFilter("Rays");
			string state=State(factory.CreateFilterEx("Rays",1));
			Program.Load(rays,state);
			// Loading one filter's state into a fresh filter must reproduce the same text exactly.
			Assert.Equal(state,State(rays));
		}

		[Fact]
		public void InterpolatesHalfWay ()
		{
			byte[] from=Encoding.UTF8.GetBytes(State(factory.CreateFilterEx("Softlight",0)));
			byte[] to=Encoding.UTF8.GetBytes(State(factory.CreateFilterEx("Softlight",1)));
			MemoryStream result=new MemoryStream();
			factory.CreateFilter("Softlight").Interpolate(Com.Stream(result),Com.Stream(new MemoryStream(from)),from.Length,Com.Stream(new MemoryStream(to)),to.Length,0.5);
			Assert.Contains("<Amount>0.7</Amount>",Encoding.UTF8.GetString(result.ToArray()));
		}

		[Fact]
		public void TitlerMovesItsTextAlongItsKeyframes ()
		{
			IFilterObject titler=factory.CreateFilter("Titler");
			// One key at time 2 moves the title from its base X of 0.5 towards 0.2.
			Program.Load(titler,State(titler).Replace("<Keyframes />","<Keyframes><Keyframe><Time>2</Time><X>0.2</X><Y>0.5</Y></Keyframe></Keyframes>"));
			Bitmap start=Program.Render(titler,new Bitmap(200,100),0,false), end=Program.Render(titler,new Bitmap(200,100),1,false);
			// On a 200-wide frame, 0.5 is column 100 and 0.2 is column 40; at each time the text
			// is expected in one column and not the other.
			Assert.True(Ink(start,100) && !Ink(end,100) && !Ink(start,40) && Ink(end,40));
		}

		private static bool Ink (Bitmap bmp, int x)
		{
			for (int y=0; y<bmp.Height; y++)
				if (bmp.GetPixel(x,y).A>0)
					return true;
			return false;
		}

		private List<string> calls=new List<string>();
		private string state;
		private IUIObject ui;
		private Control control;

		private void Open (string filter, int width, int height)
		{
			ui=factory.CreateEditor(filter,-1,"");
			control=Control.FromHandle(ui.GetHandle());
			control.Size=new Size(width,height);
			ui.SetChangeNotification(Com.Notify(delegate(string call, Stream changed, bool flag) {
				calls.Add(call+" "+flag);
				// Only ChangedEx carries a stream, and it holds the state last reported.
				if (changed!=null)
					state=new StreamReader(changed).ReadToEnd();
			}));
		}

		// input as the window system hands it to the control
		private void Send (string name, EventArgs e)
		{
			// Looks up the non-public instance handler by name, such as OnMouseDown, and invokes
			// it on the control.
			typeof(Control).GetMethod(name,BindingFlags.NonPublic|BindingFlags.Instance).Invoke(control,new object[] { e });
		}

		private void Mouse (string name, int x, int y)
		{
			Send(name,new MouseEventArgs(MouseButtons.Left,1,x,y,0));
		}

		private void Drag (int x, int y, int toX, int toY)
		{
			Mouse("OnMouseDown",x,y);
			Mouse("OnMouseMove",toX,toY);
			Mouse("OnMouseUp",toX,toY);
		}

		[Fact]
		public void SliderEditsReachTheHostAndTheHostsStateComesBack ()
		{
			Open("Glint",440,120);
			// rows for Threshold, Length and Strength, none for Enabled, then help and logo
			Assert.Equal(4*28+8,ui.GetHeight(440));
			// Row 0 is Threshold; releasing at x 330 sets it to about 0.89.
			Drag(200,14,330,14);
			Assert.Contains("<Threshold>0.89",state);
			Send("OnKeyDown",new KeyEventArgs(Keys.Control|Keys.Z));
			Send("OnKeyDown",new KeyEventArgs(Keys.Control|Keys.Y));
			// The press and the one move each send a light change, and the release sends a full
			// one with its undo hint; then Ctrl+Z and Ctrl+Y ask for undo and redo.
			Assert.Equal(new string[] { "UIChanged False","UIChanged False","ChangedEx True","RequestUndoRedo False","RequestUndoRedo True" },calls);

			// while a drag holds the mouse the host's state waits; then the dialog edits it
			byte[] longGlints=Encoding.UTF8.GetBytes(State(factory.CreateFilterEx("Glint",1)));
			factory.CreateEditor("Glint",-1,"").Deserialize(Com.Stream(new MemoryStream(longGlints)),longGlints.Length);
			// y 42 is row 1, so this press starts a drag that stays held over the next
			// Deserialize.
			Mouse("OnMouseDown",200,42);
			ui.Deserialize(Com.Stream(new MemoryStream(longGlints)),longGlints.Length);
			Drag(200,42,200,42);
			// The state loaded mid-drag has not replaced the edited Threshold.
			Assert.Contains("<Threshold>0.89",state);
			ui.Deserialize(Com.Stream(new MemoryStream(longGlints)),longGlints.Length);
			Drag(200,42,200,42);
			// Loaded with no drag held, the state the editor reports next carries the loaded
			// Threshold.
			Assert.Contains("<Threshold>0.65</Threshold>",state);
		}

		[Fact]
		public void HelpButtonAndLogoRaiseTheirCommands ()
		{
			StyleSheet sheet=StyleSheet.Deserialize(typeof(MetaObjectEditor),"plugindialogstylesheet.xml");
			MetaObjectEditor editor=new MetaObjectEditor(sheet,sheet.GetSkin(null,typeof(MetaObjectEditor),"editor"),typeof(Glint));
			editor.ParameterMaskTags.AddTags("Enable");
			editor.Bounds=new RectangleF(0,0,440,120);
			editor.Command+=delegate(MetaObjectEditor sender, string id, Node node) { calls.Add(id); };
			editor.OnMouseDown(new PointF(30,98));
			// x 30 lies in the left half of the 440-wide bounds and x 400 in the right, giving
			// help then logo.
			editor.OnMouseDown(new PointF(400,98));
			Assert.Equal(new string[] { "help","logo" },calls);
		}

		[Fact]
		public void TitlerEditorTypesDragsAndLabelsItsRulerThroughTheHost ()
		{
			Open("Titler",880,540);
			ui.SetRulerFormat(0,48000,30.0,120.0,4,4,960);
			ui.SetDisplayAspect(1280,720,1.0);
			Send("OnKeyPress",new KeyPressEventArgs('!'));
			// The typed character is appended to the default text, Title.
			Assert.Contains("<Text>Title!</Text>",state);
			// at 5 s on the ruler, the title dragged up gets a keyframe there
			Drag(440,500,440,500);
			Drag(440,257,440,157);
			Assert.Contains("<Time>5</Time>",state);
			// The drag moved the title up only, so the keyframe keeps the centre X of 0.5, which
			// is x 440 of 880.
			Assert.Contains("<X>0.5</X>",state);

			ui.SetFormatTimecodeService(Com.Timecode(30));
			// At Com.Timecode's 10,000,000 units a second, 5.5 s is 165 frames at 30 fps: 5 whole
			// seconds and frame 15.
			Assert.Equal("00:00:05:15",((TimecodeFormatter)ui).Convert(5.5,null,false));
		}

		[Fact]
		public void PreferencesSavedOnDetachAreLoadedByTheNextEditor ()
		{
			// Points the configuration folder at a new, empty temporary directory, so preferences
			// saved by other runs cannot affect this test.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME",Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString()));
			Open("Titler",880,540);
			Drag(14,12,14,12);
			// Detaching the sink comes before opening a second editor that should find the saved
			// preference.
			ui.SetChangeNotification(null);
			Open("Titler",880,540);
			// the safe-border box is not ticked
			Bitmap bmp=new Bitmap(880,540);
			control.DrawToBitmap(bmp,new Rectangle(0,0,880,540));
			// The point clicked earlier shows plain background, not a tick.
			Assert.Equal(Color.FromArgb(45,45,48),bmp.GetPixel(14,12));
		}
	}
}
