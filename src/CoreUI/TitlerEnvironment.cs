/*
 * Stores and loads configuration objects as XML files in a TextGen folder under the user's
 * application-data folder.
 */
using System;
using System.IO;

using Sony.RaldaVo.TextGen.CorePrimitives;

namespace Sony.RaldaVo.TextGen.CoreUI
{
	//	The titler's configuration files, as XML in the user's application-data folder
	public static class TitlerEnvironment
	{
		private static string PathOf (string file)
		{
			return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),"TextGen"),file);
		}

		public static object LoadConfiguration (string file, Type type)
		{
			// A missing file gives null.
			if (!File.Exists(PathOf(file)))
				return null;
			// Passing true closes the file once it has been read.
			return SerializerCache.Deserialize(File.OpenRead(PathOf(file)),true,type);
		}

		public static void SaveConfiguration (string file, object configuration)
		{
			// The folder is created first, and File.Create replaces any existing file.
			Directory.CreateDirectory(Path.GetDirectoryName(PathOf(file)));
			using (Stream stream=File.Create(PathOf(file)))
				SerializerCache.Serialize(configuration,stream);
		}
	}
}
