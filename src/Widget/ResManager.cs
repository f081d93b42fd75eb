using System;
using System.Resources;

namespace Sony.RaldaVo.TextGen.Widget
{
	public static class ResManager
	{
		public static string GetDisplayString (Type type, string key)
		{
			ResourceManager strings=new ResourceManager("Sony.RaldaVo.TextGen.Strings",type.Assembly);
			// the key itself where no display text is found
			return strings.GetString(key) ?? key;
		}
	}
}
