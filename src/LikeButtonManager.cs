/*
 * A button that opens the configured page in the external browser when clicked, and that other
 * code can hide through DisableButton.
 */
using UnityEngine;
using System.Collections;

public class LikeButtonManager : MonoBehaviour
{
    public LikeButtonManager()
    {
    }

    public void DisableButton()
    {
        // Deactivates the whole game object, so the button neither shows nor receives clicks.
        NGUITools.SetActive(this.gameObject, false);
    }

    void Start()
    {
        StartCoroutine(InitDelay());
    }

    private IEnumerator InitDelay()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Opens the configured social page in the external browser.
    /// </summary>
    void OnClick()
    {
        Application.OpenURL("https://www.facebook.com/" + Config.FACEBOOK_PAGE_ID);
    }

}
