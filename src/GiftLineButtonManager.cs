/*
 * Passes clicks on the row's button to the linked GiftLineManager's DoAction.
 */
using UnityEngine; 

public class GiftLineButtonManager : MonoBehaviour {
	
    public GiftLineManager man;
	
	void OnClick() {
	    man.DoAction();
	}
	
}
