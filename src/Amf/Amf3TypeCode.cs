/*
 * Lists AMF3 type markers as byte values counted from zero, Undefined through ByteArray.
 */
namespace Amf {
    public enum Amf3TypeCode : byte {
        Undefined,
        Null,
        False,
        True,
        Integer,
        Number,
        String,
        LegacyXmlDocument,
        Date,
        Array,
        Object,
        Xml,
        ByteArray
    }
}
