using System.Collections.Generic;

namespace Amf {
    /// <summary>
    /// An AMF3 array: a dense part and an associative part.
    /// </summary>
    public class Amf3Array {
        public List<object> DenseArray = new List<object>();
        public Dictionary<string, object> AssociativeArray = new Dictionary<string, object>();

        public void Add(string key, object value) {
            AssociativeArray[key] = value;
        }
    }
}
