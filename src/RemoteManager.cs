/*
 * Sends AMF requests over WWW to url plus the request's own path. It passes the reply bytes, or
 * the error text, back to the request, then notifies its own GameObject through OnRemoteComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RemoteManager : MonoBehaviour
{
    public string url;

    private System.Collections.Generic.Dictionary<string, string> _header;

    public void Awake()
    {
        _header = new System.Collections.Generic.Dictionary<string, string>();
    }

    /// <summary>
    /// Dictionary.Add throws if the name is already present; headers persist across calls until
    /// ClearHeaders.
    /// </summary>
    public void AddHeader(string name, string value)
    {
        _header.Add(name, value);
    }

    public void ClearHeaders()
    {
        _header.Clear();
    }

    IEnumerator sendRequest(AMFRequest request)
    {
        byte[] postData = request.parsePostData();
        WWW caller = null;
        // Headers are sent only with a body; a request with no body goes out as a plain GET.
        if (postData != null)
        {
            
            caller = new WWW(url + request.prepareURL(), postData, _header);
        }
        else
        {
            caller = new WWW(url + request.prepareURL());
        }
        yield return caller;

        if (caller.error != null)
        {
            request.parseResponse(null, caller.error);
        }
        else
        {
           
            request.parseResponse(caller.bytes,null);
        }

        this.gameObject.SendMessage("OnRemoteComplete", null, SendMessageOptions.DontRequireReceiver);
    }

    public void Call(AMFRequest request)
    {
        StartCoroutine(sendRequest(request));
    }
}
