// Stand-ins for the phone: the permission dialog (UniAndroidPermission), the vibrator, the store's
// shared preferences (VSharedPreferences), the share sheet and the toast. Each prints what it was asked.
using System.Collections.Generic;
using UnityEngine;

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE }

public static class UniAndroidPermission {
  public static readonly HashSet<AndroidPermission> granted = new HashSet<AndroidPermission> ();
  public static bool IsPermitted (AndroidPermission permission) { return granted.Contains (permission); }
  // The player always allows.
  public static void RequestPremission (AndroidPermission permission, Action onAllow, Action onDeny) {
    Debug.Log ("permission asked: " + permission);
    granted.Add (permission);
    onAllow ();
  }
}

public static class Vibration {
  public static void Vibrate (long milliseconds) { Debug.Log ("vibrate " + milliseconds + " ms"); }
}

// A billing stand-in: nothing is bought unless a test records a purchase in purchases.
public class VSharedPreferences : MonoBehaviour {
  public static readonly Dictionary<string, string> purchases = new Dictionary<string, string> ();
  public void init () { }
  public string getPreferences (string key) { return purchases.GetValueOrDefault (key, ""); }
}

public static class ShareSheet {
  public static void Share (string text, string imagePath) { Debug.Log ("share: " + text + " | " + imagePath); }
}

public static class Toast {
  public static void Show (string text) { Debug.Log ("toast: " + text); }
}
