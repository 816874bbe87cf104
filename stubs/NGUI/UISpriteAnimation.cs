// Stand-in for NGUI's UISpriteAnimation: plays the atlas sprites whose names start with namePrefix. No atlas is
// shipped, so there are no frames: a play ends at the next frame.
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix = "";
	public bool loop = true;

	private bool playing;

	public bool isPlaying
	{
		get { return playing; }
	}

	public void Reset()
	{
		playing = true;
	}

	void Update()
	{
		playing = false;
	}
}
