using System.Collections.Generic;

namespace Amf {
    /// <summary>
    /// An AMF3 object: anonymous and dynamic when written; a typed object's sealed members read into
    /// the same properties. A missing key reads as null.
    /// </summary>
    public class Amf3Object {
        public Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object this[string key] {
            get {
                object value;
                Properties.TryGetValue(key, out value);
                return value;
            }
            set { Properties[key] = value; }
        }
    }
}
