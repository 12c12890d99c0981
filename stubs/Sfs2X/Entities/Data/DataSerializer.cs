// Part of the SmartFox 2X client stand-in: the byte form of SFSObject and SFSArray. Each value is a
// type code followed by its data, numbers big-endian, strings as UTF-8 with an int length, so every
// type the game puts (bool, byte, short, int, long, float, double, string, byte array, string array,
// nested object and array, null) reads back as the same type and value.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	internal static class DataSerializer
	{
		private const byte NULL = 0;
		private const byte BOOL = 1;
		private const byte BYTE = 2;
		private const byte SHORT = 3;
		private const byte INT = 4;
		private const byte LONG = 5;
		private const byte FLOAT = 6;
		private const byte DOUBLE = 7;
		private const byte UTF_STRING = 8;
		private const byte BYTE_ARRAY = 10;
		private const byte UTF_STRING_ARRAY = 16;
		private const byte SFS_ARRAY = 17;
		private const byte SFS_OBJECT = 18;

		private const int MaxDepth = 64;

		#region Writing
		public static byte[] WriteObject(SFSObject obj)
		{
			MemoryStream stream = new MemoryStream();
			WriteValue(stream, obj, 0);
			return stream.ToArray();
		}

		private static void WriteValue(MemoryStream s, object val, int depth)
		{
			if (depth > MaxDepth)
			{
				throw new InvalidOperationException("SFSObject nested too deep (or containing itself)");
			}
			Span<byte> buf = stackalloc byte[8];
			switch (val)
			{
				case null:
					s.WriteByte(NULL);
					break;
				case bool b:
					s.WriteByte(BOOL);
					s.WriteByte(b ? (byte)1 : (byte)0);
					break;
				case byte b:
					s.WriteByte(BYTE);
					s.WriteByte(b);
					break;
				case short v:
					s.WriteByte(SHORT);
					BinaryPrimitives.WriteInt16BigEndian(buf, v);
					s.Write(buf.Slice(0, 2));
					break;
				case int v:
					s.WriteByte(INT);
					WriteInt(s, v);
					break;
				case long v:
					s.WriteByte(LONG);
					BinaryPrimitives.WriteInt64BigEndian(buf, v);
					s.Write(buf.Slice(0, 8));
					break;
				case float v:
					s.WriteByte(FLOAT);
					BinaryPrimitives.WriteSingleBigEndian(buf, v);
					s.Write(buf.Slice(0, 4));
					break;
				case double v:
					s.WriteByte(DOUBLE);
					BinaryPrimitives.WriteDoubleBigEndian(buf, v);
					s.Write(buf.Slice(0, 8));
					break;
				case string v:
					s.WriteByte(UTF_STRING);
					WriteString(s, v);
					break;
				case ByteArray v:
					s.WriteByte(BYTE_ARRAY);
					WriteInt(s, v.Bytes.Length);
					s.Write(v.Bytes, 0, v.Bytes.Length);
					break;
				case string[] v:
					s.WriteByte(UTF_STRING_ARRAY);
					WriteInt(s, v.Length);
					foreach (string item in v)
					{
						WriteString(s, item);
					}
					break;
				case SFSArray v:
					s.WriteByte(SFS_ARRAY);
					WriteInt(s, v.Size());
					for (int i = 0; i < v.Size(); i++)
					{
						WriteValue(s, v.GetElementAt(i), depth + 1);
					}
					break;
				case SFSObject v:
					s.WriteByte(SFS_OBJECT);
					WriteInt(s, v.Size());
					foreach (KeyValuePair<string, object> entry in v.Entries)
					{
						WriteString(s, entry.Key);
						WriteValue(s, entry.Value, depth + 1);
					}
					break;
				default:
					throw new InvalidOperationException("SFSObject cannot hold a value of type " + val.GetType().Name);
			}
		}

		/// <summary>
		/// Every length and count here takes four bytes. The SmartFox 2X client's own byte form
		/// gives a string key or value a two-byte length, so these bytes only round-trip within
		/// this stub and do not match what the real client or server reads or writes.
		/// </summary>
		private static void WriteInt(MemoryStream s, int v)
		{
			Span<byte> buf = stackalloc byte[4];
			BinaryPrimitives.WriteInt32BigEndian(buf, v);
			s.Write(buf);
		}

		/// <summary>
		/// A null string is written with length -1.
		/// </summary>
		private static void WriteString(MemoryStream s, string v)
		{
			if (v == null)
			{
				WriteInt(s, -1);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(v);
			WriteInt(s, bytes.Length);
			s.Write(bytes, 0, bytes.Length);
		}
		#endregion

		#region Reading
		private class Reader
		{
			private readonly byte[] bytes;
			public int Position;

			public Reader(byte[] bytes)
			{
				this.bytes = bytes;
			}

			public bool AtEnd
			{
				get { return Position == bytes.Length; }
			}

			public ReadOnlySpan<byte> Take(int count)
			{
				if (count < 0 || count > bytes.Length - Position)
				{
					throw new InvalidDataException("SFSObject data is truncated or damaged");
				}
				ReadOnlySpan<byte> span = new ReadOnlySpan<byte>(bytes, Position, count);
				Position += count;
				return span;
			}

			public byte Byte()
			{
				return Take(1)[0];
			}

			public int Int()
			{
				return BinaryPrimitives.ReadInt32BigEndian(Take(4));
			}

			public string String()
			{
				int length = Int();
				if (length == -1)
				{
					return null;
				}
				return Encoding.UTF8.GetString(Take(length));
			}

			public int Count()
			{
				int count = Int();
				// Every element takes at least one byte, so a larger count cannot be genuine.
				if (count < 0 || count > bytes.Length - Position)
				{
					throw new InvalidDataException("SFSObject data is truncated or damaged");
				}
				return count;
			}
		}

		public static SFSObject ReadObject(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
			{
				throw new InvalidDataException("No SFSObject data");
			}
			Reader reader = new Reader(bytes);
			SFSObject obj = ReadValue(reader, 0) as SFSObject;
			if (obj == null)
			{
				throw new InvalidDataException("The data does not hold an SFSObject");
			}
			if (!reader.AtEnd)
			{
				throw new InvalidDataException("Unexpected bytes after the SFSObject data");
			}
			return obj;
		}

		private static object ReadValue(Reader r, int depth)
		{
			if (depth > MaxDepth)
			{
				throw new InvalidDataException("SFSObject data nested too deep");
			}
			byte type = r.Byte();
			switch (type)
			{
				case NULL:
					return null;
				case BOOL:
					return r.Byte() != 0;
				case BYTE:
					return r.Byte();
				case SHORT:
					return BinaryPrimitives.ReadInt16BigEndian(r.Take(2));
				case INT:
					return r.Int();
				case LONG:
					return BinaryPrimitives.ReadInt64BigEndian(r.Take(8));
				case FLOAT:
					return BinaryPrimitives.ReadSingleBigEndian(r.Take(4));
				case DOUBLE:
					return BinaryPrimitives.ReadDoubleBigEndian(r.Take(8));
				case UTF_STRING:
				{
					string v = r.String();
					if (v == null)
					{
						throw new InvalidDataException("SFSObject data is damaged");
					}
					return v;
				}
				case BYTE_ARRAY:
					return new ByteArray(r.Take(r.Count()).ToArray());
				case UTF_STRING_ARRAY:
				{
					string[] v = new string[r.Count()];
					for (int i = 0; i < v.Length; i++)
					{
						v[i] = r.String();
					}
					return v;
				}
				case SFS_ARRAY:
				{
					SFSArray v = new SFSArray();
					int count = r.Count();
					for (int i = 0; i < count; i++)
					{
						v.AddValue(ReadValue(r, depth + 1));
					}
					return v;
				}
				case SFS_OBJECT:
				{
					SFSObject v = new SFSObject();
					int count = r.Count();
					for (int i = 0; i < count; i++)
					{
						string key = r.String();
						if (key == null)
						{
							throw new InvalidDataException("SFSObject data is damaged");
						}
						v.PutValue(key, ReadValue(r, depth + 1));
					}
					return v;
				}
				default:
					throw new InvalidDataException("Unknown SFSObject value type " + type);
			}
		}
		#endregion

		#region Text dump
		/// <summary>
		/// A readable one-line form for logs, e.g. {u: "abc", m: (byte)1, g: {...}}.
		/// </summary>
		public static string Dump(object val)
		{
			StringBuilder sb = new StringBuilder();
			Dump(sb, val, 0);
			return sb.ToString();
		}

		private static void Dump(StringBuilder sb, object val, int depth)
		{
			if (depth > MaxDepth)
			{
				sb.Append("...");
				return;
			}
			switch (val)
			{
				case null:
					sb.Append("null");
					break;
				case string v:
					sb.Append('"').Append(v).Append('"');
					break;
				case bool v:
					sb.Append(v ? "true" : "false");
					break;
				case byte v:
					sb.Append("(byte)").Append(v);
					break;
				case short v:
					sb.Append("(short)").Append(v);
					break;
				case long v:
					sb.Append(v).Append('L');
					break;
				case float v:
					sb.Append(v.ToString(CultureInfo.InvariantCulture)).Append('f');
					break;
				case IFormattable v:
					sb.Append(v.ToString(null, CultureInfo.InvariantCulture));
					break;
				case ByteArray v:
					sb.Append("<").Append(v.Length).Append(" bytes>");
					break;
				case string[] v:
					sb.Append('[');
					for (int i = 0; i < v.Length; i++)
					{
						if (i > 0) sb.Append(", ");
						Dump(sb, v[i], depth + 1);
					}
					sb.Append(']');
					break;
				case SFSArray v:
					sb.Append('[');
					for (int i = 0; i < v.Size(); i++)
					{
						if (i > 0) sb.Append(", ");
						Dump(sb, v.GetElementAt(i), depth + 1);
					}
					sb.Append(']');
					break;
				case SFSObject v:
					sb.Append('{');
					bool first = true;
					foreach (KeyValuePair<string, object> entry in v.Entries)
					{
						if (!first) sb.Append(", ");
						first = false;
						sb.Append(entry.Key).Append(": ");
						Dump(sb, entry.Value, depth + 1);
					}
					sb.Append('}');
					break;
				default:
					sb.Append(val);
					break;
			}
		}
		#endregion
	}
}
