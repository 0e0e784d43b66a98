using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UniRx;

/// <summary>
/// The popup of the choose screen. Mode 0 offers a rewarded ad for coins, mode 1 tells that the
/// chosen weapon is locked and coins are short, mode 2 asks to confirm buying it with coins.
/// </summary>
public class RxPopup : MonoBehaviour {
    [Header("Режимы")]
    public List<GameObject> modeObjList;
    public GameObject adsBtn;
    public Text videoText;
    public Text costText;
    public Text yesText;
    public Text failedText;
    public BoolReactiveProperty isPressedOk2Btn;
    private Subject<ShowResult> result = new Subject<ShowResult>();
    public IObservable<ShowResult> getResult { get { return result; } }

    public void init(int mode, int cost) {
        // Reset before the caller subscribes, so a confirmation left from an earlier purchase is not
        // taken for a new one.
        isPressedOk2Btn.Value = false;
        for (int i = 0; i < modeObjList.Count; i++)
            modeObjList[i].SetActive(i == mode);
        adsBtn.SetActive(mode != 2);
        failedText.gameObject.SetActive(false);
        videoText.text = LanguageController.GetString("video");
        yesText.text = LanguageController.GetString("yes");
        costText.text = cost + string.Empty;
        gameObject.SetActive(true);
    }
    public void btnShowAds() {
        Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = r => {
            if (r == ShowResult.Failed) {
                failedText.text = LanguageController.GetString("unity_failed");
                failedText.gameObject.SetActive(true);
            }
            result.OnNext(r);
        } });
    }
    public void btnOk2() {
        isPressedOk2Btn.Value = true;
    }
    public void OnClosePopupButton() {
        gameObject.SetActive(false);
    }
}
