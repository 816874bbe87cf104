using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Amf {
    /// <summary>
    /// Reads AMF0 messages and the values AmfWriter writes in them: strict arrays as List, and an
    /// AMF3 value as an Amf3Wrapper around it.
    /// </summary>
    public class AmfReader {
        private readonly Stream stream;
        private readonly Amf3Reader amf3;

        public AmfReader(Stream stream) {
            this.stream = stream;
            amf3 = new Amf3Reader(stream);
        }

        public AmfMessage ReadMessage() {
            AmfMessage message = new AmfMessage();
            message.Version = (ushort)ReadU16();
            for (int i = ReadU16(); i > 0; i--) {
                string name = ReadUtf8(ReadU16());
                bool mustUnderstand = amf3.ReadByte() != 0;
                ReadU32();
                message.Headers.Add(new AmfHeader(name, mustUnderstand, new AmfReader(stream).ReadValue()));
            }
            for (int i = ReadU16(); i > 0; i--) {
                string target = ReadUtf8(ReadU16());
                string response = ReadUtf8(ReadU16());
                ReadU32();
                message.Bodies.Add(new AmfBody(target, response, new AmfReader(stream).ReadValue()));
            }
            return message;
        }

        public object ReadValue() {
            AmfTypeCode type = (AmfTypeCode)amf3.ReadByte();
            switch (type) {
                case AmfTypeCode.Array:
                    List<object> list = new List<object>();
                    for (long n = ReadU32(); n > 0; n--) {
                        list.Add(ReadValue());
                    }
                    return list;
                case AmfTypeCode.Amf3Data:
                    return new Amf3Wrapper(amf3.ReadValue());
                default:
                    throw new NotSupportedException("AMF0 type " + (int)type);
            }
        }

        private string ReadUtf8(int length) {
            return Encoding.UTF8.GetString(amf3.ReadBytes(length));
        }

        private int ReadU16() {
            return amf3.ReadByte() << 8 | amf3.ReadByte();
        }

        private uint ReadU32() {
            return (uint)ReadU16() << 16 | (uint)ReadU16();
        }
    }
}
