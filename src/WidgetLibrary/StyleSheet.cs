/*
 * A Skin is one set of font, row height and colours for an editor. A StyleSheet is the list of
 * skins read from an embedded XML resource and searched by skin name and editor type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

using Sony.RaldaVo.TextGen.CorePrimitives;

namespace Sony.RaldaVo.TextGen.WidgetLibrary
{
	//	The skins of the editors, read from an XML file embedded beside the editor's type
	public class Skin
	{
		[XmlAttribute] public string Name;
		[XmlAttribute] public string Editor;
		[XmlAttribute] public string FontName;
		[XmlAttribute] public float FontSize;
		[XmlAttribute] public int RowHeight;
		[XmlAttribute] public string Fore;	// colours, as HTML
		[XmlAttribute] public string Back;
		[XmlAttribute] public string Accent;
		/// <summary>
		/// Built on first use of Font and then cached.
		/// </summary>
		private Font font;

		[XmlIgnore]
		public Font Font
		{
			get {
				if (font==null)
					font=new Font(FontName,FontSize);
				return font;
			}
		}

		/// <summary>
		/// Dropping the cached font makes the next read use the current FontName and FontSize.
		/// </summary>
		public void ApplyLayoutChange ()
		{
			font=null;
		}
	}

	public class StyleSheet
	{
		public List<Skin> Skins=new List<Skin>();

		public static StyleSheet Deserialize (Type type, string name)
		{
			// The resource name is taken relative to the type's namespace.
			return (StyleSheet)SerializerCache.Deserialize(type.Assembly.GetManifestResourceStream(type,name),true,typeof(StyleSheet));
		}

		/// <summary>
		/// Returns the first skin matching both the name and the editor type's short name, or else
		/// parent.
		/// </summary>
		public Skin GetSkin (Skin parent, Type type, string name)
		{
			foreach (Skin skin in Skins)
				if (skin.Name==name && skin.Editor==type.Name)
					return skin;
			return parent;
		}
	}
}
