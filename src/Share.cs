using System.IO;
using UnityEngine;

/// <summary>
/// Captures the screen as PNG, for the share sheet or for the phone's storage.
/// </summary>
public class Share : MonoBehaviour {
    public void OnShareTextWithImage(string text, string fileName) {
        string file = Path.Combine(Application.persistentDataPath, fileName + ".png");
        writeScreen(file);
        ShareSheet.Share(text, file);
    }
    // path is taken from the storage root, which persistentDataPath stands for here.
    public void OnSaveImage(string path, string fileName) {
        writeScreen(Application.persistentDataPath + path + fileName);
        Toast.Show(LanguageController.GetString("saved"));
    }
    private void writeScreen(string file) {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, ScreenCapture.CaptureScreenshotAsTexture().EncodeToPNG());
    }
}
