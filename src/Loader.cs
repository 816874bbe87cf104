/*
 * Runs when a scene's loader object starts. It sets GameController's current scene name from this
 * object's name, hands GameController the top panel, and shows that panel once the controller is
 * ready or a level has just finished. In the level scene it waits for the play area to exist
 * before starting the level. On the map it clears the finished-level status two seconds later.
 */
using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour
{
    public GameObject topPanel;
    public UIFont[] fonts;
    
    /// <summary>
    /// Runs the screen setup and GameController.Initialize only while sizesInited is false. The
    /// coroutine runs on this Loader, so it stops if this object is destroyed.
    /// </summary>
    void MakePixelPerfect()
    {
        if (!GameController.Instance.sizesInited)
        {
            GameController.Instance.GetCurrentScreenHeight();

            GameController.Instance.sizesInited = true;
            StartCoroutine (GameController.Instance.Initialize());
        }
    }

    void Start()
    {
        GameObject controllers = GameObject.Find("Controllers");
        if(controllers == null)
        {
            Debug.LogError("GameObject [Controllers] NOT FOUND! Bug!");
        }
        GameController.Instance.sceneName = "map";
        GameController.Instance.startingLevel = false;
        if (gameObject.name == "PromoScene")
        {
            GameController.Instance.sceneName = "promo";
        }
        if (gameObject.name == "LevelScene")
        {
            GameController.Instance.sceneName = "level";
            StartCoroutine(StartLevel());
        }
        if (gameObject.name == "StartScene")
        {
            GameController.Instance.sceneName = "start";
        }
        GameController.Instance.topPanel = topPanel;
        if (GameController.Instance.controllerInited)
        {
            if (topPanel != null)
            {
                NGUITools.SetActive(topPanel, true);
            }
        }
        else if(!string.IsNullOrEmpty(GameController.Instance.levelFinishedStatus))
        {

            // Returning with a finished-level status also counts as initialized, so later scenes
            // show the panel through the first branch.
            GameController.Instance.controllerInited = true;
            if (topPanel != null)
            {
                NGUITools.SetActive(topPanel, true);
            }
        }
        StartCoroutine(ResetLevelFinishedStatus());
        
        
    }

    IEnumerator ResetLevelFinishedStatus()
    {
        //wait 2 sec and reset levelFinisedStatus to prevent level from flood
        if (GameController.Instance.sceneName == "map")
        {
            yield return new WaitForSeconds(2.0f);
            GameController.Instance.levelFinishedStatus = string.Empty;
        }
    }


    IEnumerator StartLevel()
    {
        // The do-while waits at least one frame even if the play area already exists.
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (GameLevelController.Instance.playArea == null);

        //wait for NGUI pixel prefect will work
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        GameLevelController.Instance.StartLevel();
        
    }
}
