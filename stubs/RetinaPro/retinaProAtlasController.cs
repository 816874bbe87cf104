// Stand-in for RetinaPro's retinaProAtlasController: the name of the art set chosen for the screen. The Android set
// is picked by screen width (a 720-wide screen uses the 640 art).
using UnityEngine;

public static class retinaProAtlasController
{
	public static string realDeviceName
	{
		get
		{
			if (Screen.width < 800)
			{
				return "android640";
			}
			return Screen.width < 1200 ? "android800" : "android1200";
		}
	}

	public static string currentDeviceName
	{
		get { return realDeviceName; }
	}
}
