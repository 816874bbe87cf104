namespace Amf {
    /// <summary>
    /// Looks a key up in a decoded value: an Amf3Object's property or an Amf3Array's associative
    /// entry, after unwrapping Amf3Wrapper. Null when absent.
    /// </summary>
    public static class Resolver {
        public static object Resolve(object root, string key) {
            while (root is Amf3Wrapper) {
                root = ((Amf3Wrapper)root).Content;
            }
            Amf3Object obj = root as Amf3Object;
            if (obj != null) {
                return obj[key];
            }
            Amf3Array array = root as Amf3Array;
            object value = null;
            if (array != null) {
                array.AssociativeArray.TryGetValue(key, out value);
            }
            return value;
        }
    }
}
