/*
 * Tests for firing, driven through the scripted scene. Each test unlocks weapons by writing item
 * keys to PlayerPrefs before restart, enters a weapon with play, then presses buttons and waits
 * through run. It then checks the ammo text, the coin count, log lines and the weapon's child
 * objects. The log counts use the writer shared in GameTest, so clearing it or calling restart
 * starts those counts again from zero.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FireTests : GameTest {
    /// <summary>
    /// Counts the objects spawned under one bullet point; the tests read this as the casings lying
    /// at that ejection point.
    /// </summary>
    int casings(int point) { return weapon.bulletPoint[point].childCount; }

    [Fact]
    public void singleShotPerPressWithCooldown() {
        play(0);
        // One press and release spends one round of the 12 in the clip and pays one coin.
        run("FireMode.btnDownShot", "FireMode.btnUpShot");
        Assert.Equal("11/12", ammo);
        Assert.Equal(1, coins);
        Assert.Equal(1, count("sound: pistol_shot"));
        Assert.Equal(1, count("vibrate 75 ms"));
        Assert.True(weapon.particle.isPlaying);
        Assert.True(weapon.stateObjList[1].activeSelf);
        var casing = weapon.bulletPoint[0].GetChild(0).GetComponent<Rigidbody>();
        Assert.NotEqual(0, casing.force.y);
        // A second tap straight after the first is ignored, so ammo stays at 11/12 until the
        // cooldown passes.
        run("FireMode.btnDownShot", "FireMode.btnUpShot");
        Assert.Equal("11/12", ammo);
        run("wait 0.2");
        Assert.True(weapon.stateObjList[0].activeSelf);
        // Holding the button on this weapon fires only once more, so it is not automatic. After
        // 2.6 s the casings under point 0 are gone.
        run("FireMode.btnDownShot", "wait 2.6");
        Assert.Equal("10/12", ammo);
        Assert.Equal(0, casings(0));
    }

    [Fact]
    public void autoRepeatsWhileHeld() {
        // item2 = 1 unlocks weapon 2 for the scene that restart builds next.
        PlayerPrefs.SetInt("item2", 1);
        restart();
        play(2);
        // Held for 0.3 s, the automatic weapon spends 4 rounds (30 to 26).
        run("FireMode.btnDownShot", "wait 0.3", "FireMode.btnUpShot");
        Assert.Equal("26/30", ammo);
        // Once the button is released no more rounds go, so the count stays at 26 over another 0.5
        // s.
        run("wait 0.5");
        Assert.Equal("26/30", ammo);
    }

    [Fact]
    public void grenadesArmOnPressAndBurstAfterRelease() {
        PlayerPrefs.SetInt("item7", 1);
        restart();
        play(7);
        // Pressing only arms the grenade: the armed state object shows and no round is spent yet.
        run("FireMode.btnDownShot");
        Assert.True(weapon.stateObjList[1].activeSelf);
        Assert.Equal("3/3", ammo);
        // The round leaves on release, 3 to 2 within 0.1 s, and pays two coins.
        run("FireMode.btnUpShot", "wait 0.1");
        Assert.Equal("2/3", ammo);
        Assert.Equal(2, coins);
        Assert.Equal(0, count("sound: blast"));
        // The blast comes a further 0.1 s later, with a longer 175 ms vibration, and the idle
        // state object returns.
        run("wait 0.1");
        Assert.Equal(1, count("sound: blast"));
        Assert.Equal(1, count("vibrate 175 ms"));
        Assert.True(weapon.stateObjList[0].activeSelf);
    }

    [Fact]
    public void roundsCoinsAndCasingsPerType() {
        PlayerPrefs.SetInt("item3", 1);
        PlayerPrefs.SetInt("item5", 1);
        restart();
        play(3);
        // Weapon 3 spends two rounds per press (8 to 6), pays two coins and drops one casing at
        // each of two points.
        run("FireMode.btnDownShot");
        Assert.Equal("6/8", ammo);
        Assert.Equal(2, coins);
        Assert.Equal(1, casings(0));
        Assert.Equal(1, casings(1));
        run("UI.btnBack");
        play(5);
        // Weapon 5 shows a bare count; one press spends its single round and adds 5 coins, from 2
        // to 7.
        run("FireMode.btnDownShot");
        Assert.Equal(7, coins);
        Assert.Equal("0", ammo);
        run("UI.btnBack");
        play(1);
        // On weapon 1, two shots leave no casings at point 0; reloading then drops two there,
        // matching the two shots.
        run("wait 2", "FireMode.btnDownShot", "wait 0.4", "FireMode.btnDownShot");
        Assert.Equal(0, casings(0));
        run("FireMode.btnReload");
        Assert.Equal(2, casings(0));
    }

    [Fact]
    public void reloadBlocksShotsThenFillsTheClip() {
        play(0);
        // Empties the log so the reload sound is counted only from here.
        log.GetStringBuilder().Clear();
        // A shot taken 0.3 s into the reload is blocked, and the clip fills 0.4 s later, about 0.7
        // s after the reload press.
        run("FireMode.btnDownShot", "wait 0.3", "FireMode.btnReload", "wait 0.3", "FireMode.btnDownShot");
        Assert.Equal(1, count("sound: reload"));
        Assert.Equal("11/12", ammo);
        run("wait 0.4");
        Assert.Equal("12/12", ammo);
        // Reloading straight after a shot: a tap 0.4 s later is still blocked, and the clip is
        // full 0.3 s after that.
        run("FireMode.btnDownShot", "FireMode.btnReload", "wait 0.4", "FireMode.btnDownShot");
        Assert.Equal("11/12", ammo);
        run("wait 0.3");
        Assert.Equal("12/12", ammo);
        // With one round left, the shot empties the clip and the next tap does nothing. The clip
        // then refills with no reload press.
        scene.fireMode.ammoCurrent.Value = 1;
        run("FireMode.btnDownShot", "wait 0.3", "FireMode.btnDownShot");
        Assert.Equal("0/12", ammo);
        run("wait 0.4");
        Assert.Equal("12/12", ammo);
        run("UI.btnBack");
        PlayerPrefs.SetInt("item6", 1);
        restart();
        play(6);
        scene.fireMode.ammoCurrent.Value = 1;
        // Weapon 6 refills its empty clip between 0.25 s and 0.35 s. It plays no reload sound,
        // counted from the log that restart emptied.
        run("FireMode.btnDownShot", "wait 0.25");
        Assert.Equal("0/10", ammo);
        run("wait 0.1");
        Assert.Equal("10/10", ammo);
        Assert.Equal(0, count("sound: reload"));
    }

    [Fact]
    public void aimNightVisionAndLaserModes() {
        PlayerPrefs.SetInt("item2", 1);
        restart();
        play(2);
        // Aiming shows state object 2, swaps the aim icon and scales the camera image to 1.5.
        run("FireMode.btnAim", "wait 0.3");
        Assert.True(weapon.stateObjList[2].activeSelf);
        Assert.Equal("aim_on", scene.fireMode.aimImage.sprite.name);
        Assert.Equal(1.5f, scene.webCam.rawImage.transform.localScale.x);
        // Aim off, then night vision and laser on. Each product of two counts equals 1 only if
        // both sounds were logged exactly once.
        run("FireMode.btnAim", "FireMode.btnGreen", "FireMode.btnLaser");
        Assert.Equal(1, count("sound: aim_on") * count("sound: aim_off"));
        Assert.Same(scene.fireMode.greenMat, scene.webCam.rawImage.material);
        Assert.Same(scene.fireMode.greenMat, weapon.stateObjList[0].GetComponent<UnityEngine.UI.Image>().material);
        Assert.True(weapon.laserObjList[0].activeSelf);
        Assert.Equal(1, count("sound: nvg_on") * count("sound: laser_on"));
        // A shot in night vision gives the spawned object's r child a colour with full green.
        run("FireMode.btnDownShot", "FireMode.btnUpShot");
        var green = weapon.bulletPoint[0].GetChild(0).Find("r").GetComponent<Renderer>().material.GetColor("_Color");
        Assert.Equal(1, green.g);
        run("UI.btnBack");
        play(1);
        // Weapon 1 has no laser, so the laser button is expected to refuse the tap.
        Assert.StartsWith("not tappable", run("FireMode.btnLaser"));
    }

    [Fact]
    public void soundAndVibrationSettingsHoldOnTheNextStart() {
        play(0);
        // Sound and vibration are turned off before the shot, so neither the shot sound nor any
        // vibrate line is logged.
        run("UI.btnSound", "UI.btnVibro", "FireMode.btnDownShot");
        Assert.Equal(0, count("sound: pistol_shot") + count("vibrate"));
        Assert.Equal("vibro_off", scene.fireMode.vibroImage.sprite.name);
        // restart keeps PlayerPrefs, so the off settings survive: the menu click is silent and the
        // vibration icon stays off.
        restart();
        run("UI.btnPlay");
        Assert.Equal(0, count("sound: click"));
        play(0);
        Assert.Equal("vibro_off", scene.fireMode.vibroImage.sprite.name);
        // Turning both back on brings back the shot sound and the 75 ms vibration.
        run("UI.btnSound", "UI.btnVibro", "FireMode.btnDownShot");
        Assert.Equal(1, count("sound: pistol_shot") * count("vibrate 75 ms"));
    }

    [Fact]
    public void shareHidesTheScreenAndHandsOnThePicture() {
        play(0);
        // The game canvas is hidden at alpha 0 while the picture is taken and is back at 1 after
        // 0.02 s.
        run("UI.btnShare");
        Assert.Equal(0, scene.ui.gameCanvasGroup.alpha);
        run("wait 0.02");
        Assert.Equal(1, scene.ui.gameCanvasGroup.alpha);
        // Single throws unless exactly one share line was logged. The part after the separator
        // must be the path of an existing file.
        var line = log.ToString().Split('\n').Single(l => l.StartsWith("share: "));
        Assert.StartsWith("share: Scare the enemy! In app Gun Camera 3D Simulator #exampleapps", line);
        Assert.True(File.Exists(line.Split(" | ")[1].Trim()));
    }

    [Fact]
    public void saveAsksForThePermissionOnce() {
        play(0);
        // Two saves ask for the permission only once but show the toast both times, and every
        // saved file matches the image name pattern.
        run("UI.btnSaveImage", "UI.btnSaveImage");
        Assert.Equal(1, count("permission asked"));
        Assert.Equal(2, count("toast: Saved"));
        var dir = Path.Combine(Application.persistentDataPath, "Gun Camera 3D Simulator");
        Assert.All(Directory.GetFiles(dir), f => Assert.Matches(@"img_[\d-]+ [\d_]+\.png$", f));
    }

    [Fact]
    public void linksOpenTheirAddresses() {
        // Each link button logs exactly one open line for its own address.
        run("UI.btnMoreGames", "UI.btnPolicy");
        Assert.Equal(1, count("open https://games.example/more") * count("open https://games.example/policy"));
    }
}
