/*
 * Declares callback signatures: parameterless, for a Friend, and for bytes, text or a Texture2D.
 */
using UnityEngine;

public delegate void EventHandler();
public delegate void EventHandlerFriend(Friend friend);
public delegate void EventHandlerWWWBytes(byte[] bytes);
public delegate void EventHandlerWWWString(string text);
public delegate void EventHandlerWWWTexture(Texture2D texture);
