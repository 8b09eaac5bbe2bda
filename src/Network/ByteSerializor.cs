/*
 * Recursively turns an object into a self-describing byte stream and back. ObjectToByteArray hands
 * the root to Write, which emits each value's assembly-qualified type name and then the value.
 * Primitives and strings are written directly, dictionaries and lists as a count plus their
 * entries, and other objects as their fields. ByteArrayToObject runs Read, which must consume
 * exactly what Write produced, in the same order, and rebuilds each value from the type name it
 * finds.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Network
{
	/// <summary>
	/// Turns a [Serializable] object, such as a QuaderiaData packet, into bytes for the wire and back:
	/// every field of the object and of everything it holds, each value preceded by its type.
	/// Shared references arrive as separate copies; cycles are not supported.
	/// </summary>
	public static class ByteSerializor
	{
		/// <summary>
		/// DeclaredOnly, together with the walk up BaseType, visits each field once, including
		/// private fields of base classes. GetFields alone would not return those.
		/// </summary>
		private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static byte[] ObjectToByteArray(object obj)
		{
			using (var stream = new MemoryStream())
			{
				// Disposing the writer flushes it before the bytes are copied. ToArray still works
				// after the MemoryStream is closed.
				using (var writer = new BinaryWriter(stream)) Write(writer, obj);
				return stream.ToArray();
			}
		}

		public static T ByteArrayToObject<T>(byte[] bytes)
		{
			// The cast throws if the stored root is not a T. Any bytes left after the root are
			// ignored.
			using (var reader = new BinaryReader(new MemoryStream(bytes))) return (T) Read(reader);
		}

		private static void Write(BinaryWriter writer, object value)
		{
			if (value == null)
			{
				// An empty type name marks null, and Read returns null as soon as it sees one.
				writer.Write("");
				return;
			}

			var type = value.GetType();
			CheckSerializable(type);
			writer.Write(type.AssemblyQualifiedName);

			// GetTypeCode of an enum gives its underlying type's code, so enums are written as
			// plain numbers, and Read turns them back through Enumerate.
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: writer.Write(Convert.ToBoolean(value)); return;
				case TypeCode.Char: writer.Write(Convert.ToChar(value)); return;
				case TypeCode.SByte: writer.Write(Convert.ToSByte(value)); return;
				case TypeCode.Byte: writer.Write(Convert.ToByte(value)); return;
				case TypeCode.Int16: writer.Write(Convert.ToInt16(value)); return;
				case TypeCode.UInt16: writer.Write(Convert.ToUInt16(value)); return;
				case TypeCode.Int32: writer.Write(Convert.ToInt32(value)); return;
				case TypeCode.UInt32: writer.Write(Convert.ToUInt32(value)); return;
				case TypeCode.Int64: writer.Write(Convert.ToInt64(value)); return;
				case TypeCode.UInt64: writer.Write(Convert.ToUInt64(value)); return;
				case TypeCode.Single: writer.Write(Convert.ToSingle(value)); return;
				case TypeCode.Double: writer.Write(Convert.ToDouble(value)); return;
				case TypeCode.Decimal: writer.Write(Convert.ToDecimal(value)); return;
				case TypeCode.String: writer.Write((string) value); return;
			}

			// Dictionaries are tested first. Arrays fall into the IList branch here, but Read
			// treats them apart because Activator cannot create an array.
			if (value is IDictionary dictionary)
			{
				writer.Write(dictionary.Count);
				foreach (DictionaryEntry entry in dictionary)
				{
					Write(writer, entry.Key);
					Write(writer, entry.Value);
				}
			}
			else if (value is IList list)
			{
				writer.Write(list.Count);
				foreach (var item in list) Write(writer, item);
			}
			else
			{
				// The most derived type's fields come first, then each base's. Read walks the same
				// loop, so the two orders match.
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (var field in t.GetFields(InstanceFields))
						if ((field.Attributes & FieldAttributes.NotSerialized) == 0) Write(writer, field.GetValue(value));
			}
		}

		private static object Read(BinaryReader reader)
		{
			var typeName = reader.ReadString();
			if (typeName.Length == 0) return null;

			// Throws if the named type cannot be loaded on the reading side.
			var type = Type.GetType(typeName, true);
			CheckSerializable(type);

			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return Enumerate(type, reader.ReadBoolean());
				case TypeCode.Char: return reader.ReadChar();
				case TypeCode.SByte: return Enumerate(type, reader.ReadSByte());
				case TypeCode.Byte: return Enumerate(type, reader.ReadByte());
				case TypeCode.Int16: return Enumerate(type, reader.ReadInt16());
				case TypeCode.UInt16: return Enumerate(type, reader.ReadUInt16());
				case TypeCode.Int32: return Enumerate(type, reader.ReadInt32());
				case TypeCode.UInt32: return Enumerate(type, reader.ReadUInt32());
				case TypeCode.Int64: return Enumerate(type, reader.ReadInt64());
				case TypeCode.UInt64: return Enumerate(type, reader.ReadUInt64());
				case TypeCode.Single: return reader.ReadSingle();
				case TypeCode.Double: return reader.ReadDouble();
				case TypeCode.Decimal: return reader.ReadDecimal();
				case TypeCode.String: return reader.ReadString();
			}

			if (typeof(IDictionary).IsAssignableFrom(type))
			{
				var dictionary = (IDictionary) Activator.CreateInstance(type);
				// Arguments are evaluated left to right, so the key is read before the value, as
				// written. A duplicate key makes Add throw.
				for (var count = reader.ReadInt32(); count > 0; count--) dictionary.Add(Read(reader), Read(reader));
				return dictionary;
			}

			if (type.IsArray)
			{
				var array = Array.CreateInstance(type.GetElementType(), reader.ReadInt32());
				for (var i = 0; i < array.Length; i++) array.SetValue(Read(reader), i);
				return array;
			}

			if (typeof(IList).IsAssignableFrom(type))
			{
				// The list type needs a parameterless constructor for Activator to create it.
				var list = (IList) Activator.CreateInstance(type);
				for (var count = reader.ReadInt32(); count > 0; count--) list.Add(Read(reader));
				return list;
			}

			// No constructor or field initializer runs. NonSerialized fields therefore stay 0 or
			// null.
			var obj = RuntimeHelpers.GetUninitializedObject(type);
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var field in t.GetFields(InstanceFields))
					if ((field.Attributes & FieldAttributes.NotSerialized) == 0) field.SetValue(obj, Read(reader));
			return obj;
		}

		/// <summary>
		/// An enum travels as its underlying number.
		/// </summary>
		private static object Enumerate(Type type, object number)
		{
			// For example, an Int32 enum read as 2 becomes that enum's value 2; a plain int 2 is
			// returned unchanged.
			return type.IsEnum ? Enum.ToObject(type, number) : number;
		}

		private static void CheckSerializable(Type type)
		{
			// Enums and arrays pass without the flag. Each element or field value is checked again
			// when its own Write or Read runs.
			if ((type.Attributes & TypeAttributes.Serializable) == 0 && !type.IsEnum && !type.IsArray) throw new SerializationException(type + " is not marked as serializable.");
		}
	}
}
