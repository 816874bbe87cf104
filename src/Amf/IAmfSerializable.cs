/*
 * Lets a type write itself out through a given AmfWriter.
 */
namespace Amf {
    public interface IAmfSerializable {
        void Serialize(AmfWriter writer);
    }
}
