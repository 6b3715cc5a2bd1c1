/*
 * Clicking the credits background advances the parent CreditsMenu to its next page.
 */
using UnityEngine;

public class CreditsMenuBg : MonoBehaviour
{
    private void OnSortedMouseUpAsButton() {
	    transform.parent.GetComponent<CreditsMenu>().ShowNextPage();
    }
}
