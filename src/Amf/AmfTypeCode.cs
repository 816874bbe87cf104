/*
 * Lists AMF0 type markers as byte values counted from zero, so Number is 0 and Amf3Data is 17.
 */
namespace Amf {
    public enum AmfTypeCode : byte {
        Number,
        Boolean,
        String,
        Object,
        MovieClip,
        Null,
        Undefined,
        Reference,
        MixedArray,
        EndOfObject,
        Array,
        Date,
        LongString,
        Unsupported,
        Recordset,
        Xml,
        TypedObject,
        Amf3Data
    }
}
