// Stand-in for NGUI's UIFont: a bitmap font asset, only held in a scene field by the game.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
