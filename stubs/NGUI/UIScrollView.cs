// Stand-in for NGUI's UIScrollView: a scrollable panel, only passed around by the game.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
}
