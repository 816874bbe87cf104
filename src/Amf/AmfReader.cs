/*
 * Decodes an AMF0 remoting envelope and its values. ReadMessage reads the version and the header
 * and body tables. It hands each value to a fresh AmfReader, so the AMF0 and AMF3 reference tables
 * start empty for every header and body, which is how AmfWriter produces them. Primitive reads go
 * through the Amf3Reader built on the same stream, so both formats advance one shared position,
 * and an Amf3Data marker switches into AMF3 for one value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Amf {
    /// <summary>
    /// Reads AMF0 messages and values: numbers as double, booleans, strings, anonymous and typed
    /// objects as Amf3Object, ECMA arrays as Amf3Array (associative), strict arrays as List,
    /// dates as UTC DateTime, and an AMF3 value as an Amf3Wrapper around it.
    /// </summary>
    public class AmfReader {
        private readonly Stream stream;
        private readonly List<object> objects = new List<object>();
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
                // The part length is read and ignored; the value itself decides how many bytes are
                // consumed.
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
                case AmfTypeCode.Number:
                    return amf3.ReadDouble();
                case AmfTypeCode.Boolean:
                    return amf3.ReadByte() != 0;
                case AmfTypeCode.String:
                    return ReadUtf8(ReadU16());
                case AmfTypeCode.LongString:
                case AmfTypeCode.Xml:
                    return ReadUtf8((int)ReadU32());
                case AmfTypeCode.Null:
                case AmfTypeCode.Undefined:
                    return null;
                case AmfTypeCode.Reference:
                    // The index counts complex values in the order they were first read within
                    // this part: objects, typed objects, ECMA arrays and strict arrays.
                    return objects[ReadU16()];
                case AmfTypeCode.TypedObject:
                    // The class name is skipped, so typed objects decode as a plain Amf3Object.
                    ReadUtf8(ReadU16());
                    return ReadProperties(new Amf3Object());
                case AmfTypeCode.Object:
                    return ReadProperties(new Amf3Object());
                case AmfTypeCode.MixedArray:
                    // The declared entry count is ignored; entries are read until the empty key.
                    ReadU32();
                    return ReadProperties(new Amf3Array());
                case AmfTypeCode.Array:
                    List<object> list = new List<object>();
                    // Registered before its elements, so a nested reference to this list resolves.
                    objects.Add(list);
                    for (long n = ReadU32(); n > 0; n--) {
                        list.Add(ReadValue());
                    }
                    return list;
                case AmfTypeCode.Date:
                    double ms = amf3.ReadDouble();
                    // The time-zone field is read and dropped, and the date is built in UTC.
                    ReadU16();
                    return DateTime.UnixEpoch.AddMilliseconds(ms);
                case AmfTypeCode.Amf3Data:
                    // All AMF3 values in one part share this reader's tables, so an AMF3 reference
                    // may point into an earlier Amf3Data value.
                    return new Amf3Wrapper(amf3.ReadValue());
                default:
                    throw new NotSupportedException("AMF0 type " + (int)type);
            }
        }

        private object ReadProperties(object target) {
            // Registered before the properties are read, so a property that refers back to the
            // container resolves.
            objects.Add(target);
            Amf3Object amfObject = target as Amf3Object;
            for (string key = ReadUtf8(ReadU16()); key.Length > 0; key = ReadUtf8(ReadU16())) {
                object value = ReadValue();
                if (amfObject != null) {
                    amfObject[key] = value;
                } else {
                    ((Amf3Array)target).Add(key, value);
                }
            }
            // After the empty key comes the object-end marker byte, which is consumed without
            // checking.
            amf3.ReadByte();
            return target;
        }

        private string ReadUtf8(int length) {
            return Encoding.UTF8.GetString(amf3.ReadBytes(length));
        }

        private int ReadU16() {
            // C# evaluates operands left to right, so the first byte read is the high byte: 0x01
            // 0x02 gives 258.
            return amf3.ReadByte() << 8 | amf3.ReadByte();
        }

        private uint ReadU32() {
            return (uint)ReadU16() << 16 | (uint)ReadU16();
        }
    }
}
