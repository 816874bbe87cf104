/*
 * On click, a Facebook user gets the friend-selection dialog with every friend preselected and an
 * empty forGift. Anyone else gets the Facebook login dialog.
 */
using UnityEngine;

public class InviteAllInLevelManager : MonoBehaviour {
	
    public LevelDialog levelDialog;
	
	void OnClick() {
        if (UserController.Instance.isFB) {
            SelectFriendsDialog selectFriendsDialog = DialogsController.Instance.GetSelectFriendsDialog();
            
            selectFriendsDialog.forGift = string.Empty;
            selectFriendsDialog.autoselectAll = true; 
            
            DialogsController.Instance.Show(selectFriendsDialog.gameObject, true, true);
        } else {
            FBloginDialog dialogRef = DialogsController.Instance.GetDialog("FBloginDialog") as FBloginDialog;
            DialogsController.Instance.Show(dialogRef.gameObject, true, true);
        }
	}
	
}
