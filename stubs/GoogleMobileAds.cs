// Stand-in for the Google Mobile Ads service: a banner that only says it was loaded or destroyed.
namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string deviceId) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		readonly string adUnitId;
		public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { UnityEngine.Debug.Log("[Ads] banner loaded: " + adUnitId); }
		public void Destroy() { UnityEngine.Debug.Log("[Ads] banner destroyed"); }
	}
}
