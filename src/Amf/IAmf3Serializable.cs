/*
 * Lets a type write itself out through a given Amf3Writer.
 */
namespace Amf {
    public interface IAmf3Serializable {
        void Serialize(Amf3Writer writer);
    }
}
