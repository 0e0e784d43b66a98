/*
 * Runs the shooting screen for the currently chosen weapon. OnEnable shows the webcam and
 * schedules StartSet. StartSet picks the weapon and wires reactive properties that swap button
 * sprites and the weapon's pose objects. The button handlers flip those properties or call Shot.
 * Shot spends ammo, awards coins, plays effects and blocks further shots through isCanShot until a
 * timer releases it. btnReload refills the ammo. Timers, the auto-fire loop and subscriptions live
 * in three separate disposable groups, and OnDisable clears all of them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

public class FireMode : MonoBehaviour
{
    public Game game;

    [Header("UI")]
    public Text ammoText;
    public Image aimImage;
    public Image viewImage;
    public Image laserImage;
    public Image vibroImage;
    public GameObject ammoReloadPad;
    [Header("Ресурсы")]
    public GameObject bulletPrefab;
    public Sprite[] aimSprite;
    public Sprite[] viewSprite;
    public Sprite[] laserSprite;
    public Sprite[] vibroSprite;
    public Color greenColor;
    public Material greenMat;

    [Header("Параметры")]
    public int weaponNum;
    public Weapon weapon;
    public IntReactiveProperty ammoCurrent;
    public bool isCanShot, isPressedScreenBtn;
    public BoolReactiveProperty isAimMode, isLaserMode, isGreen;
    /// <summary>
    /// disposoble holds long-lived subscriptions, disposobleShotAuto holds the auto-fire loop, and
    /// disposobleTimersGame holds delayed effects and cooldowns.
    /// </summary>
    private CompositeDisposable disposobleTimersGame, disposobleShotAuto, disposoble;
    private IDisposable shotTimer;

    private void OnEnable()
    {
        // Subscriptions, ammo and isCanShot are set only after this 0.01 s delay, but the webcam
        // is switched on at once.
        Invoke("StartSet", 0.01f);
        game.webCam.gameObject.SetActive(true);
    }
    private void OnDisable()
    {
        game.webCam.gameObject.SetActive(false);
        // Reset before the groups are cleared, so the aim subscriber still runs and restores the
        // pose and the webcam scale.
        isAimMode.Value = false;
        disposobleTimersGame.Clear();
        disposobleShotAuto.Clear();
        disposoble.Clear();
    }
    private void StartSet()
    {
        disposobleShotAuto = new CompositeDisposable();
        disposobleTimersGame = new CompositeDisposable();
        disposoble = new CompositeDisposable();
        game = Game.instance;
        weaponNum = game.ui.chooseItem;
        weapon = game.weaponList[weaponNum];
        // Subscribing replays the current value right away. An empty magazine starts btnReload
        // automatically. A weapon with ammo 1 shows just the count, and any other weapon shows
        // count/capacity.
        ammoCurrent.Subscribe(x => {
            if (weapon.ammo != 1)
                ammoText.text = ammoCurrent + "/" + weapon.ammo;
            else
                ammoText.text = string.Empty + ammoCurrent;
            if (x <= 0)
                btnReload();
        }).AddTo(disposoble);
        // Pose object 0 is shown outside aim and object 2 inside aim. Object 1 is the shot pose,
        // which is always hidden here.
        isAimMode.Subscribe(b => {
            aimImage.sprite = aimSprite[b ? 1 : 0];
            weapon.stateObjList[0].SetActive(!b);
            weapon.stateObjList[1].SetActive(false);
            weapon.stateObjList[2].SetActive(b);
            game.webCam.rawImage.transform.DOScale(b ? 1.5f : 1f, 0.3f);
            if (isLaserMode.Value && weapon.laserObjList.Count > 0)
                weapon.laserObjList[0].SetActive(!b);
        }).AddTo(disposoble);
        // The Where filter makes laser toggles have no visible effect on weapons without a laser.
        isLaserMode.Where(b => weapon.isLaser).Subscribe(b => {
            laserImage.sprite = laserSprite[b ? 1 : 0];
            if (!isAimMode.Value)
                weapon.laserObjList[0].SetActive(b);
            weapon.laserObjList[1].SetActive(false);
        }).AddTo(disposoble);
        isGreen.Subscribe(b => {
            viewImage.sprite = viewSprite[b ? 1 : 0];
            SetGreenView(b);
        }).AddTo(disposoble);
        Preferences.vibrationEnabled.Subscribe(b => vibroImage.sprite = vibroSprite[b ? 1 : 0]).AddTo(disposoble);
        isCanShot = true;
        ammoCurrent.Value = weapon.ammo;
        // Subscribe has already pushed the current values, so these assignments notify only when
        // they change a value.
        isAimMode.Value = isLaserMode.Value = isGreen.Value = false;
        aimImage.gameObject.SetActive(weapon.isAim);
        laserImage.gameObject.SetActive(weapon.isLaser);
        if (weapon.type == Weapon.Type.grenades ||
           weapon.type == Weapon.Type.knife)
            ammoReloadPad.SetActive(false);
        else
            ammoReloadPad.SetActive(true);   
    }
    /// <summary>
    /// Tints the webcam and every direct child Image of the weapon. A null material restores the
    /// default UI material.
    /// </summary>
    private void SetGreenView(bool b)
    {
        game.webCam.rawImage.material = b ? greenMat : null;
        for (int i = 0; i < weapon.transform.childCount; i++)
        {
            Image img = weapon.transform.GetChild(i).GetComponent<Image>();
            if (img)
                img.material = b ? greenMat : null;
        }
    }
    public void btnDownShot()
    {
        if (weapon.type != Weapon.Type.grenades)
        {
            if (weapon.type != Weapon.Type.auto)
            {
                if (isCanShot)
                    Shot();
            }
            else
            {
                // Clearing first keeps repeated presses from stacking loops. StartWith fires at
                // once, and each later tick every timeShot seconds first checks that the button is
                // still held. Shot's own isCanShot check drops ticks that arrive during cooldown.
                disposobleShotAuto.Clear();
                isPressedScreenBtn = true;
                Observable.Interval(TimeSpan.FromSeconds(weapon.timeShot))
                    .StartWith(0).TakeWhile(_ => isPressedScreenBtn)
                    .Subscribe(_ => {
                        Shot();
                    }).AddTo(disposobleShotAuto);
            }
        }
        else
        {
            // A grenade press only shows the hold pose; the throw happens on release in btnUpShot.
            if (isCanShot && ammoCurrent.Value > 0)
            {
                weapon.stateObjList[0].SetActive(false);
                weapon.stateObjList[1].SetActive(true);
                weapon.stateObjList[2].SetActive(false);
            }
        }
    }
    public void btnUpShot()
    {
        isPressedScreenBtn = false;
        if (isCanShot && ammoCurrent.Value > 0 && weapon.type == Weapon.Type.grenades)
        {
            weapon.stateObjList[0].SetActive(false);
            weapon.stateObjList[1].SetActive(false);
            weapon.stateObjList[2].SetActive(true);
            Shot();
        }
    }
    public void Shot()
    {
        // Every path into a shot passes this gate, including auto-fire ticks and grenade releases.
        if (ammoCurrent.Value <= 0 || !isCanShot) return;
        ammoCurrent.Value -= 1;
        // Each shot earns one coin; gran earns 5 in total and grenades earn 2 through the extra
        // coin in their branch.
        game.COIN.Value += 1;
        if (weapon.type == Weapon.Type.gran)
            game.COIN.Value += 4;
        // Delay before the pose returns after a shot, and before the explosion for grenades.
        float time = 0.1f;
        if (weapon.type == Weapon.Type.knife || weapon.type == Weapon.Type.grenades)
            time = 0.2f;
        if (weapon.particleGran)
            weapon.particleGran.gameObject.SetActive(false);
        isCanShot = false;
        if (weapon.type != Weapon.Type.grenades)
        {
            weapon.shotSndList[UnityEngine.Random.Range(0, weapon.shotSndList.Count)].Play();
            if (Preferences.vibrationEnabled.Value)
                Vibration.Vibrate(75);
            if (!isAimMode.Value)
            {
                weapon.stateObjList[0].SetActive(false);
                weapon.stateObjList[1].SetActive(true);
                if (isLaserMode.Value && weapon.laserObjList.Count > 1)
                {
                    weapon.laserObjList[0].SetActive(false);
                    weapon.laserObjList[1].SetActive(true);
                }
                // Calling Stop before Play restarts the muzzle effect even if it is still running.
                weapon.particle.Stop();
                weapon.particle.Play();
                // A revolver ejects no casing per shot; its casings come out all together in
                // btnReload.
                if (weapon.type != Weapon.Type.revolver)
                {
                    if (weaponNum != 3)
                    {
                        bulletUp(weapon.bulletPoint[0]);
                    }
                    else
                    {
                        // Weapon index 3 takes a second round and coin and throws two casings, the
                        // second mirrored on x.
                        ammoCurrent.Value -= 1;
                        game.COIN.Value += 1;
                        bulletUp(weapon.bulletPoint[0]);
                        bulletUp(weapon.bulletPoint[1], true);
                        weapon.particleAim.Stop();
                        weapon.particleAim.Play();
                    }
                }
            }
            else
            {
                weapon.particleAim.Stop();
                weapon.particleAim.Play();
                if (weapon.type != Weapon.Type.revolver)
                    bulletUp(weapon.bulletPoint[1]);
            }
            // Restores the idle pose, but skips it if aim was entered in the meantime so the aim
            // pose is left alone.
            Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ => {
                if (!isAimMode.Value)
                {
                    weapon.stateObjList[1].SetActive(false);
                    weapon.stateObjList[0].SetActive(true);
                    if (isLaserMode.Value)
                    {
                        weapon.laserObjList[1].SetActive(false);
                        weapon.laserObjList[0].SetActive(true);
                    }
                }
            }).AddTo(disposobleTimersGame);
            if (weapon.type == Weapon.Type.gran)
            {
                // For gran, the impact effect and a stronger vibration follow 2.3 s after the
                // shot.
                Observable.Timer(TimeSpan.FromSeconds(2.3f)).Subscribe(_ => {
                    weapon.particleGran.gameObject.SetActive(true);
                    weapon.particleGran.Play();
                    if (Preferences.vibrationEnabled.Value)
                        Vibration.Vibrate(100);
                }).AddTo(disposobleTimersGame);
            }
        }
        else
        {
            
            game.COIN.Value += 1;
            weapon.particle.Stop();
            weapon.shotSndList[0].Play();
            // The particle is hidden and then reshown at startParticle plus a random offset of up
            // to ±500 on x and ±200 on y.
            weapon.particle.gameObject.SetActive(false);
            Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ => {
                weapon.stateObjList[0].SetActive(true);
                weapon.stateObjList[1].SetActive(false);
                weapon.stateObjList[2].SetActive(false);
                weapon.particle.transform.localPosition = 
                    weapon.startParticle + 
                    UnityEngine.Vector3.right * UnityEngine.Random.Range(-500f, 500f) + 
                    UnityEngine.Vector3.up * UnityEngine.Random.Range(-200f, 200f);
                weapon.particle.gameObject.SetActive(true);
                weapon.particle.Play();
                weapon.shotSndList[1].Play();
                if (Preferences.vibrationEnabled.Value)
                    Vibration.Vibrate(175);
            }).AddTo(disposobleTimersGame);
        }
        // Cooldown timers are cleared when the component is disabled, and StartSet sets isCanShot
        // back to true on the next enable, so firing is never left blocked; a reload cancels it.
        shotTimer = Observable.Timer(TimeSpan.FromSeconds(weapon.timeShot)).Subscribe(_ => {
            isCanShot = true;
        }).AddTo(disposobleTimersGame);
    }
    public void btnReload()
    {
        float time = 0.7f;
        if (weapon.type == Weapon.Type.knife)
            time = 0.3f;
        else if (weapon.type != Weapon.Type.grenades)
            game.ui.reloadSnd.Play();
        isCanShot = false;
        // Cancels a pending cooldown, so isCanShot stays false until the refill timer fires.
        shotTimer?.Dispose();
        if (weapon.type == Weapon.Type.revolver)
        {
            // One casing per spent round: with ammo 6 and 2 left, four casings are thrown.
            for (int i = 0; i < weapon.ammo - ammoCurrent.Value; i++)
                bulletUp(weapon.bulletPoint[isAimMode.Value ? 1 : 0]);
        }
        Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ => {
            ammoCurrent.Value = weapon.ammo;
            isCanShot = true;
        }).AddTo(disposobleTimersGame);
    }
    public void btnAim()
    {
        // Only the property is flipped; its subscriber in StartSet applies the visual changes, and
        // the sound key follows the new state.
        isAimMode.Value = !isAimMode.Value;
        VSound.Play(isAimMode.Value ? "aim_on" : "aim_off");
    }
    public void btnGreen()
    {
        isGreen.Value = !isGreen.Value;
        VSound.Play(isGreen.Value ? "nvg_on" : "nvg_off");
    }
    public void btnLaser()
    {
        isLaserMode.Value = !isLaserMode.Value;
        VSound.Play(isLaserMode.Value ? "laser_on" : "laser_off");
    }
    public void StopParticle(Transform path)
    {
        // GetComponentsInChildren includes a ParticleSystem on path itself as well as on all its
        // descendants.
        ParticleSystem[] child = path.GetComponentsInChildren<ParticleSystem>();
        foreach (var item in child)
            item.Stop();
    }
    /// <summary>
    /// Spawns a casing at trans and shows its child model for the weapon type: h for gran and
    /// revolver, r for auto and snip, s for shotgun. Other types show no model. The impulse is
    /// random between bulletUpOtV3 and bulletUpDoV3 on each axis, and isInvert mirrors the sideways
    /// part.
    /// </summary>
    public void bulletUp(Transform trans, bool isInvert = false)
    {
        GameObject b = Instantiate(bulletPrefab);
        b.transform.SetParent(trans);
        // Set after parenting so the casing keeps unit scale relative to trans.
        b.transform.localScale = Vector3.one;
        b.transform.position = trans.position;
        b.transform.rotation = trans.rotation;
        Rigidbody rb = b.GetComponent<Rigidbody>();
        Transform bu = null;
        if (new Weapon.Type[] { Weapon.Type.gran, Weapon.Type.revolver }.Contains(weapon.type))
            bu = b.transform.Find("h");
        if (new Weapon.Type[] { Weapon.Type.auto, Weapon.Type.snip }.Contains(weapon.type))
            bu = b.transform.Find("r");
        if (weapon.type == Weapon.Type.shotgun)
            bu = b.transform.Find("s");
        if (bu)
            bu.gameObject.SetActive(true);
        if (isGreen.Value && bu)
            bu.GetComponent<Renderer>().material.SetColor("_Color", greenColor);
        Vector3 v = b.transform.up * UnityEngine.Random.Range(weapon.bulletUpOtV3.y, weapon.bulletUpDoV3.y) +
            b.transform.right * UnityEngine.Random.Range(weapon.bulletUpOtV3.x, weapon.bulletUpDoV3.x) * (isInvert ? -1 : 1) +
            b.transform.forward * UnityEngine.Random.Range(weapon.bulletUpOtV3.z, weapon.bulletUpDoV3.z);
        Vector3 tor = Vector3.up * UnityEngine.Random.Range(-5f, 5) + Vector3.back * UnityEngine.Random.Range(-5f, 5) + Vector3.right * UnityEngine.Random.Range(-5f, 5);
        rb.AddForce(v, ForceMode.Impulse);
        rb.AddTorque(tor, ForceMode.Impulse);
        Destroy(b, 2.5f);
        // Reading Renderer.material made a per-object copy for the tint, so that copy is destroyed
        // along with the casing.
        if (isGreen.Value && bu)
            Destroy(bu.GetComponent<Renderer>().material, 2.5f);
    }

}
