// Stand-in for the in-game log console component; the game only switches it on and off.
using UnityEngine;

public class Console : MonoBehaviour
{
}
