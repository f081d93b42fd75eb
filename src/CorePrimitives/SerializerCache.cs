/*
 * Keeps one XmlSerializer per type, since building one is costly, and shares it for all
 * serializing and deserializing through this class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Sony.RaldaVo.TextGen.CorePrimitives
{
	public static class SerializerCache
	{
		private static Dictionary<Type,XmlSerializer> serializers=new Dictionary<Type,XmlSerializer>();

		private static XmlSerializer Get (Type type)
		{
			// The lock lets several threads share the dictionary.
			lock (serializers) {
				XmlSerializer serializer;
				if (!serializers.TryGetValue(type,out serializer)) {
					serializer=new XmlSerializer(type);
					serializers[type]=serializer;
				}
				return serializer;
			}
		}

		public static void Serialize (object obj, Stream stream)
		{
			// The serializer is chosen by the object's runtime type, not its declared type.
			Get(obj.GetType()).Serialize(stream,obj);
		}

		public static object Deserialize (Stream stream, bool closeStream, Type type)
		{
			// With closeStream set, the stream is closed even when deserialization throws.
			try {
				return Get(type).Deserialize(stream);
			}
			finally {
				if (closeStream)
					stream.Close();
			}
		}
	}
}
