/*
 * Holds a single integer size set in the Unity inspector.
 */
using UnityEngine;

public class DefSizeOfFont : MonoBehaviour
{
	public int size;
}
