using UnityEngine;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

/// <summary>
/// Starts the ads SDK with the app id and asks for an ad on every screen change.
/// </summary>
public class AdmobController : MonoBehaviour {
    public static AdmobController Instance;
    public string appId;
    private IAdLoaderClient adLoader;
    private void Awake() {
        Instance = this;
        var client = new AdsClient();
        client.Initialize(appId);
        adLoader = client;
        adLoader.OnAdFailedToLoad += (sender, args) => Debug.Log("ad failed to load: " + args.Message);
    }
    public void SceneLoading() {
        adLoader.LoadAd(new AdRequest());
    }
}
