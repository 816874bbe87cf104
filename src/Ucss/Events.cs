/*
 * Declares callbacks for audio clips, download progress, and HTTP bytes, text or textures; each
 * callback except progress also takes a transaction id string.
 */
using UnityEngine;

namespace Ucss
{
    public delegate void EventHandlerAudioClip(AudioClip audioClip, string transactionId);
    public delegate void EventHandlerDownloadProgress(float progress);
    public delegate void EventHandlerHTTPBytes(byte[] bytes, string transactionId);
    public delegate void EventHandlerHTTPString(string text, string transactionId);
    public delegate void EventHandlerHTTPTexture(Texture2D texture, string transactionId);
}
