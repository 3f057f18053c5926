using System;
using System.Text;

namespace App.Core
{
    /// <summary>
    /// Fixed-layout byte records: little-endian numbers and strings in fixed-width, zero-padded
    /// UTF-8 fields.
    /// </summary>
    public static class ByteArrays
    {
        public class BinaryRecordReader
        {
            private readonly byte[] data;
            private int position;
            private bool ok;

            public BinaryRecordReader(byte[] data)
            {
                this.data = data;
                ok = data != null;
            }

            public bool IsOk() => ok;

            /// <summary>True when every read succeeded and the whole record was read.</summary>
            public bool EndRead() => ok && position == data.Length;

            private int Take(int count)
            {
                if (!ok || count < 0 || position + count > data.Length)
                {
                    ok = false;
                    return -1;
                }
                int start = position;
                position += count;
                return start;
            }

            public byte[] ReadBytes(int count)
            {
                int start = Take(count);
                return start < 0 ? null : data.AsSpan(start, count).ToArray();
            }

            public byte ReadValue()
            {
                int start = Take(1);
                return start < 0 ? (byte)0 : data[start];
            }

            public sbyte ReadSByte() => (sbyte)ReadValue();

            public bool ReadBool() => ReadValue() != 0;

            public ushort ReadUShort()
            {
                int start = Take(2);
                return start < 0 ? (ushort)0 : BitConverter.ToUInt16(data, start);
            }

            public int ReadInt()
            {
                int start = Take(4);
                return start < 0 ? 0 : BitConverter.ToInt32(data, start);
            }

            public string ReadString(int width)
            {
                int start = Take(width);
                if (start < 0) return null;
                int length = Array.IndexOf(data, (byte)0, start, width);
                return Encoding.UTF8.GetString(data, start, (length < 0 ? start + width : length) - start);
            }

            public CalendarDate ReadDate() => new CalendarDate(ReadInt(), ReadSByte(), ReadSByte());
        }

        public class BinaryRecordWriter
        {
            private readonly byte[] data;
            private int position;
            private bool ok = true;

            public BinaryRecordWriter(int size)
            {
                data = new byte[size];
            }

            public bool IsOk() => ok;

            public byte[] ToArray() => ok ? (byte[])data.Clone() : null;

            private bool Put(ReadOnlySpan<byte> bytes, int width)
            {
                if (!ok || position + width > data.Length)
                {
                    ok = false;
                    return false;
                }
                bytes.Slice(0, Math.Min(bytes.Length, width)).CopyTo(data.AsSpan(position));
                position += width;
                return true;
            }

            public bool WriteUShort(ushort value) => Put(BitConverter.GetBytes(value), 2);

            public bool WriteString(string value, int width) => Put(Encoding.UTF8.GetBytes(value ?? ""), width);
        }
    }
}
