// The engine's part of the game: builds the objects its scene would hold, with the values an
// inspector would set, wakes them, runs frames and turns typed lines into taps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's object tree in code and drives it from typed lines: each tappable button is
/// recorded in taps under its command text, run() turns a line into a tap, a wait or a key press
/// followed by engine frames, and show() prints what the active screens display.
/// </summary>
public class Scene {
    public Game game;
    public UI ui;
    public FireMode fireMode;
    public RxPopup popup;
    public WebCamera webCam;
    public Transform canvas;
    /// <summary>
    /// Key is the exact typed command; value is the button whose state gates the tap and the
    /// handler the tap calls. button() adds the entries, so a repeated command would replace the
    /// earlier one; the shot pad's release is added by hand.
    /// </summary>
    readonly Dictionary<string, (Button button, Action handler)> taps = new Dictionary<string, (Button, Action)>();

    public static void Main() {
        var scene = new Scene();
        Console.Write(scene.show());
        string line;
        // Engine.quit is tested before reading, so once Application.Quit sets it the loop ends
        // without taking another line; "quit" is matched after trimming, so "  quit " also ends
        // it.
        while (!Engine.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
            if (line.Trim() == "") continue;
            Console.WriteLine("> " + line);
            Console.Write(scene.run(line));
        }
    }

    public Scene() {
        // Clears behaviours, timers, tweens and the random seed left by any earlier Scene, so
        // every Scene starts from the same state.
        Engine.Reset();
        var root = new GameObject("scene");
        // The root stays inactive while the tree is built, so no Awake or OnEnable runs before the
        // fields below are set; Engine.Load activates it at the end.
        root.SetActive(false);
        game = make("game", root.transform, typeof(Game), typeof(VSharedPreferences)).GetComponent<Game>();
        game.preferences = game.GetComponent<VSharedPreferences>();
        // appId has to be in place before AdmobController.Awake reads it, which happens only when
        // Engine.Load activates the root.
        make("admob", root.transform, typeof(AdmobController)).GetComponent<AdmobController>().appId = "ca-app-pub-example";
        ui = make("ui", root.transform, typeof(UI), typeof(Share)).GetComponent<UI>();
        ui.clickSnd = sound(ui.transform, "click");
        ui.reloadSnd = sound(ui.transform, "reload");
        ui.urlMoreGames = "https://games.example/more";
        ui.urlPolicy = "https://games.example/policy";
        // show() lists only the direct children of canvas as screens, so every screen is parented
        // straight to it.
        canvas = make("canvas", root.transform).transform;
        webCam = make("camera", canvas, typeof(WebCamera), typeof(RawImage)).GetComponent<WebCamera>();
        webCam.rawImage = webCam.GetComponent<RawImage>();
        // Kept inactive so WebCamera.OnEnable, which writes its texture into the rawImage set
        // above, does not start the camera at load.
        webCam.gameObject.SetActive(false);

        var menu = ui.menuCanvasGroup = make("menu", canvas, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        // Each label is a child of its button, so it prints and hides with the button.
        ui.playText = text(button(menu.transform, "UI.btnPlay", ui.btnPlay, "btn").transform, "play", "PLAY NOW");
        ui.moreGamesText = text(button(menu.transform, "UI.btnMoreGames", ui.btnMoreGames, "btn").transform, "more games", "MORE GAMES");
        ui.policyText = text(button(menu.transform, "UI.btnPolicy", ui.btnPolicy, "btn").transform, "policy", "Privacy Policy");

        var choose = ui.chooseCanvasGroup = make("choose", canvas, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        // Passing RectTransform to the constructor makes it the object's transform, which the cast
        // below relies on.
        var pages = new GameObject("pages", typeof(RectTransform));
        pages.transform.SetParent(choose.transform);
        ui.mainPageRect = (RectTransform) pages.transform;
        foreach (Weapon.Type type in Enum.GetValues(typeof(Weapon.Type))) {
            // i is a fresh local on each pass, so each lambda calls btnChoose with its own index
            // rather than the last one.
            int i = (int) type;
            var lockBtn = button(pages.transform, "UI.btnChoose " + i, () => ui.btnChoose(i), type + "_icon");
            image(lockBtn.transform, "lock", "lock");
            text(lockBtn.transform, "cost", "");
            ui.lockBtnList.Add(lockBtn);
            // The three lists grow together, so index i names the same weapon in lockBtnList,
            // openItemList and castList; the first two start open and free, any other costs i ×
            // 100, e.g. 300 at index 3.
            game.openItemList.Add(i < 2);
            game.castList.Add(i < 2 ? 0 : i * 100);
        }
        // Positions 0 to 3 are left_off, left_on, right_off, right_on.
        ui.leftRightSpriteList = new[] { "left_off", "left_on", "right_off", "right_on" }.Select(sprite).ToList();
        ui.leftBtn = button(choose.transform, "UI.btnLeft", ui.btnLeft, "left_off");
        // The left arrow starts disabled, so "UI.btnLeft" answers "not tappable now" until
        // something makes it interactable.
        ui.leftBtn.interactable = false;
        ui.rightBtn = button(choose.transform, "UI.btnRight", ui.btnRight, "right_on");
        button(choose.transform, "UI.btnBack2", ui.btnBack2, "back");
        button(choose.transform, "UI.btnShowAds", ui.btnShowAds, "ads");
        ui.coin1Text = text(choose.transform, "coins", "");

        var screen = ui.gameCanvasGroup = make("game", canvas, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        fireMode = screen.gameObject.AddComponent<FireMode>();
        fireMode.game = game;
        var s = screen.transform;
        foreach (Weapon.Type type in Enum.GetValues(typeof(Weapon.Type)))
            game.weaponList.Add(weapon(type, s));
        fireMode.ammoText = text(s, "ammo", "");
        ui.coin2Text = text(s, "coins", "");
        // Button.image is the Image that image() put on the button's own object, so these fields
        // point at the sprites shown for those buttons.
        fireMode.aimImage = button(s, "FireMode.btnAim", fireMode.btnAim, "aim_off").image;
        fireMode.viewImage = button(s, "FireMode.btnGreen", fireMode.btnGreen, "view_off").image;
        fireMode.laserImage = button(s, "FireMode.btnLaser", fireMode.btnLaser, "laser_off").image;
        fireMode.vibroImage = button(s, "UI.btnVibro", ui.btnVibro, "vibro_on").image;
        button(s, "UI.btnSound", ui.btnSound, "sound");
        fireMode.ammoReloadPad = button(s, "FireMode.btnReload", fireMode.btnReload, "reload").gameObject;
        // button() registers the pad under "FireMode.btnDownShot"; the same Button is stored again
        // under "FireMode.btnUpShot" with the release handler, so press and release are separate
        // commands gated by one button.
        taps["FireMode.btnUpShot"] = (button(s, "FireMode.btnDownShot", fireMode.btnDownShot, "shot_pad"), fireMode.btnUpShot);
        button(s, "UI.btnShare", ui.btnShare, "share");
        button(s, "UI.btnSaveImage", ui.btnSaveImage, "save");
        button(s, "UI.btnBack", ui.btnBack, "back");
        fireMode.aimSprite = new[] { sprite("aim_off"), sprite("aim_on") };
        fireMode.viewSprite = new[] { sprite("view_off"), sprite("view_on") };
        fireMode.laserSprite = new[] { sprite("laser_off"), sprite("laser_on") };
        fireMode.vibroSprite = new[] { sprite("vibro_off"), sprite("vibro_on") };
        fireMode.greenColor = new Color(0, 1, 0);
        fireMode.greenMat = new Material { name = "green" };
        // The casing template has no parent, so it sits outside the scene root and outside show().
        fireMode.bulletPrefab = new GameObject("casing", typeof(Rigidbody));
        foreach (var n in new[] { "h", "r", "s" })
            make(n, fireMode.bulletPrefab.transform, typeof(Renderer)).SetActive(false);
        // With these hidden, and the camera and popup also inactive, the first show() prints only
        // [menu].
        screen.gameObject.SetActive(false);
        choose.gameObject.SetActive(false);

        popup = make("popup", canvas, typeof(RxPopup)).GetComponent<RxPopup>();
        var p = popup.transform;
        var offer = make("offer", p);
        localized(text(offer.transform, "question", "Watch a video for 300 coins?"), "Посмотреть видео за 300 монет?");
        var locked = make("locked", p);
        popup.videoText = text(locked.transform, "video", "");
        popup.costText = text(locked.transform, "cost", "");
        var buy = make("buy", p);
        localized(text(buy.transform, "question", "Open this weapon for coins?"), "Открыть это оружие за монеты?");
        button(buy.transform, "RxPopup.btnOk2", popup.btnOk2, "ok");
        // RxPopup.init activates only modeObjList[mode], so this order makes 0 the offer, 1 locked
        // and 2 buy.
        popup.modeObjList = new List<GameObject> { offer, locked, buy };
        popup.adsBtn = button(p, "RxPopup.btnShowAds", popup.btnShowAds, "video").gameObject;
        // yesText is under adsBtn, so it is hidden whenever init hides that button for mode 2.
        popup.yesText = text(popup.adsBtn.transform, "yes", "");
        popup.failedText = text(p, "failed", "");
        button(p, "RxPopup.OnClosePopupButton", popup.OnClosePopupButton, "close");
        popup.gameObject.SetActive(false);

        // Linked before Engine.Load, so Game's Awake, OnEnable and Start already see these
        // references.
        game.ui = ui;
        game.rxPopup = popup;
        game.fireMode = fireMode;
        game.webCam = webCam;
        // Runs the load-time methods such as Preferences.init, then activates root, which wakes
        // the whole tree; Start and Update first run on the next engine frame.
        Engine.Load(root);
    }

    // Weapon numbers follow the type order; the one at 3 fires two rounds a shot.
    Weapon weapon(Weapon.Type type, Transform screen) {
        var w = make(type + "", screen, typeof(Weapon)).GetComponent<Weapon>();
        w.type = type;
        // Both tables are indexed by the type's int value, so it must lie in 0..7; e.g. the type
        // at 2 gets ammo 30 and timeShot 0.1.
        w.ammo = new[] { 12, 6, 30, 8, 5, 1, 10, 3 }[(int) type];
        w.timeShot = new[] { 0.2f, 0.3f, 0.1f, 0.5f, 1f, 1f, 0.3f, 1f }[(int) type];
        // Relies on the enum's order: every type up to auto, plus snip, gets isAim.
        w.isAim = type <= Weapon.Type.auto || type == Weapon.Type.snip;
        w.isLaser = type == Weapon.Type.pistol || type == Weapon.Type.auto || type == Weapon.Type.snip;
        w.bulletUpOtV3 = new Vector3(1, 2, 0);
        w.bulletUpDoV3 = new Vector3(2, 3, 1);
        foreach (var pose in new[] { "idle", "fire", "aim" })
            w.stateObjList.Add(image(w.transform, pose, type + "_" + pose).gameObject);
        // Runs only for laser weapons, adding two images named "laser", with the laser and
        // laser_fire sprites.
        for (int i = 0; w.isLaser && i < 2; i++)
            w.laserObjList.Add(image(w.transform, "laser", new[] { "laser", "laser_fire" }[i]).gameObject);
        // Skip(1) keeps idle, at index 0, shown and hides fire, aim and any laser images.
        foreach (var o in w.stateObjList.Skip(1).Concat(w.laserObjList)) o.SetActive(false);
        w.shotSndList.Add(sound(w.transform, type + "_shot"));
        if (type == Weapon.Type.grenades) w.shotSndList.Add(sound(w.transform, "blast"));
        w.particle = make("particle", w.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        w.particleAim = make("particle aim", w.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        if (type == Weapon.Type.gran) {
            w.particleGran = make("blast", w.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            w.particleGran.gameObject.SetActive(false);
        }
        w.bulletPoint = new[] { make("bullet point", w.transform).transform, make("bullet point aim", w.transform).transform };
        w.gameObject.SetActive(false);
        return w;
    }

    GameObject make(string name, Transform parent, params Type[] types) {
        // The parent is set before components are added so that, under the inactive root, they do
        // not wake at once; a parentless new object would be active and Awake right away.
        var o = new GameObject(name);
        o.transform.SetParent(parent);
        foreach (var t in types) o.AddComponent(t);
        return o;
    }
    static Sprite sprite(string name) { return new Sprite { name = name }; }
    Text text(Transform parent, string name, string value) {
        var t = make(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = value;
        return t;
    }
    void localized(Text t, string ru) { t.gameObject.AddComponent<LocalizeText>().text_ru = ru; }
    Image image(Transform parent, string name, string spriteName) {
        var i = make(name, parent, typeof(Image)).GetComponent<Image>();
        i.sprite = sprite(spriteName);
        return i;
    }
    Button button(Transform parent, string command, Action handler, string spriteName) {
        // The Button goes on the Image's own object, named after the command, and is recorded so
        // run() finds it by that text.
        var b = image(parent, command, spriteName).gameObject.AddComponent<Button>();
        taps[command] = (b, handler);
        return b;
    }
    AudioSource sound(Transform parent, string name) { return make(name, parent, typeof(AudioSource)).GetComponent<AudioSource>(); }

    // One typed line: a tap on the button wired to Component.method [int], wait SECONDS, or key NAME.
    public string run(string line) {
        // Runs of spaces collapse to one, so "UI.btnChoose   3" still matches the key
        // "UI.btnChoose 3".
        line = string.Join(" ", line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        var words = line.Split(' ');
        // The invariant culture makes "0.5" parse on any locale; Engine.Run rounds to whole
        // frames, so 0.5 s gives 30 frames of 1/60 s. A wait with a bad number falls through and
        // is reported as an unknown command.
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
            Engine.Run(seconds);
        else if (words.Length == 2 && words[0] == "key" && Enum.TryParse<KeyCode>(words[1], out var key)) {
            // The key is down for exactly one frame, which clears it at its end, so Update sees
            // GetKeyDown once.
            Engine.Press(key);
            Engine.Frame();
        } else if (taps.TryGetValue(line, out var tap) && tap.button.gameObject.activeInHierarchy && tap.button.interactable) {
            tap.handler();
            Engine.Frame();
        } else
            return (tap.button ? "not tappable now: " : "unknown command: ") + line + "\n";
        return show();
    }

    // Each active Text and Image under the screen that holds it.
    public string show() {
        var sb = new StringBuilder();
        for (int i = 0; i < canvas.childCount; i++) {
            var screen = canvas.GetChild(i);
            if (!screen.gameObject.activeSelf) continue;
            sb.AppendLine("[" + screen.name + "]");
            describe(screen, sb);
        }
        return sb.ToString();
    }
    void describe(Transform parent, StringBuilder sb) {
        for (int i = 0; i < parent.childCount; i++) {
            var child = parent.GetChild(i);
            // An inactive object is skipped with its whole subtree, so children of hidden objects
            // never print.
            if (!child.gameObject.activeSelf) continue;
            var t = child.GetComponent<Text>();
            // Line breaks become spaces so each element prints on one line; every element gets the
            // same two-space indent at any depth, and an object with both Text and Image prints
            // two lines.
            if (t) sb.AppendLine("  " + child.name + ": " + t.text.Replace("\n", " "));
            var img = child.GetComponent<Image>();
            if (img) sb.AppendLine("  " + child.name + " <" + img.sprite.name + ">");
            describe(child, sb);
        }
    }
}
