/*
 * Exposes a Titler's blocks for scripting; every text change made through a block wrapper raises
 * the titler wrapper's Modified event.
 */
using System;

using Sony.RaldaVo.TextGen.CoreGraphics.FilterLibrary;

namespace Sony.RaldaVo.TextGen.CoreGraphics.Scripting
{
	public class ScriptableTitler
	{
		private Titler titler;
		public event Action Modified;

		public ScriptableTitler (Titler titler)
		{
			this.titler=titler;
		}

		public int BlockCount
		{
			get { return titler.Blocks.Length; }
		}

		public ScriptableTextBlock GetBlock (int index)
		{
			// An index out of range gives null rather than an exception.
			if (index<0 || index>=BlockCount)
				return null;
			// A new wrapper is made on each call, and its delegate reads Modified when it runs, so
			// handlers added later still fire.
			return new ScriptableTextBlock(titler.Blocks[index],delegate {
				if (Modified!=null)
					Modified();
			});
		}
	}

	public class ScriptableTextBlock
	{
		private TextBlock block;
		private Action modified;

		internal ScriptableTextBlock (TextBlock block, Action modified)
		{
			this.block=block;
			this.modified=modified;
		}

		public string Text
		{
			get { return block.Text; }
		}

		public void ReplaceSubstring (int start, int length, string text)
		{
			// For example, "Hello" with start 1, length 3 and "ipp" becomes "Hippo"; a range
			// outside the text throws before modified is called.
			block.Text=block.Text.Remove(start,length).Insert(start,text);
			modified();
		}
	}
}
