/*
 * Holds one gift's request id, sender ids and name, gift type and sender friend.
 */
using UnityEngine;

public class Gift: MyNullable
{
    public string fullID;
    public string  fromFBID;
    public string  fromFBNAME;
    public string name;
    public string description;
    public Friend fromFriend;
    public bool received;
}
