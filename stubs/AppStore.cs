// Stand-in for the app-store billing service. It answers unpaid; only a test's own call to
// SetPaidForTest makes it confirm a purchase or a restore.
using System;

public static class AppStore
{
	static bool paid;

	public static void SetPaidForTest(bool value) { paid = value; }

	public static void Purchase(string productId, Action<bool> onResult)
	{
		UnityEngine.Debug.Log("[Store] purchase " + productId + ": " + (paid ? "confirmed" : "refused"));
		onResult(paid);
	}

	public static void Restore(Action<bool> onResult) { onResult(paid); }
}
