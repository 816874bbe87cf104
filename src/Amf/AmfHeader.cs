namespace Amf {
    /// <summary>
    /// A header of an AMF0 message.
    /// </summary>
    public class AmfHeader {
        public string Name;
        public bool MustUnderstand;
        public object Content;

        public AmfHeader(string name, bool mustUnderstand, object content) {
            Name = name;
            MustUnderstand = mustUnderstand;
            Content = content;
        }
    }
}
