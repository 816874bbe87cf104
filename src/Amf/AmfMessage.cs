using System.Collections.Generic;

namespace Amf {
    /// <summary>
    /// An AMF0 remoting message (the envelope of a request or a reply).
    /// </summary>
    public class AmfMessage {
        public ushort Version = 3;
        public List<AmfHeader> Headers = new List<AmfHeader>();
        public List<AmfBody> Bodies = new List<AmfBody>();
    }
}
