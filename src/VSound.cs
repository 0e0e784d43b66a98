using UnityEngine;

/// <summary>
/// Short effects played by name (aim_on, aim_off, nvg_on, nvg_off, laser_on, laser_off, tap).
/// </summary>
public static class VSound {
    public static void Play(string name) {
        var source = new GameObject(name).AddComponent<AudioSource>();
        source.Play();
        UnityEngine.Object.Destroy(source.gameObject, 1f);
    }
    public static void Tap() {
        Play("tap");
    }
}
