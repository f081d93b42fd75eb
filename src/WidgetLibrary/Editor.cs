/*
 * Base for editors that draw into a WidgetHost and edit the object in DataContext; subclasses
 * supply mouse handling, while this class turns edits into events. RaiseChanged reports an edit in
 * progress, and RaiseChangedEx serializes the whole DataContext and passes it on with an undo
 * hint. Ctrl+Z and Ctrl+Y become UndoRedoRequested. Setting DataContext, RestoreView and
 * ApplyLayoutChange all end by asking the host to repaint, which does nothing while the node has
 * no WidgetHost.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Sony.RaldaVo.TextGen.CorePrimitives;
using Sony.RaldaVo.TextGen.CoreGraphics;
using Sony.RaldaVo.TextGen.CoreGraphics.Layout;

namespace Sony.RaldaVo.TextGen.WidgetLibrary
{
	public class Box
	{
		public LayoutRectangle ContentRectangle;
	}

	public class TagCollection : List<string>
	{
		public void AddTags (params string[] tags)
		{
			AddRange(tags);
		}
	}

	//	A node that edits its DataContext in a WidgetHost, and tells of each change
	public abstract class Editor : Node
	{
		public class ChangeDetails
		{
			public static readonly ChangeDetails Undefined=new ChangeDetails();
			public bool UndoHint, PeerModifier;
		}

		public StyleSheet StyleSheet;
		public Skin Skin;
		public string Binding;
		public Box Box=new Box();
		public SizeF Dimensions;
		public RectangleF Bounds;
		public TagCollection ParameterMaskTags=new TagCollection();
		private object dataContext;

		public event Action<Node,ChangeDetails> Changed;
		public event Action<Node,Stream,ChangeDetails> ChangedEx;
		public event Action<Editor,bool> UndoRedoRequested;

		protected Editor (StyleSheet styleSheet, Skin skin)
		{
			StyleSheet=styleSheet;
			Skin=skin;
		}

		public object DataContext
		{
			get { return dataContext; }
			set {
				dataContext=value;
				OnDataContextChange(false);
			}
		}

		public WidgetHost WidgetHost
		{
			// Null when the host is missing or of another type, which Invalidate treats as nothing
			// to repaint.
			get { return Host as WidgetHost; }
		}

		public virtual void Autosize (float width)
		{
			Dimensions=new SizeF(width,Dimensions.Height);
		}

		public virtual void OnDataContextChange (bool peerModified)
		{
			Invalidate();
		}

		public void RestoreView ()
		{
			Invalidate();
		}

		public void ApplyLayoutChange ()
		{
			// Re-sizes to the current bounds width before repainting.
			Autosize(Bounds.Width);
			Invalidate();
		}

		public void Invalidate ()
		{
			if (WidgetHost!=null)
				WidgetHost.Invalidate();
		}

		protected void RaiseChanged (ChangeDetails change)
		{
			if (Changed!=null)
				Changed(this,change);
		}

		protected void RaiseChangedEx (bool peerModifier)
		{
			ChangeDetails change=new ChangeDetails();
			// Always true here, unlike ChangeDetails.Undefined, whose flags are both false.
			change.UndoHint=true;
			change.PeerModifier=peerModifier;
			MemoryStream stream=new MemoryStream();
			// The whole DataContext is written, then the stream is rewound so listeners read it
			// from the start.
			SerializerCache.Serialize(dataContext,stream);
			stream.Seek(0,SeekOrigin.Begin);
			if (ChangedEx!=null)
				ChangedEx(this,stream,change);
		}

		public abstract void OnMouseDown (PointF point);
		public abstract void OnMouseMove (PointF point);
		public abstract void OnMouseUp (PointF point);

		public virtual void OnKeyPress (char key)
		{
		}

		public virtual void OnKeyDown (Keys keys)
		{
			// Only the exact chords Ctrl+Z and Ctrl+Y count; redo is true for Y.
			if ((keys==(Keys.Control|Keys.Z) || keys==(Keys.Control|Keys.Y)) && UndoRedoRequested!=null)
				UndoRedoRequested(this,keys==(Keys.Control|Keys.Y));
		}
	}
}
