/*
 * Decodes AMF3 values from a stream and keeps the three reference tables the format needs:
 * strings, complex values and object traits, each filled in the order items first appear.
 * ReadValue dispatches on the type byte. Each complex reader first reads a U29 header whose low
 * bit says whether an inline value or a table index follows. ReadByte, ReadBytes and ReadDouble
 * are internal so that AmfReader shares the same stream position and byte handling. The tables
 * last as long as the instance, so references resolve only against values read by that same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Amf {
    /// <summary>
    /// Reads AMF3 values: undefined and null as null, booleans, integers as int, doubles, strings,
    /// dates as UTC DateTime, XML as its string, arrays as Amf3Array, objects (anonymous or typed,
    /// dynamic or sealed) as Amf3Object, byte arrays as byte[].
    /// </summary>
    public class Amf3Reader {
        /// <summary>
        /// Member names and the dynamic flag of an object layout, stored once and reused when a
        /// later object refers to the layout by index.
        /// </summary>
        private class Traits {
            public string[] Members;
            public bool Dynamic;
        }

        private readonly Stream stream;
        private readonly List<string> strings = new List<string>();
        private readonly List<object> objects = new List<object>();
        private readonly List<Traits> traits = new List<Traits>();

        public Amf3Reader(Stream stream) {
            this.stream = stream;
        }

        public object ReadValue() {
            Amf3TypeCode type = (Amf3TypeCode)ReadByte();
            switch (type) {
                case Amf3TypeCode.Undefined:
                case Amf3TypeCode.Null:
                    return null;
                case Amf3TypeCode.False:
                    return false;
                case Amf3TypeCode.True:
                    return true;
                case Amf3TypeCode.Integer:
                    int n = ReadU29();
                    // Integers are 29-bit two's complement: 0x1FFFFFFF has bit 28 set and becomes
                    // 0x1FFFFFFF - 0x20000000 = -1, while 0x0FFFFFFF stays positive.
                    return (n & 0x10000000) != 0 ? n - 0x20000000 : n;
                case Amf3TypeCode.Number:
                    return ReadDouble();
                case Amf3TypeCode.String:
                    return ReadString();
                case Amf3TypeCode.LegacyXmlDocument:
                case Amf3TypeCode.Xml:
                case Amf3TypeCode.ByteArray:
                    return ReadBytesOrXml(type);
                case Amf3TypeCode.Date:
                    return ReadDate();
                case Amf3TypeCode.Array:
                    return ReadArray();
                case Amf3TypeCode.Object:
                    return ReadObject();
                default:
                    throw new NotSupportedException("AMF3 type " + (int)type);
            }
        }

        private object ReadBytesOrXml(Amf3TypeCode type) {
            int header = ReadU29();
            if ((header & 1) == 0) {
                return objects[header >> 1];
            }
            byte[] bytes = ReadBytes(header >> 1);
            // XML shares the byte-array layout and is decoded as UTF-8 text; both kinds go into
            // the object table so that later references return the same instance.
            object value = type == Amf3TypeCode.ByteArray ? (object)bytes : Encoding.UTF8.GetString(bytes);
            objects.Add(value);
            return value;
        }

        private object ReadDate() {
            int header = ReadU29();
            if ((header & 1) == 0) {
                return objects[header >> 1];
            }
            // The payload is milliseconds since 1970 as a double; DateTime.UnixEpoch is UTC, so
            // the result has UTC kind.
            object value = DateTime.UnixEpoch.AddMilliseconds(ReadDouble());
            objects.Add(value);
            return value;
        }

        private object ReadArray() {
            int header = ReadU29();
            if ((header & 1) == 0) {
                return objects[header >> 1];
            }
            Amf3Array array = new Amf3Array();
            // Registered before its elements are read, so an element that refers back to this
            // array resolves to it.
            objects.Add(array);
            // Associative pairs come first and end at an empty key; header >> 1 is then the dense
            // count, so header 7 means three dense elements.
            for (string key = ReadString(); key.Length > 0; key = ReadString()) {
                array.AssociativeArray[key] = ReadValue();
            }
            for (int i = header >> 1; i > 0; i--) {
                array.DenseArray.Add(ReadValue());
            }
            return array;
        }

        private object ReadObject() {
            int header = ReadU29();
            if ((header & 1) == 0) {
                return objects[header >> 1];
            }
            Traits t;
            // Bit 1 clear means the traits are a reference and header >> 2 indexes the traits
            // table. Otherwise bit 2 marks an externalizable object, bit 3 a dynamic one, and
            // header >> 4 is the sealed member count.
            if ((header & 2) == 0) {
                t = traits[header >> 2];
            } else {
                if ((header & 4) != 0) {
                    throw new NotSupportedException("AMF3 externalizable object " + ReadString());
                }
                t = new Traits();
                t.Dynamic = (header & 8) != 0;
                // The class name is read only to advance the stream, so typed and anonymous
                // objects both become Amf3Object.
                ReadString();
                t.Members = new string[header >> 4];
                for (int i = 0; i < t.Members.Length; i++) {
                    t.Members[i] = ReadString();
                }
                traits.Add(t);
            }
            Amf3Object obj = new Amf3Object();
            // Added before its members are read so that self-references resolve. Sealed values
            // arrive in trait order, then dynamic pairs follow until an empty key.
            objects.Add(obj);
            foreach (string member in t.Members) {
                obj[member] = ReadValue();
            }
            if (t.Dynamic) {
                for (string key = ReadString(); key.Length > 0; key = ReadString()) {
                    obj[key] = ReadValue();
                }
            }
            return obj;
        }

        private string ReadString() {
            int header = ReadU29();
            if ((header & 1) == 0) {
                return strings[header >> 1];
            }
            string value = Encoding.UTF8.GetString(ReadBytes(header >> 1));
            // Empty strings never enter the table, as in Amf3Writer, so the indices on both sides
            // stay aligned.
            if (value.Length > 0) {
                strings.Add(value);
            }
            return value;
        }

        internal double ReadDouble() {
            byte[] bytes = ReadBytes(8);
            // AMF doubles are big-endian; reversing the bytes on little-endian hosts gives
            // BitConverter its native order.
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            return BitConverter.ToDouble(bytes, 0);
        }

        /// <summary>
        /// Up to three bytes carry seven bits each, with the high bit as a continuation flag; a
        /// fourth byte contributes all eight bits. Example: 0x82 0x2C gives 2 &lt;&lt; 7 | 0x2C =
        /// 300.
        /// </summary>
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
            // End of data raises EndOfStreamException instead of returning -1, so truncated input
            // stops decoding.
            if (b < 0) {
                throw new EndOfStreamException();
            }
            return b;
        }

        internal byte[] ReadBytes(int count) {
            byte[] bytes = new byte[count];
            // ReadExactly throws if the stream ends before count bytes are available.
            stream.ReadExactly(bytes, 0, count);
            return bytes;
        }
    }
}
