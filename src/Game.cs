/*
 * Central singleton that wires up the shooting app in Awake. It publishes instance first so other
 * components can reach it, then initialises preferences, loads coins, works out unlocked items and
 * initialises the UI. After that it saves coins on every change and keeps the screen from
 * sleeping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

public class Game : MonoBehaviour {
    public static Game instance;
    [Header("Контроллеры")]
    public UI ui;
    public RxPopup rxPopup;
    public FireMode fireMode;
    public VSharedPreferences preferences;
    public WebCamera webCam;

    [Header("Настройки")]
    public List<bool> openItemList;
    public List<int> castList;
    public IntReactiveProperty COIN;

    [Header("Объекты")]
    public List<Weapon> weaponList;
    private void Awake() {
        instance = this;
        preferences.init();
        COIN.Value = PlayerPrefs.GetInt("coin", 0);
        loadOpenItem();
        ui.init();
        rxSubscribe();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    private void rxSubscribe() {
        COIN.Subscribe(x =>
        {
            // Also runs once on subscribe, writing back the value that was just loaded.
            PlayerPrefs.SetInt("coin", x);
        }).AddTo(this);
    }
    /// <summary>
    /// An item stays open if it is preset in the inspector, if PlayerPrefs item{i} is 1, or if
    /// preference choose{k} parses to 1 with k = i + 1. For example, choose3 = 1 opens index 2.
    /// Only choose1 to choose16 are read.
    /// </summary>
    private void loadOpenItem() {
        List<int> purchasedWeaponList = new List<int>();
        for (int i = 1; i <= 16; i++)
        {
            var pref = preferences.getPreferences("choose" + i);
            int d = 0;
            if (int.TryParse(pref, out d) && d == 1)
                purchasedWeaponList.Add(i - 1);
        }
        for (int i = 0; i < openItemList.Count; i++) {
            if (openItemList[i] || (PlayerPrefs.GetInt("item" + i, 0) == 1) || purchasedWeaponList.Any(x => x == i))
                openItemList[i] = true;
            else
                openItemList[i] = false;
        }
    }

    [ContextMenu("Delete Prefs")]
    void deletePrefs() {
        PlayerPrefs.DeleteAll();
    }

}
