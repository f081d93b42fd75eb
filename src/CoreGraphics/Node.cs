/*
 * Scene tree: each Node draws its visible children in order through a GraphicsState. The
 * GraphicsState carries the Graphics, the pixel aspect and the compositing mode captured when it
 * was made; RenderSettings describes an output frame.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Sony.RaldaVo.TextGen.CoreGraphics
{
	public class Node
	{
		/// <summary>
		/// A bool field starts false, so a node is not drawn until it is made visible.
		/// </summary>
		public bool Visible;
		public object Host;
		protected List<Node> Children=new List<Node>();

		public void Add (Node child)
		{
			Children.Add(child);
		}

		public virtual void OnDraw (GraphicsState state)
		{
			// Children are drawn in insertion order, later ones on top, and an invisible child's
			// whole subtree is skipped.
			foreach (Node child in Children)
				if (child.Visible)
					child.OnDraw(state);
		}
	}

	public class GraphicsState
	{
		public Graphics Graphics;
		public double PixelAspect=1.0;
		private CompositingMode startMode;

		public GraphicsState (Graphics graphics)
		{
			Graphics=graphics;
			// The mode captured here is what PopCompositingMode restores.
			startMode=graphics.CompositingMode;
		}

		public void PopCompositingMode ()
		{
			Graphics.CompositingMode=startMode;
		}
	}

	public class RenderSettings
	{
		public int Width, Height;
		public double PixelAspect, Scale;
		public Color Background=Color.Transparent;

		public RenderSettings (int width, int height, double pixelAspect, double scale)
		{
			Width=width;
			Height=height;
			PixelAspect=pixelAspect;
			Scale=scale;
		}
	}
}
