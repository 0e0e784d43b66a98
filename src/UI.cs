/*
 * Drives the menu, item-choice and game screens. init wires up the coin labels and lock icons, and
 * the button handlers switch canvas groups with either instant or faded transitions. Locked items
 * are bought with coins, or the player earns coins through a rewarded-ad popup. The share and save
 * buttons pass work to a Share component while the game canvas is invisible. The index chooseItem
 * links the lock buttons, prices, unlock flags and weapon objects, so those lists must share one
 * order, and init must run before any handler.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;
using LunarConsolePlugin;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class UI : MonoBehaviour {
  /// <summary>
  /// Set from Game.instance in init and read by every handler, so it is null until init runs.
  /// </summary>
  Game game;
  [Header ("Экраны")]
  public CanvasGroup menuCanvasGroup;
  public CanvasGroup chooseCanvasGroup;
  public CanvasGroup gameCanvasGroup;
	[Header ("Меню")]
	public Text policyText;
	public Text playText;
  public Text moreGamesText;
  [Header ("Выбор итема")]
  public List<Button> lockBtnList;
  /// <summary>
  /// Index of the last item button pressed, shared by btnChoose, its popup callbacks and
  /// applyChoose.
  /// </summary>
  public int chooseItem = 0;
  [Header ("Прочее")]
  public string urlMoreGames;
  public string urlPolicy;
  [Header ("Звуки")]
  public AudioSource clickSnd;
  public AudioSource reloadSnd;
  [Header ("Выбор групп")]
  public RectTransform mainPageRect;
  /// <summary>
  /// Current page of the item-choice screen, kept within 0 to 2 by btnLeft and btnRight.
  /// </summary>
  public int numGroup = 0;
  /// <summary>
  /// Expects four sprites in this order: left disabled, left enabled, right disabled, right
  /// enabled, as indexed in showPage.
  /// </summary>
  public List<Sprite> leftRightSpriteList;
  public Button leftBtn;
  public Button rightBtn;
  //---------------------реклама------
  CompositeDisposable adsDisposible;
  CompositeDisposable disWrite;
  [Header ("Рекламная UIта")]
  public Text coin1Text;
  public Text coin2Text;
  /// <summary>
  /// Order matters because game must be set before showChoose and rxSubscribe read it. A Russian
  /// system language replaces the three menu labels, and other languages keep the texts from the
  /// scene.
  /// </summary>
  public void init () {
    game = Game.instance;
    showChoose ();
    rxSubscribe ();

    if (Application.systemLanguage == SystemLanguage.Russian) {
        policyText.text = "Политика Конфиденциальности";
        playText.text = "ИГРАТЬ";
        moreGamesText.text = "ДРУГИЕ ИГРЫ";
    }

  }
  void rxSubscribe () {
    adsDisposible = new CompositeDisposable ();
    // Writes the coin count into both labels on each change, and AddTo(this) ends the subscription
    // when this component is destroyed.
    game.COIN.Subscribe (x => coin1Text.text = coin2Text.text = x + "").AddTo (this);
  }

  public void btnPlay () {
    clickSnd.Play ();
    changeScreen (chooseCanvasGroup, menuCanvasGroup, 1);
  }

  public void btnMoreGames () {
    Application.OpenURL (urlMoreGames);
  }

  public void btnPolicy () {
    Application.OpenURL (urlPolicy);
  }
  /// <summary>
  /// An unlocked item opens directly. A locked one shows a purchase popup when coins are at least
  /// the price, or a rewarded-ad popup otherwise.
  /// </summary>
  public void btnChoose (int num) {
    clickSnd.Play ();
    chooseItem = num;
    // Switches to the game screen and shows only the chosen weapon.
    if (game.openItemList[num]) {
      changeScreen (gameCanvasGroup, chooseCanvasGroup, 1);
      applyChoose ();
    } else {
      // Drops the subscriptions from any earlier popup before arming a new one.
      adsDisposible.Clear ();
      //--------------открыть за монетки?------
      if (game.COIN.Value >= game.castList[chooseItem]) {
        //---------открываем за текущие монетки?------
        game.rxPopup.init (2, 0);
        // Take(1) limits the purchase to once per popup. The unlock is stored under the
        // PlayerPrefs key item plus the index, the lock icons are refreshed, and the price is
        // deducted: 500 coins with a price of 300 leave 200.
        game.rxPopup
          .isPressedOk2Btn
          .Where (b => b)
          .Take (1)
          .Subscribe (_ => {
            game.rxPopup.gameObject.SetActive (false);
            PlayerPrefs.SetInt ("item" + Game.instance.ui.chooseItem, 1);
            Game.instance.openItemList[Game.instance.ui.chooseItem] = true;
            Game.instance.ui.showChoose ();
            game.COIN.Value = game.COIN.Value - game.castList[chooseItem];
          })
          .AddTo (adsDisposible);
      } else {
        //-----------за рекламу?-------
        game.rxPopup.init (1, game.castList[chooseItem]);
        // An ad watched to the end adds a flat 300 coins whatever the price. The item stays locked
        // until the player taps it again with enough coins.
        game.rxPopup
          .getResult
          .Where (r => r == ShowResult.Finished)
          .Take (1)
          .Subscribe (_ => {
            game.rxPopup.gameObject.SetActive (false);
            game.COIN.Value = game.COIN.Value + 300;
          })
          .AddTo (adsDisposible);
      }

    }
  }

  public void btnBack () {
    clickSnd.Play ();
    changeScreen (menuCanvasGroup, gameCanvasGroup, 0);
  }

  public void btnBack2 () {
    clickSnd.Play ();
    changeScreen (menuCanvasGroup, chooseCanvasGroup, 1);
  }

  //------------смена экранов------
  public void changeScreen (CanvasGroup show, CanvasGroup hide, int mode = 0) {
    AdmobController.Instance.SceneLoading();
    switch (mode) {
      case 0:
        hide.alpha = 0;
        show.alpha = 1;
        hide.gameObject.SetActive (false);
        show.gameObject.SetActive (true);
        break;

      case 1:

        show.alpha = 0;
        show.gameObject.SetActive (true);
        show.DOFade (1, .3f);
        hide.DOFade (0, .15f).OnComplete (() => {
          hide.gameObject.SetActive (false);
        });
        break;
    }
  }
  //--------------выбор итема------------
  public void showChoose () {
    // Assumes lockBtnList and castList are at least as long as openItemList. Child 0 and child 1
    // of each lock button are visible only while the item is locked, and child 1 must carry a Text
    // for the price.
    for (int i = 0; i < game.openItemList.Count; i++) {
      lockBtnList[i].transform.GetChild (0).gameObject.SetActive (!game.openItemList[i]);
      lockBtnList[i].transform.GetChild (1).gameObject.SetActive (!game.openItemList[i]);
      lockBtnList[i].transform.GetChild (1).GetComponent<Text> ().text = game.castList[i] + string.Empty;
    }

  }
  void applyChoose () {
    // Deactivates every weapon, then activates the one at chooseItem, so weaponList must follow
    // item order.
    foreach (Weapon obj in game.weaponList) {
      obj.gameObject.SetActive (false);
    }
    game.weaponList[chooseItem].gameObject.SetActive (true);
  }
  //--------------выбор группы--------------
  void showPage (int n) {
    // Pages sit 1280 units apart, so page 2 moves the container to x = -2560 over 0.3 s. On pages
    // 0 and 2 the matching edge button becomes non-interactive and takes its disabled sprite.
    float pageWidth = 1280f;
    mainPageRect.DOLocalMoveX (-pageWidth * n, .3f);
    leftBtn.interactable = !(n == 0);
    leftBtn.image.sprite = n == 0 ? leftRightSpriteList[0] : leftRightSpriteList[1];
    rightBtn.interactable = !(n == 2);
    rightBtn.image.sprite = n == 2 ? leftRightSpriteList[2] : leftRightSpriteList[3];
  }

  public void btnLeft () {
    clickSnd.Play ();
    // Decrements first and then clamps: pressing left on page 0 gives -1, which is clamped back to
    // 0.
    numGroup = Mathf.Clamp (--numGroup, 0, 2);
    showPage (numGroup);
  }

  public void btnRight () {
    clickSnd.Play ();
    numGroup = Mathf.Clamp (++numGroup, 0, 2);
    showPage (numGroup);
  }

  public void btnSound () {
    clickSnd.Play ();
    // Flips the reactive sound setting held in Preferences.
    Preferences.soundEnabled.Value = !Preferences.soundEnabled.Value;
  }

  public void btnVibro () {
    clickSnd.Play ();
    Preferences.vibrationEnabled.Value = !Preferences.vibrationEnabled.Value;
  }

  public void btnShare () {
    clickSnd.Play ();
    string trackerText = "#exampleapps https://apps.example/share";
    // The name uses milliseconds since startup with the decimal point removed: Time.time 1.0625
    // gives 1062.5 and the name img_10625.
    string fileName = "img_" + Time.time * 1000 + "";
    fileName = fileName.Replace (".", string.Empty);
    string subject = LanguageController.GetString("share") + " " + LanguageController.GetString("app_name") + " " + trackerText;

    // The game canvas is invisible during the share call and becomes visible again two frames
    // later.
    gameCanvasGroup.alpha=0;
    GetComponent<Share> ().OnShareTextWithImage(subject, fileName); 
    Observable.TimerFrame(2).Subscribe(_ => gameCanvasGroup.alpha = 1 );
  }

  public void btnSaveImage () {
    VSound.Tap();
    // Saves here only when permission was already granted. Otherwise RequestPermissionWrite
    // returns false, and the save runs from its grant callback instead.
    bool permit = RequestPermissionWrite ();
    if (!permit) {
      return;
    }
    else{
      SaveImage();
    }

  }

  void SaveImage () {
    // Formats the timestamp in the universal sortable format, drops the trailing Z and turns
    // colons into underscores, so the name keeps the space between date and time.
    string fileName = "img_" + System.DateTime.Now.ToString ("u").Replace ("Z", string.Empty).Replace (":", "_") + ".png";
    // Saves into a folder named after the localized app_name string.
    string path = "/" + LanguageController.GetString("app_name") + "/";
    gameCanvasGroup.alpha=0;
    GetComponent<Share> ().OnSaveImage (path, fileName);  
    Observable.TimerFrame(2).Subscribe(_ => gameCanvasGroup.alpha = 1 );
  }

  /// <summary>
  /// Returns true only when write permission is already granted. Otherwise it starts the request
  /// with SaveImage as the grant callback and returns false at once, because rtn is only ever set
  /// to false.
  /// </summary>
  public bool RequestPermissionWrite () {
    bool permitted = UniAndroidPermission.IsPermitted (AndroidPermission.WRITE_EXTERNAL_STORAGE);
    if (permitted) {
      return true;
    }

    bool rtn = false;
    UniAndroidPermission.RequestPremission (AndroidPermission.WRITE_EXTERNAL_STORAGE,
      SaveImage,
      () => {
        rtn = false;
      }
    );
    return rtn;
  }

  /// <summary>
  /// Uses the same reward flow as the ad popup in btnChoose, opened in mode 0: a finished ad closes
  /// the popup and adds 300 coins once.
  /// </summary>
  public void btnShowAds () {
    clickSnd.Play ();
    adsDisposible.Clear ();
    game.rxPopup.init (0,0);
    game.rxPopup
        .getResult
        .Where (r => r == ShowResult.Finished)
        .Take (1)
        .Subscribe (_ => {
          game.rxPopup.gameObject.SetActive (false);
          game.COIN.Value = game.COIN.Value + 300;
        })
        .AddTo (adsDisposible);

  }
  /// <summary>
  /// On Escape, the menu quits the app. The choice screen either closes an open popup or returns to
  /// the menu. The game screen returns to the menu. These are separate checks, run in this order.
  /// </summary>
  void Update () {
    if (Input.GetKeyDown (KeyCode.Escape)) {
      if(menuCanvasGroup.gameObject.activeSelf){
        Application.Quit ();
      }
      if(chooseCanvasGroup.gameObject.activeSelf && !game.rxPopup.gameObject.activeSelf){
        btnBack2();
      } else if(chooseCanvasGroup.gameObject.activeSelf && game.rxPopup.gameObject.activeSelf){
        game.rxPopup.OnClosePopupButton(); 
      }
      
      if(gameCanvasGroup.gameObject.activeSelf){
        btnBack();
      }
    }
  }

}
