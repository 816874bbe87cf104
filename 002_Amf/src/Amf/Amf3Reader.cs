using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Amf {
    /// <summary>
    /// Reads the AMF3 values Amf3Writer writes: null, booleans, integers as int, doubles, strings,
    /// arrays as Amf3Array and anonymous dynamic objects as Amf3Object.
    /// </summary>
    public class Amf3Reader {
        private readonly Stream stream;
        private readonly List<string> strings = new List<string>();

        public Amf3Reader(Stream stream) {
            this.stream = stream;
        }

        public object ReadValue() {
            Amf3TypeCode type = (Amf3TypeCode)ReadByte();
            switch (type) {
                case Amf3TypeCode.Null:
                    return null;
                case Amf3TypeCode.False:
                    return false;
                case Amf3TypeCode.True:
                    return true;
                case Amf3TypeCode.Integer:
                    int n = ReadU29();
                    return (n & 0x10000000) != 0 ? n - 0x20000000 : n;
                case Amf3TypeCode.Number:
                    return ReadDouble();
                case Amf3TypeCode.String:
                    return ReadString();
                case Amf3TypeCode.Array:
                    return ReadArray();
                case Amf3TypeCode.Object:
                    return ReadObject();
                default:
                    throw new NotSupportedException("AMF3 type " + (int)type);
            }
        }

        private object ReadArray() {
            int header = ReadU29();
            Amf3Array array = new Amf3Array();
            for (string key = ReadString(); key.Length > 0; key = ReadString()) {
                array.AssociativeArray[key] = ReadValue();
            }
            for (int i = header >> 1; i > 0; i--) {
                array.DenseArray.Add(ReadValue());
            }
            return array;
        }

        private object ReadObject() {
            if ((ReadU29() & 2) != 0) {
                ReadString();
            }
            Amf3Object obj = new Amf3Object();
            for (string key = ReadString(); key.Length > 0; key = ReadString()) {
                obj[key] = ReadValue();
            }
            return obj;
        }

        private string ReadString() {
            int header = ReadU29();
            if ((header & 1) == 0) {
                return strings[header >> 1];
            }
            string value = Encoding.UTF8.GetString(ReadBytes(header >> 1));
            if (value.Length > 0) {
                strings.Add(value);
            }
            return value;
        }

        private double ReadDouble() {
            byte[] bytes = ReadBytes(8);
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            return BitConverter.ToDouble(bytes, 0);
        }

        private int ReadU29() {
            int value = 0;
            for (int i = 0; i < 3; i++) {
                int b = ReadByte();
                value = value << 7 | b & 0x7F;
                if ((b & 0x80) == 0) {
                    return value;
                }
            }
            return value << 8 | ReadByte();
        }

        internal int ReadByte() {
            int b = stream.ReadByte();
            if (b < 0) {
                throw new EndOfStreamException();
            }
            return b;
        }

        internal byte[] ReadBytes(int count) {
            byte[] bytes = new byte[count];
            stream.ReadExactly(bytes, 0, count);
            return bytes;
        }
    }
}
