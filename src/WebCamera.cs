using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the phone camera's picture behind the weapon while active.
/// </summary>
public class WebCamera : MonoBehaviour {
    public RawImage rawImage;
    private WebCamTexture webCamTexture;
    private void OnEnable() {
        webCamTexture = new WebCamTexture();
        rawImage.texture = webCamTexture;
        webCamTexture.Play();
    }
    private void OnDisable() {
        webCamTexture.Stop();
    }
}
