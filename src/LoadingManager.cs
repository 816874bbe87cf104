/*
 * Starts an additive load of the scene named by GameController.loadLevelName. It then removes the
 * previous dialog root's audio listener, makes the loader backdrop opaque, and destroys the old
 * root at the end of the frame.
 */
using UnityEngine;
using System.Collections;

public class LoadingManager : MonoBehaviour
{
    private GameObject dialogs;
	
	

    void Start()
    {
        Application.LoadLevelAdditive(GameController.Instance.loadLevelName);
        SetBackAlpha();
        
    }

    private void SetBackAlpha()
    {
        // If DialogsPanel or its Dialogs component is missing, nothing is changed or destroyed.
        dialogs = GameObject.Find("DialogsPanel");
        if (dialogs != null)
        {
            Dialogs d = dialogs.GetComponent<Dialogs>();
            if (d != null)
            {
                Destroy(d.audioListener);
                LoaderManager lm = d.loader.GetComponent<LoaderManager>();
                if (lm != null)
                {
                    lm.backtone.alpha = 1;
                }
                else
                {
                    Debug.LogError("[LoadingManager] [SetBackAlpha] cannot find in 'LoaderManager'");
                }
                UDebug.LogWarning(">>>>>>>>>>>>>>>>>>>>> d.root.name = " + d.root.name);
                StartCoroutine(DestroyOldRoot(d.root));
            }
        }
    }
    IEnumerator DestroyOldRoot(GameObject root)
    {
        yield return new WaitForEndOfFrame(); 
        Destroy(root);
    }

}
