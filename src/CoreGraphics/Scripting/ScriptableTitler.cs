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
			if (index<0 || index>=BlockCount)
				return null;
			return new ScriptableTextBlock(this,titler.Blocks[index]);
		}

		internal void OnModified ()
		{
			if (Modified!=null)
				Modified();
		}
	}

	public class ScriptableTextBlock
	{
		private ScriptableTitler titler;
		private TextBlock block;

		internal ScriptableTextBlock (ScriptableTitler titler, TextBlock block)
		{
			this.titler=titler;
			this.block=block;
		}

		public string Text
		{
			get { return block.Text; }
		}

		public void ReplaceSubstring (int start, int length, string text)
		{
			block.Text=block.Text.Remove(start,length).Insert(start,text);
			titler.OnModified();
		}
	}
}
