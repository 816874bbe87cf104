/*
 * Shows the startup loading background for the detected device, or hides itself if GameController
 * is already initialised. Otherwise Start registers this component as GameController's firstLoader
 * and runs a coroutine that calls SetBackground twice: once at once and once after the first frame
 * ends. SetBackground picks a texture by retinaProAtlasController.realDeviceName. iOS cases
 * stretch the widget to the screen size times pixelSize. Android cases scale the texture evenly so
 * its width equals screenWidth. Any other name falls back to the iPad texture and logs a warning.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public class FirstLoaderManager : MonoBehaviour {
	
    public UITexture background;
    public LoaderCapsuleManager loadingCapsule;
    public Texture iPad;
    public Texture iPad3;
    public Texture iPhone45; 
	public Texture android1200;
	public Texture android800;
	public Texture android640;
	
	// Use this for initialization
	void Start () { 
		
        // Once the controller is initialised the loader has nothing to do, so the object is
        // deactivated and never registers itself as firstLoader.
        if (GameController.Instance.controllerInited) {
            NGUITools.SetActive(gameObject, false);
        } else {
            GameController.Instance.firstLoader = this;
            StartCoroutine(InitBackground());
        }
	}
	
	IEnumerator InitBackground() {
		SetBackground();
		// The second call runs after the first frame has rendered, so sizes are recomputed from
		// the screen and controller values current at that point.
		yield return new WaitForEndOfFrame();
		SetBackground();
	}
	
	void SetBackground () {
		// Only the Android branches assign scale; the other branches size the widget straight from
		// the screen.
		float scale = -1;
		switch (retinaProAtlasController.realDeviceName) {
		
			case "iPhone@2x":
	            background.mainTexture = iPhone45;
				// Width and height come from the screen separately, so the texture is stretched to
				// cover the whole screen whatever its aspect ratio.
				background.width = Mathf.RoundToInt(Screen.width * GameController.Instance.pixelSize);
				background.height = Mathf.RoundToInt(Screen.height * GameController.Instance.pixelSize); 
				break;
				
	        case "iPad":
	            background.mainTexture = iPad;
				background.width = Mathf.RoundToInt(Screen.width * GameController.Instance.pixelSize);
				background.height = Mathf.RoundToInt(Screen.height * GameController.Instance.pixelSize); 
				break;
				
	        case "iPad@2x":
	            background.mainTexture = iPad3;
				background.width = Mathf.RoundToInt(Screen.width * GameController.Instance.pixelSize);
				background.height = Mathf.RoundToInt(Screen.height * GameController.Instance.pixelSize); 
				break;
				
			case "android640":
				background.mainTexture = android640;
				// One factor, from the width ratio, is applied to both sides so the aspect ratio
				// is kept. Example: screenWidth 720 and a 640x1136 texture give scale 1.125 and a
				// 720x1278 widget.
				scale = GameController.Instance.screenWidth / (float) background.mainTexture.width;
				background.width = Mathf.RoundToInt(background.mainTexture.width * scale);
				background.height = Mathf.RoundToInt(background.mainTexture.height * scale);
				break;
				
			case "android800":
				background.mainTexture = android800;
				scale = GameController.Instance.screenWidth / (float) background.mainTexture.width;
				background.width = Mathf.RoundToInt(background.mainTexture.width * scale);
				background.height = Mathf.RoundToInt(background.mainTexture.height * scale);
				break;
				
			case "android1200":
				background.mainTexture = android1200;
				scale = GameController.Instance.screenWidth / (float) background.mainTexture.width;
				background.width = Mathf.RoundToInt(background.mainTexture.width * scale);
				background.height = Mathf.RoundToInt(background.mainTexture.height * scale);
				break;
				
	        default:
	            background.mainTexture = iPad;
				background.width = Mathf.RoundToInt(Screen.width * GameController.Instance.pixelSize);
				background.height = Mathf.RoundToInt(Screen.height * GameController.Instance.pixelSize);
	            // The warning prints currentDeviceName, while the switch chose the case from
	            // realDeviceName.
	            UnityEngine.Debug.LogWarning("[FirstLoaderManager] [Start] WARNING! Device not recognized! Name is [" + retinaProAtlasController.currentDeviceName + "]");
	            break;
	    }
	}
	
}
