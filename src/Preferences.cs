using UnityEngine;
using UniRx;

/// <summary>
/// Sound and vibration settings, both on by default and kept in PlayerPrefs. Turning sound off sets
/// the master volume to 0, so every sound falls silent.
/// </summary>
public static class Preferences {
    public static BoolReactiveProperty soundEnabled = new BoolReactiveProperty();
    public static BoolReactiveProperty vibrationEnabled = new BoolReactiveProperty();

    static Preferences() {
        init();
        soundEnabled.Subscribe(b => {
            PlayerPrefs.SetInt("sound", b ? 1 : 0);
            AudioListener.volume = b ? 1 : 0;
        });
        vibrationEnabled.Subscribe(b => PlayerPrefs.SetInt("vibration", b ? 1 : 0));
    }
    // Runs at every start, before the first scene wakes.
    [RuntimeInitializeOnLoadMethod]
    static void init() {
        soundEnabled.Value = PlayerPrefs.GetInt("sound", 1) == 1;
        vibrationEnabled.Value = PlayerPrefs.GetInt("vibration", 1) == 1;
    }
}
