/*
 * Keeps a root object alive across scene loads, enables its camera after the first frame, and
 * destroys the object once a different scene is loaded.
 */
using UnityEngine;
using System.Collections;

public class RootManager : MonoBehaviour
{
    public Camera mainCamera;
    public string currentSceneName;
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        StartCoroutine(EnablePanel());
    }

    IEnumerator EnablePanel()
    {
        yield return new WaitForEndOfFrame();
        mainCamera.enabled = true;
    }

    void Update()
    {
        // If currentSceneName does not already hold the starting scene's name, the first Update
        // schedules destruction.
        if (Application.loadedLevelName != currentSceneName)
        {
            currentSceneName = Application.loadedLevelName;
            StartCoroutine(Destroy());
        }
    }

    IEnumerator Destroy()
    {
        yield return new WaitForEndOfFrame();
        DestroyImmediate(gameObject);
    }

}
