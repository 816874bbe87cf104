/*
 * Builds one remoting call and routes its reply. The constructor fixes the call's target and a
 * response URI numbered per process. parsePostData serializes the static global headers plus one
 * body whose arguments are each sent in AMF3 encoding. parseResponse decodes the reply bytes and
 * raises successHandler or failHandler. The headers and the request counter are static, so every
 * request in the process shares them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Amf;

/// <summary>
/// One remoting call "service.method": the AMF0 message with the global headers and the arguments
/// (read from the parameters array when the request is sent), and the reply handed to
/// successHandler (an "/onResult" body) or failHandler (fault, unreadable reply, transport error).
/// </summary>
public class AMFRequest
{
    public delegate void OnSuccessResponseDelegate(object data);
    public delegate void OnFailResponseDelegate(object data);

    public event OnSuccessResponseDelegate successHandler;
    public event OnFailResponseDelegate failHandler;

    /// <summary>
    /// Copied into each message when parsePostData runs, so a header added later affects every
    /// later send but not earlier ones.
    /// </summary>
    private static List<AmfHeader> globalHeaders = new List<AmfHeader>();
    private static int requestCount;

    private string target;
    private string responseURI;
    private Amf3Array parameters;

    public AMFRequest(string service, string method, Amf3Array parameters)
    {
        target = service + "." + method;
        // Pre-increment makes the first request "/1" and the second "/2"; the reply body's target
        // is this URI plus a suffix such as "/onResult".
        responseURI = "/" + ++requestCount;
        this.parameters = parameters;
    }

    public static void addGlobalHeader(string name, bool mustUnderstand, object value)
    {
        // Removing by name first keeps at most one header per name, and the newest value wins.
        globalHeaders.RemoveAll(h => h.Name == name);
        globalHeaders.Add(new AmfHeader(name, mustUnderstand, value));
    }

    public byte[] parsePostData()
    {
        AmfMessage message = new AmfMessage();
        message.Headers.AddRange(globalHeaders);
        List<object> arguments = new List<object>();
        // parameters must be non-null here; only its dense part is sent, and associative entries
        // are not included.
        foreach (object argument in parameters.DenseArray)
        {
            // Wrapping makes AmfWriter emit each argument as an AMF3 value inside the AMF0 strict
            // array that the list itself becomes.
            arguments.Add(new Amf3Wrapper(argument));
        }
        message.Bodies.Add(new AmfBody(target, responseURI, arguments));
        MemoryStream stream = new MemoryStream();
        new AmfWriter(stream).WriteMessage(message);
        return stream.ToArray();
    }

    public string prepareURL()
    {
        return "";
    }

    public void parseResponse(byte[] bytes, string error)
    {
        // A null buffer means the transport failed; the caller's error text is passed on
        // unchanged.
        if (bytes == null)
        {
            Fail(error);
            return;
        }
        AmfBody answer = null;
        try
        {
            foreach (AmfBody body in new AmfReader(new MemoryStream(bytes)).ReadMessage().Bodies)
            {
                // The trailing slash keeps "/1" from matching "/12/onResult"; if several bodies
                // match, the last one wins.
                if (body.Target.StartsWith(responseURI + "/"))
                {
                    answer = body;
                }
            }
        }
        catch (Exception e)
        {
            Fail(target + ": unreadable reply: " + e.Message);
            return;
        }
        if (answer == null)
        {
            Fail(target + ": no reply");
        }
        else if (answer.Target.EndsWith("/onResult"))
        {
            if (successHandler != null)
            {
                successHandler(new AMFResponse(answer));
            }
        }
        else
        {
            // Any matching target not ending in "/onResult", such as a status reply, counts as a
            // failure and carries the decoded body.
            Fail(new AMFResponse(answer));
        }
    }

    /// <summary>
    /// With no subscriber, the failure is dropped silently.
    /// </summary>
    private void Fail(object data)
    {
        if (failHandler != null)
        {
            failHandler(data);
        }
    }
}
