/*
 * Holds the shared test base and the tests for menus, paging, weapon choice, buying and ads. The
 * base constructor resets the global state: the data folder, PlayerPrefs, stored purchases, the ad
 * answer, granted permissions and console output. It then builds a fresh Scene, so each test
 * starts from nothing. Because these statics and the console writer are shared, the assembly
 * attribute stops tests from running in parallel. Helpers turn script lines into scene.run calls
 * and read results back from the scene and the log.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game anew from the example's scene, with empty PlayerPrefs.
public abstract class GameTest {
    /// <summary>
    /// Receives all console output. count searches it, so tests see sounds, vibrations, ads and
    /// opened addresses through this writer.
    /// </summary>
    protected readonly StringWriter log = new StringWriter();
    protected Scene scene;
    protected GameTest() {
        // Points the data path at a temp folder and deletes that folder, so files saved in earlier
        // tests don't count.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
        if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
        PlayerPrefs.DeleteAll();
        VSharedPreferences.purchases.Clear();
        // Ads finish by default; a test may switch the answer to Skipped.
        Advertisement.answer = ShowResult.Finished;
        UniAndroidPermission.granted.Clear();
        Console.SetOut(log);
        scene = new Scene();
    }
    /// <summary>
    /// Runs each script line through scene.run in order and joins the replies, so a test can check
    /// the reply to a refused tap.
    /// </summary>
    protected string run(params string[] lines) { return string.Concat(lines.Select(scene.run)); }
    /// <summary>
    /// Unlike the constructor, this keeps PlayerPrefs and purchases, so values set before the call
    /// reach the new Scene; only the log is emptied.
    /// </summary>
    protected void restart() {
        scene = new Scene();
        log.GetStringBuilder().Clear();
    }
    /// <summary>
    /// Opens the choose screen, waits 0.5 s, picks the weapon by index, then waits 1 s before the
    /// test goes on.
    /// </summary>
    protected void play(int weapon) { run("UI.btnPlay", "wait 0.5", "UI.btnChoose " + weapon, "wait 1"); }
    protected Weapon weapon { get { return scene.fireMode.weapon; } }
    protected string ammo { get { return scene.fireMode.ammoText.text; } }
    protected int coins { get { return scene.game.COIN.Value; } }
    /// <summary>
    /// Number of non-overlapping occurrences in the whole log, since splitting gives one more piece
    /// than there are matches. Note that vibrate also matches every vibrate 75 ms line.
    /// </summary>
    protected int count(string text) { return log.ToString().Split(text).Length - 1; }
    /// <summary>
    /// Switches the UI culture only for the action and restores it even when an assertion throws.
    /// </summary>
    protected static void inCulture(string name, Action action) {
        var old = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo(name);
        try { action(); } finally { CultureInfo.CurrentUICulture = old; }
    }
    /// <summary>
    /// The first child of a lock button serves as its lock icon in these tests.
    /// </summary>
    protected GameObject lockIcon(int i) { return scene.ui.lockBtnList[i].transform.GetChild(0).gameObject; }
}

public class JobTests : GameTest {
    [Fact]
    public void startShowsCoinsLocksAndLanguage() {
        // Coins, an unlocked item and a purchase are stored before restart so the new Scene starts
        // with them.
        PlayerPrefs.SetInt("coin", 250);
        PlayerPrefs.SetInt("item2", 1);
        VSharedPreferences.purchases["choose4"] = "1";
        restart();
        Assert.Equal("250", scene.ui.coin1Text.text);
        Assert.Equal("250", scene.ui.coin2Text.text);
        Assert.False(lockIcon(2).activeSelf);
        Assert.False(lockIcon(3).activeSelf);
        Assert.True(lockIcon(4).activeSelf);
        // Weapon 4 stays locked, and its second child shows the price 400.
        Assert.Equal("400", scene.ui.lockBtnList[4].transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
        // Setting COIN writes straight through to PlayerPrefs, so a fresh Scene shows 260.
        scene.game.COIN.Value = 260;
        Assert.Equal(260, PlayerPrefs.GetInt("coin", 0));
        Assert.Equal("260", new Scene().ui.coin1Text.text);
        // Under the Russian UI culture the play label is localised.
        inCulture("ru-RU", () => Assert.Equal("ИГРАТЬ", new Scene().ui.playText.text));
    }

    [Fact]
    public void screensChangeByButtonsAndEscape() {
        run("UI.btnPlay", "wait 0.5");
        Assert.True(scene.ui.chooseCanvasGroup.gameObject.activeSelf);
        Assert.False(scene.ui.menuCanvasGroup.gameObject.activeSelf);
        run("UI.btnBack2", "wait 0.5");
        Assert.False(scene.ui.chooseCanvasGroup.gameObject.activeSelf);
        play(0);
        run("UI.btnBack");
        Assert.True(scene.ui.menuCanvasGroup.gameObject.activeSelf);
        Assert.False(scene.ui.gameCanvasGroup.gameObject.activeSelf);
        // By this point five failed ad loads have been logged.
        Assert.Equal(5, count("ad failed to load"));
        play(0);
        run("key Escape");
        Assert.True(scene.ui.menuCanvasGroup.gameObject.activeSelf);
        // Escape first closes the ad popup and leaves the choose screen open.
        run("UI.btnPlay", "wait 0.5", "UI.btnShowAds", "key Escape");
        Assert.False(scene.popup.gameObject.activeSelf);
        Assert.True(scene.ui.chooseCanvasGroup.gameObject.activeSelf);
        // From the choose screen Escape returns to the menu without quitting; a further Escape on
        // the menu quits.
        run("key Escape", "wait 0.5");
        Assert.False(Engine.quit);
        run("key Escape");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void pagesMoveWithinBounds() {
        // Two moves right reach the last page at x = -2560, 1280 per page, and the right arrow
        // turns off.
        run("UI.btnPlay", "wait 0.5", "UI.btnRight", "UI.btnRight", "wait 0.5");
        Assert.Equal(-2560, scene.ui.mainPageRect.localPosition.x);
        Assert.Equal("right_off", scene.ui.rightBtn.image.sprite.name);
        Assert.StartsWith("not tappable", run("UI.btnRight"));
        // Calling btnRight past the end keeps numGroup at its top value of 2.
        scene.ui.btnRight();
        Assert.Equal(2, scene.ui.numGroup);
        // One step left lands at -1280 with both arrows on; another reaches the first page, where
        // the left arrow is off and disabled.
        run("UI.btnLeft", "wait 0.5");
        Assert.Equal(-1280, scene.ui.mainPageRect.localPosition.x);
        Assert.Equal("left_on", scene.ui.leftBtn.image.sprite.name);
        Assert.Equal("right_on", scene.ui.rightBtn.image.sprite.name);
        run("UI.btnLeft", "wait 0.5");
        Assert.Equal("left_off", scene.ui.leftBtn.image.sprite.name);
        Assert.False(scene.ui.leftBtn.interactable);
    }

    [Fact]
    public void choosingAWeaponShowsItWithAFullClip() {
        play(1);
        // Only the chosen weapon's object is active.
        Assert.Equal(new[] { 1 }, scene.game.weaponList.Select((w, i) => (w, i)).Where(p => p.w.gameObject.activeSelf).Select(p => p.i));
        Assert.Equal("6/6", ammo);
        Assert.True(scene.fireMode.aimImage.gameObject.activeSelf);
        Assert.False(scene.fireMode.laserImage.gameObject.activeSelf);
        Assert.True(scene.fireMode.ammoReloadPad.activeSelf);
        // The camera texture plays on the fire screen and stops once the player leaves it.
        var camera = (WebCamTexture) scene.webCam.rawImage.texture;
        Assert.True(camera.isPlaying);
        run("UI.btnBack");
        Assert.False(camera.isPlaying);
        PlayerPrefs.SetInt("item5", 1);
        PlayerPrefs.SetInt("item6", 1);
        restart();
        play(5);
        // Weapon 5 shows a plain count with no clip size, and weapon 6 hides the reload pad.
        Assert.Equal("1", ammo);
        run("UI.btnBack");
        play(6);
        Assert.False(scene.fireMode.ammoReloadPad.activeSelf);
    }

    [Fact]
    public void buyingALockedWeaponWithCoins() {
        scene.game.COIN.Value = 250;
        // With 250 coins, choosing locked weapon 2 shows the buy mode of the popup. OK spends 200,
        // stores item2 and removes the lock.
        run("UI.btnPlay", "wait 0.5", "UI.btnChoose 2");
        Assert.True(scene.popup.modeObjList[2].activeSelf);
        run("RxPopup.btnOk2");
        Assert.False(scene.popup.gameObject.activeSelf);
        Assert.True(scene.game.openItemList[2]);
        Assert.Equal(1, PlayerPrefs.GetInt("item2", 0));
        Assert.Equal(50, coins);
        Assert.False(lockIcon(2).activeSelf);
        scene.game.COIN.Value = 1000;
        // Even with 1000 coins, choosing weapon 3 does not open it.
        run("UI.btnChoose 3");
        Assert.False(scene.game.openItemList[3]);
        run("RxPopup.OnClosePopupButton");
        scene.game.COIN.Value = 100;
        // With 100 coins, below the price of 300, popup mode 1 offers an ad instead.
        run("UI.btnChoose 3");
        Assert.True(scene.popup.modeObjList[1].activeSelf);
        Assert.Equal("300", scene.popup.costText.text);
        Assert.Equal("Open new element for viewing ads?", scene.popup.videoText.text);
    }

    [Fact]
    public void coinsForAnAd() {
        // Each finished ad grants 300 coins and closes the popup, whether it comes from the ad
        // button or from weapon 7's popup.
        run("UI.btnPlay", "wait 0.5", "UI.btnShowAds", "RxPopup.btnShowAds");
        Assert.Equal(300, coins);
        Assert.False(scene.popup.gameObject.activeSelf);
        run("UI.btnChoose 7", "RxPopup.btnShowAds");
        Assert.Equal(600, coins);
        Assert.False(scene.popup.gameObject.activeSelf);
        Assert.Equal(2, count("ad shown"));
        Advertisement.answer = ShowResult.Skipped;
        // Skipped ads grant nothing, while a later finished attempt on the popup still pays 300.
        run("UI.btnShowAds", "RxPopup.btnShowAds", "UI.btnChoose 7", "RxPopup.btnShowAds");
        Assert.Equal(600, coins);
        Advertisement.answer = ShowResult.Finished;
        run("RxPopup.btnShowAds");
        Assert.Equal(900, coins);
    }
}
