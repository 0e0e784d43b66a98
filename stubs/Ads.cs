// Stand-ins for the ad services: Unity Ads (UnityEngine.Advertisements) and the Google Mobile Ads
// SDK's client. No ad network is reached: a rewarded ad is only printed and answers `answer`
// (Finished unless a test sets it), and an ad request always fails to load.
using GoogleMobileAds.Api;
using UnityEngine;

namespace UnityEngine.Advertisements {
  public enum ShowResult { Failed, Skipped, Finished }
  public class ShowOptions { public Action<ShowResult> resultCallback; }
  public static class Advertisement {
    public static ShowResult answer = ShowResult.Finished;
    public static void Show (string placementId, ShowOptions showOptions) {
      Debug.Log ("ad shown: " + placementId);
      showOptions.resultCallback (answer);
    }
  }
}

namespace GoogleMobileAds.Api {
  public class AdRequest { }
  public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
  public class CustomNativeEventArgs : EventArgs { }
}

namespace GoogleMobileAds.Common {
  public class AdsClient : IMobileAdsClient, IAdLoaderClient {
    public string appId;
    public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
    public event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;
    public void Initialize (string appId) { this.appId = appId; }
    public void SetApplicationVolume (float volume) { }
    public void SetApplicationMuted (bool muted) { }
    public void SetiOSAppPauseOnBackground (bool pause) { }
    public void LoadAd (AdRequest request) {
      OnAdFailedToLoad?.Invoke (this, new AdFailedToLoadEventArgs { Message = "no ad network" });
    }
  }
}
