using UnityEngine;

/// <summary>
/// In-app purchase of the licence. A purchase or restore that the store confirms stores its time
/// in "ALREADY_PAYED", which SpeedcamMonitor.isValidPurchase reads.
/// </summary>
public class Purchaser : MonoBehaviour
{
	private const string licenseProductId = "speedcam_license";

	public void BuyConsumable()
	{
		AppStore.Purchase(licenseProductId, OnStoreAnswer);
	}

	public void RestorePurchases()
	{
		AppStore.Restore(OnStoreAnswer);
	}

	void OnStoreAnswer(bool confirmed)
	{
		if (confirmed)
		{
			PlayerPrefs.SetInt("ALREADY_PAYED", TimeStampCalc.Current());
			Debug.Log("Compra confirmada");
		}
		else
		{
			Debug.Log("Compra no confirmada");
		}
	}
}
