/*
 * Two Unity components share one press-and-click pattern. Presses are passed to a shared tooltip
 * manager together with the pressed object. A click marks the user active and stops there if the
 * tooltip manager reports it consumed the click; otherwise it plays the select sound and opens
 * either the linked story or the trophies dialog.
 */
using UnityEngine;

public class StoryIconManager : MonoBehaviour
{
    public StoryManager story;
    public CampStoryTrophiesTooltips tooltipManager;

    void OnPress(bool isDown)
    {
        tooltipManager.OnPress(isDown, gameObject);
    }

    void OnClick()
    {
        GameController.Instance.UserActive();

        // A true result means the tooltip took the click, so no sound or panel follows.
        if (tooltipManager.OnClick())
        {
            return;
        }

        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);

        if (story != null)
        {
            story.Show();
        }
        else
        {
            Debug.LogError("[StoryIconManager] [OnClick] GameObject [" + gameObject.name + "] requires link to StoryManager");
        }
    }
}

public class TrophiesIconManager : MonoBehaviour
{
    public CampStoryTrophiesTooltips tooltipManager;

    void OnPress(bool isDown)
    {
        tooltipManager.OnPress(isDown, gameObject);
    }

    void OnClick()
    {
        GameController.Instance.UserActive();
        if (tooltipManager.OnClick())
        {
            return;
        }

        SoundEffectsController.Instance.PlayEffect(soundEffectsTypes.ui_select);

        TrophiesDialog trophy = DialogsController.Instance.GetDialog("TrophiesDialog") as TrophiesDialog;
        DialogsController.Instance.ShowImmediately(trophy.gameObject);
    }
}
