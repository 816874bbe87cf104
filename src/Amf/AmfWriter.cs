/*
 * Encodes an AMF0 remoting envelope. WriteMessage writes the version, then each header and body,
 * with each value framed by WritePart. WritePart renders the value through a fresh AmfWriter, so
 * its byte length can precede it and its AMF3 tables start empty. WriteValue uses an AMF0 form
 * where one exists. Otherwise it emits the Amf3Data marker and passes the value to an Amf3Writer
 * on the same stream, created on first use.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Amf {
    /// <summary>
    /// Writes AMF0 messages and values. null, strings, booleans, numbers and lists (strict arrays)
    /// go as AMF0; any other value switches to AMF3, as does an Amf3Wrapper's content.
    /// </summary>
    public class AmfWriter {
        private readonly Stream stream;
        /// <summary>
        /// Created for the first AMF3 value and kept, so all AMF3 values inside one part share
        /// string and object references.
        /// </summary>
        private Amf3Writer amf3;

        public AmfWriter(Stream stream) {
            this.stream = stream;
        }

        public void WriteMessage(AmfMessage message) {
            WriteU16(message.Version);
            WriteU16(message.Headers.Count);
            foreach (AmfHeader header in message.Headers) {
                WriteUtf8(header.Name);
                stream.WriteByte((byte)(header.MustUnderstand ? 1 : 0));
                WritePart(header.Content);
            }
            WriteU16(message.Bodies.Count);
            foreach (AmfBody body in message.Bodies) {
                WriteUtf8(body.Target);
                WriteUtf8(body.Response);
                WritePart(body.Content);
            }
        }

        private void WritePart(object content) {
            MemoryStream part = new MemoryStream();
            new AmfWriter(part).WriteValue(content);
            // Buffering the value is what makes its 32-bit length known before the value bytes are
            // copied out.
            WriteU32((uint)part.Length);
            part.WriteTo(stream);
        }

        public void WriteValue(object value) {
            // Checked first, so a custom type can override every other branch.
            if (value is IAmfSerializable) {
                ((IAmfSerializable)value).Serialize(this);
            } else if (value == null) {
                stream.WriteByte((byte)AmfTypeCode.Null);
            } else if (value is bool) {
                stream.WriteByte((byte)AmfTypeCode.Boolean);
                stream.WriteByte((byte)((bool)value ? 1 : 0));
            } else if (value is string) {
                byte[] bytes = Encoding.UTF8.GetBytes((string)value);
                // A UTF-8 length above 0xFFFF does not fit the two-byte length field, so the
                // long-string form with a four-byte length is used.
                if (bytes.Length > 0xFFFF) {
                    stream.WriteByte((byte)AmfTypeCode.LongString);
                    WriteU32((uint)bytes.Length);
                } else {
                    stream.WriteByte((byte)AmfTypeCode.String);
                    WriteU16(bytes.Length);
                }
                stream.Write(bytes, 0, bytes.Length);
            } else if (value is int || value is double || value is float || value is long) {
                stream.WriteByte((byte)AmfTypeCode.Number);
                byte[] bytes = BitConverter.GetBytes(BitConverter.DoubleToInt64Bits(Convert.ToDouble(value)));
                if (BitConverter.IsLittleEndian) {
                    Array.Reverse(bytes);
                }
                stream.Write(bytes, 0, 8);
            } else if (value is IList) {
                IList list = (IList)value;
                stream.WriteByte((byte)AmfTypeCode.Array);
                WriteU32((uint)list.Count);
                foreach (object item in list) {
                    WriteValue(item);
                }
            } else {
                stream.WriteByte((byte)AmfTypeCode.Amf3Data);
                if (amf3 == null) {
                    amf3 = new Amf3Writer(stream);
                }
                // A wrapper is unwrapped so that its content, not the wrapper, is encoded; types
                // Amf3Writer does not handle throw there.
                amf3.WriteValue(value is Amf3Wrapper ? ((Amf3Wrapper)value).Content : value);
            }
        }

        private void WriteUtf8(string value) {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteU16(bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        private void WriteU16(int value) {
            // Big-endian order: the high byte is written first.
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        private void WriteU32(uint value) {
            WriteU16((int)(value >> 16));
            WriteU16((int)(value & 0xFFFF));
        }
    }
}
