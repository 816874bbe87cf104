using Amf;

/// <summary>
/// The body of a reply that answers an AMFRequest.
/// </summary>
public class AMFResponse
{
    public AmfBody body;

    public AMFResponse(AmfBody body)
    {
        this.body = body;
    }
}
