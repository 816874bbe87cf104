namespace Amf {
    /// <summary>
    /// A body of an AMF0 message: the target ("Service.method" or "/1/onResult"), the response URI
    /// and the value.
    /// </summary>
    public class AmfBody {
        public string Target;
        public string Response;
        public object Content;

        public AmfBody(string target, string response, object content) {
            Target = target;
            Response = response;
            Content = content;
        }
    }
}
