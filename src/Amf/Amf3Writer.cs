/*
 * Encodes values in AMF3 and mirrors Amf3Reader's tables. It keeps a string table keyed by text,
 * an identity-keyed table for arrays and objects, and one traits entry shared by every Amf3Object.
 * WriteValue picks the encoding by runtime type, and the array and object writers recurse back
 * into it for their contents. All tables last as long as the instance, so a value written a second
 * time through the same writer becomes a short reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Amf {
    /// <summary>
    /// Writes AMF3 values with string, object and traits references. int-like values inside the
    /// 29-bit range go as integers, other numbers as doubles; a List or object[] goes as a dense array.
    /// </summary>
    public class Amf3Writer {
        private readonly Stream stream;
        private readonly Dictionary<string, int> strings = new Dictionary<string, int>();
        /// <summary>
        /// Identity comparison means two distinct but equal objects are each written in full; only
        /// the same instance becomes a reference.
        /// </summary>
        private readonly Dictionary<object, int> objects = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// Stays -1 until the first Amf3Object is written, then holds the traits-table index of the
        /// shared anonymous dynamic layout.
        /// </summary>
        private int anonymousTraits = -1;
        private int traitsCount;

        public Amf3Writer(Stream stream) {
            this.stream = stream;
        }

        public void WriteValue(object value) {
            // Checked first, so a type implementing the interface controls its own encoding even
            // if it is also a list or a number.
            if (value is IAmf3Serializable) {
                ((IAmf3Serializable)value).Serialize(this);
            } else if (value == null) {
                stream.WriteByte((byte)Amf3TypeCode.Null);
            } else if (value is bool) {
                stream.WriteByte((byte)((bool)value ? Amf3TypeCode.True : Amf3TypeCode.False));
            } else if (value is string) {
                stream.WriteByte((byte)Amf3TypeCode.String);
                WriteString((string)value);
            } else if (value is int || value is short || value is byte || value is sbyte || value is ushort
                       || value is uint || value is long) {
                long n = Convert.ToInt64(value);
                // The integer form covers -0x10000000 through 0x0FFFFFFF, and masking to 29 bits
                // encodes -1 as 0x1FFFFFFF. A long such as 0x10000000 falls outside this range and
                // is written as a double.
                if (n >= -0x10000000 && n <= 0x0FFFFFFF) {
                    stream.WriteByte((byte)Amf3TypeCode.Integer);
                    WriteU29((int)n & 0x1FFFFFFF);
                } else {
                    WriteDouble(n);
                }
            } else if (value is double || value is float || value is decimal) {
                WriteDouble(Convert.ToDouble(value));
            } else if (value is Amf3Array) {
                Amf3Array array = (Amf3Array)value;
                WriteArray(array, array.DenseArray, array.AssociativeArray);
            } else if (value is IList) {
                WriteArray(value, (IList)value, null);
            } else if (value is Amf3Object) {
                WriteObject((Amf3Object)value);
            } else {
                throw new NotSupportedException("AMF3 cannot write " + value.GetType());
            }
        }

        private void WriteDouble(double value) {
            stream.WriteByte((byte)Amf3TypeCode.Number);
            byte[] bytes = BitConverter.GetBytes(BitConverter.DoubleToInt64Bits(value));
            if (BitConverter.IsLittleEndian) {
                Array.Reverse(bytes);
            }
            stream.Write(bytes, 0, 8);
        }

        private bool WriteReference(object value) {
            int index;
            if (objects.TryGetValue(value, out index)) {
                WriteU29(index << 1);
                return true;
            }
            // The value is registered before its contents are written, so a cycle back to it is
            // written as a reference instead of recursing without end.
            objects[value] = objects.Count;
            return false;
        }

        private void WriteArray(object value, IList dense, Dictionary<string, object> associative) {
            stream.WriteByte((byte)Amf3TypeCode.Array);
            if (WriteReference(value)) {
                return;
            }
            // Low bit 1 marks an inline array, so three dense elements give 3 << 1 | 1 = 7. The
            // associative part comes first and is closed by an empty string even when it is
            // absent.
            WriteU29(dense.Count << 1 | 1);
            if (associative != null) {
                foreach (KeyValuePair<string, object> pair in associative) {
                    WriteString(pair.Key);
                    WriteValue(pair.Value);
                }
            }
            WriteString("");
            foreach (object item in dense) {
                WriteValue(item);
            }
        }

        private void WriteObject(Amf3Object value) {
            stream.WriteByte((byte)Amf3TypeCode.Object);
            if (WriteReference(value)) {
                return;
            }
            if (anonymousTraits >= 0) {
                // Low bits 01 mean an inline object with referenced traits, so the layout at index
                // 0 is written as 0x01.
                WriteU29(anonymousTraits << 2 | 1);
            } else {
                anonymousTraits = traitsCount++;
                // 0x0B sets the inline-object, inline-traits and dynamic bits with zero sealed
                // members. An empty class name follows, so every property goes as a dynamic pair.
                WriteU29(0x0B);
                WriteString("");
            }
            foreach (KeyValuePair<string, object> pair in value.Properties) {
                WriteString(pair.Key);
                WriteValue(pair.Value);
            }
            WriteString("");
        }

        private void WriteString(string value) {
            int index;
            // The empty string is always sent inline and never enters the table, which keeps the
            // indices aligned with Amf3Reader.
            if (value.Length > 0 && strings.TryGetValue(value, out index)) {
                WriteU29(index << 1);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteU29(bytes.Length << 1 | 1);
            stream.Write(bytes, 0, bytes.Length);
            if (value.Length > 0) {
                strings[value] = strings.Count;
            }
        }

        /// <summary>
        /// The value must be non-negative and below 2^29. Example: 300 is under 0x4000 and goes as
        /// 0x82 0x2C; the four-byte form puts all eight low bits in the last byte.
        /// </summary>
        private void WriteU29(int value) {
            if (value < 0x80) {
                stream.WriteByte((byte)value);
            } else if (value < 0x4000) {
                stream.WriteByte((byte)(value >> 7 | 0x80));
                stream.WriteByte((byte)(value & 0x7F));
            } else if (value < 0x200000) {
                stream.WriteByte((byte)(value >> 14 | 0x80));
                stream.WriteByte((byte)(value >> 7 & 0x7F | 0x80));
                stream.WriteByte((byte)(value & 0x7F));
            } else {
                stream.WriteByte((byte)(value >> 22 | 0x80));
                stream.WriteByte((byte)(value >> 15 & 0x7F | 0x80));
                stream.WriteByte((byte)(value >> 8 & 0x7F | 0x80));
                stream.WriteByte((byte)value);
            }
        }
    }
}
