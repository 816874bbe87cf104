namespace Amf {
    /// <summary>
    /// A value that an AMF0 stream carries in AMF3 encoding (after the AMF0 Amf3Data marker).
    /// </summary>
    public class Amf3Wrapper {
        public object Content;

        public Amf3Wrapper(object content) {
            Content = content;
        }
    }
}
