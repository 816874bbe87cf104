using UnityEngine;

/// <summary>
/// The loader overlay; its backtone hides the scene behind it.
/// </summary>
public class LoaderManager : MonoBehaviour
{
	public UISprite backtone;
}
