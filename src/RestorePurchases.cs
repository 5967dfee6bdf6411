/*
 * Click handler that restores purchases through StoreKit while menu input is enabled.
 */
using UnityEngine;

public class RestorePurchases : MonoBehaviour {

	private void OnClick() {
		if (MenuManager.MenuInputEnabled) {
			StoreKit.GetInstance().RestoreTransactions();
		}
	}
}
