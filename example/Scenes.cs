// The scene builders: the objects, components, references and button wiring that Unity's scene
// files would hold for MainMenu and Level_001 to Level_035. Sprites are blank placeholders with a
// name; UI positions are canvas pixels, world positions are world units.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's object tree in code. Register maps MainMenu and every level name to a
/// builder for the engine to call when that scene loads. The builders create objects with the small
/// helpers, attach components, fill in the fields the game scripts read, and bind button listeners.
/// Host.Click finds buttons by object name, so the names given to Btn are the names the click
/// command uses. Every level uses the same Level builder, and so the same map, waves and UI.
/// Persistent runs first in both scenes, and PersistentLate builds the sound, ad and video-ad
/// managers.
/// </summary>
public static class Scenes
{
    /// <summary>Set by `-- designer`: the level scene then holds a LevelDesigner.</summary>
    public static bool designer;

    public static void Register()
    {
        Engine.scenes["MainMenu"] = MainMenu;
        // Level names are padded to three digits: 1 becomes "Level_001" and 35 becomes
        // "Level_035". All of them map to the same Level builder.
        for (int i = 1; i <= US.iLevelCount; i++) Engine.scenes["Level_" + i.ToString("000")] = Level;
    }

    // ---- helpers ----
    static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // The object is parented before its position is set, so x and y are relative to the parent
        // and z is always 0. With no parent the object is a root.
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static Text Tx(GameObject parent, string name, string text = "")
    {
        var t = Go(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Img(GameObject parent, string name) => Go(name, parent).AddComponent<Image>();

    static Button Btn(GameObject parent, string name, Action click)
    {
        var go = Go(name, parent);
        // The Image goes on before the Button, so every Btn object also carries an image.
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        b.onClick.AddListener(click);
        return b;
    }

    static SpriteRenderer Sr(GameObject go, string sprite)
    {
        var sr = go.AddComponent<SpriteRenderer>();
        // Each call creates a new Sprite named after its argument. Nothing is shared between
        // renderers.
        sr.sprite = new Sprite(sprite);
        return sr;
    }

    static Sprite[] Sprites(string prefix, int count) =>
        Enumerable.Range(0, count).Select(i => new Sprite(prefix + i)).ToArray();

    static T Panel<T>(GameObject parent, string name) where T : MonoBehaviour
    {
        var go = Go(name, parent);
        go.AddComponent<RectTransform>();
        // Every panel gets a MenuAnim, and only one when T is MenuAnim itself. For other T,
        // callers fetch the extra MenuAnim with GetComponent.
        if (typeof(T) != typeof(MenuAnim)) go.AddComponent<MenuAnim>();
        return go.AddComponent<T>();
    }

    static AudioSource Audio(GameObject parent, string name, bool loop, float length)
    {
        var a = Go(name, parent).AddComponent<AudioSource>();
        a.loop = loop;
        // clipLength is in seconds.
        a.clipLength = length;
        return a;
    }

    static void Camera()
    {
        var cam = Go("Main Camera");
        // The MainCamera tag is what Camera.main looks up, and Host turns tap and drag coordinates
        // through it. An orthographic size of 5 makes the view 10 world units high.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>().orthographicSize = 5;
    }

    // ---- the managers that each scene holds; the persistent ones keep their first copy ----
    static void Persistent()
    {
        Go("US").AddComponent<US>();
        Go("TurUpgMngr").AddComponent<TurUpgMngr>();
    }

    static void PersistentLate()
    {
        var sound = Go("SoundMngr").AddComponent<SoundMngr>();
        // Two non-looping music tracks of 8 seconds each, plus looping one-second sources for the
        // three continuous weapons.
        sound.listMusic = new[] { Audio(sound.gameObject, "Music0", false, 8), Audio(sound.gameObject, "Music1", false, 8) };
        sound.audioMachGun = Audio(sound.gameObject, "MachGun", true, 1);
        sound.audioTesla = Audio(sound.gameObject, "Tesla", true, 1);
        sound.audioSpray = Audio(sound.gameObject, "Spray", true, 1);
        // Each effect gets three one-shot sources of 0.5 seconds, named with an index, for example
        // Rocket0 to Rocket2.
        AudioSource[] Pool(string name) => Enumerable.Range(0, 3).Select(i => Audio(sound.gameObject, name + i, false, 0.5f)).ToArray();
        sound.listRocket = Pool("Rocket");
        sound.listPlasma = Pool("Plasma");
        sound.listExplosion = Pool("Explosion");
        sound.listIce = Pool("Ice");

        Go("AdmobMngr").AddComponent<AdmobMngr>();

        var ads = Go("UnityAdsMngr").AddComponent<UnityAdsMngr>();
        // The failure and reward panels each have a close button. txReward starts empty.
        ads.menuAnimFailed = Panel<MenuAnim>(ads.gameObject, "AdsFailed");
        Tx(ads.menuAnimFailed.gameObject, "txFailed", "Video is not available");
        Btn(ads.menuAnimFailed.gameObject, "BtnFailedCloseClick", ads.BtnFailedCloseClick);
        ads.menuAnimFinished = Panel<MenuAnim>(ads.gameObject, "AdsFinished");
        ads.txReward = Tx(ads.menuAnimFinished.gameObject, "txReward");
        Btn(ads.menuAnimFinished.gameObject, "BtnFinishedCloseClick", ads.BtnFinishedCloseClick);
    }

    static GameObject Upgrade(GameObject parent)
    {
        // The upgrade panel is built the same way in the main menu and in the level. The caller
        // gets its GameObject back.
        var upg = Panel<MenuUpgMngr>(parent, "Upgrade");
        var go = upg.gameObject;
        upg.listImgTurret = Enumerable.Range(0, 7)
            .Select(i => Btn(go, "BtnTurrectClick" + i, () => upg.BtnTurrectClick(i)).GetComponent<Image>()).ToArray();
        upg.listImgGas = Enumerable.Range(0, 2)
            .Select(i => Btn(go, "BtnGasClick" + i, () => upg.BtnGasClick(i)).GetComponent<Image>()).ToArray();
        upg.txLevelCur = Tx(go, "txLevelCur");
        upg.txInfLine0 = Tx(go, "txInfLine0");
        upg.txInfLine1 = Tx(go, "txInfLine1");
        upg.txUpgradeCost = Tx(go, "txUpgradeCost");
        upg.txUserExp = Tx(go, "txUserExp");
        upg.btnUpgrade = Btn(go, "BtnUpgUpgradeClick", upg.BtnUpgUpgradeClick);
        // imgUpgrade and the image lists are the buttons' own Images, not separate children.
        upg.imgUpgrade = upg.btnUpgrade.GetComponent<Image>();
        upg.txUpgrade = Tx(upg.btnUpgrade.gameObject, "txUpgrade");
        upg.btnUnityAds = Btn(go, "BtnShowUnityAdsClick", upg.BtnShowUnityAdsClick);
        upg.txExpReward = Tx(upg.btnUnityAds.gameObject, "txExpReward");
        Btn(go, "BtnUpgPlayClick", upg.BtnUpgPlayClick);
        return go;
    }

    // ---- MainMenu ----
    static void MainMenu()
    {
        Persistent();
        Camera();
        // In the main menu, the late managers come before the canvas. In Level they come after the
        // whole tree.
        PersistentLate();

        var canvas = Go("Canvas");
        var mm = Go("MainMenuMngr", canvas).AddComponent<MainMenuMngr>();

        mm.menuAnimWelcome = Panel<MenuAnim>(mm.gameObject, "Welcome");
        var welcome = mm.menuAnimWelcome.gameObject;
        Btn(welcome, "BtnWelcomePlayClick", mm.BtnWelcomePlayClick);
        // The four sound buttons bind static SoundMngr methods, not an instance.
        Btn(welcome, "StopMusic", SoundMngr.StopMusic);
        Btn(welcome, "StartMusic", SoundMngr.StartMusic);
        Btn(welcome, "StopSoundEffects", SoundMngr.StopSoundEffects);
        Btn(welcome, "StartSoundEffects", SoundMngr.StartSoundEffects);

        var ml = Panel<MenuLevel>(mm.gameObject, "Level");
        mm.menuAnimLevel = ml.GetComponent<MenuAnim>();
        var level = ml.gameObject;
        // Five level slots are built. Each object, named BtnClick0 to BtnClick4, holds the
        // BtnLevel, an Image and a Button wired to that BtnLevel's BtnClick, so "click BtnClick0"
        // presses the first slot.
        ml.listButtons = Enumerable.Range(0, 5).Select(i =>
        {
            var slot = Go("BtnClick" + i, level);
            var bl = slot.AddComponent<BtnLevel>();
            slot.AddComponent<Image>();
            bl.button = slot.AddComponent<Button>();
            bl.button.onClick.AddListener(bl.BtnClick);
            bl.txLevel = Tx(slot, "txLevel");
            bl.imgStar0 = Img(slot, "imgStar0");
            bl.imgStar1 = Img(slot, "imgStar1");
            bl.imgStar2 = Img(slot, "imgStar2");
            bl.imgStar3 = Img(slot, "imgStar3");
            bl.imgLock = Img(slot, "imgLock");
            return bl;
        }).ToArray();
        // Only the GameObjects of the prev and next buttons are kept.
        ml.goBtnStagePrev = Btn(level, "BtnStagePrevClick", ml.BtnStagePrevClick).gameObject;
        ml.goBtnStageNext = Btn(level, "BtnStageNextClick", ml.BtnStageNextClick).gameObject;
        ml.txStage = Tx(level, "txStage");
        ml.txLevelClear = Tx(level, "txLevelClear");
        var casual = Btn(level, "BtnCasualClick", ml.BtnCasualClick).gameObject;
        // Each difficulty button holds a selected and an unselected image as children.
        ml.imgCasualSelected = Img(casual, "imgCasualSelected");
        ml.imgCasualUnselected = Img(casual, "imgCasualUnselected");
        var normal = Btn(level, "BtnNormalClick", ml.BtnNormalClick).gameObject;
        ml.imgNormalSelected = Img(normal, "imgNormalSelected");
        ml.imgNormalUnselected = Img(normal, "imgNormalUnselected");
        var veteran = Btn(level, "BtnVeteranClick", ml.BtnVeteranClick).gameObject;
        ml.imgVeteranSelected = Img(veteran, "imgVeteranSelected");
        ml.imgVeteranUnselected = Img(veteran, "imgVeteranUnselected");
        Btn(level, "BtnLevelBackClick", mm.BtnLevelBackClick);

        mm.menuAnimGameType = Panel<MenuAnim>(mm.gameObject, "GameType");
        var type = mm.menuAnimGameType.gameObject;
        mm.txGameTypeLevel = Tx(type, "txGameTypeLevel");
        Btn(type, "BtnGameTypeNormalClick", mm.BtnGameTypeNormalClick);
        Btn(type, "BtnGameTypeEndlessClick", mm.BtnGameTypeEndlessClick);
        Btn(type, "BtnGameTypeSingleLifeClick", mm.BtnGameTypeSingleLifeClick);
        Btn(type, "BtnGameTypeBackClick", mm.BtnGameTypeBackClick);

        // The main-menu manager keeps only the upgrade panel's MenuAnim.
        mm.menuAnimGameUpgrade = Upgrade(mm.gameObject).GetComponent<MenuAnim>();

        mm.menuAnimGameLoading = Panel<MenuAnim>(mm.gameObject, "Loading");
        Tx(mm.menuAnimGameLoading.gameObject, "txLoading", "Loading...");
    }

    // ---- Level_001 to Level_035: the example map ----
    const int Cols = 16, Rows = 10;

    static Pooler Pool(string name, GameObject goBase, int count)
    {
        var pooler = Go(name).AddComponent<Pooler>();
        // The template becomes a child of its pooler and is deactivated, so Active and Show never
        // reach it.
        goBase.transform.parent = pooler.transform;
        goBase.SetActive(false);
        pooler.goBase = goBase;
        pooler.iPoolCount = count;
        return pooler;
    }

    static GameObject Prefab(string name, float radius)
    {
        var go = Go(name);
        Sr(go, name);
        // A radius of 0 means no collider, as for the explosion and the way arrow.
        if (radius > 0) go.AddComponent<CircleCollider2D>().radius = radius;
        return go;
    }

    static Pooler TurretPool(Turret.TurretTypes type)
    {
        // The object is named after its type, for example "TurGun". Each of the three upgrade
        // levels gets 16 sprites, named like Gun_0_0 to Gun_0_15.
        var go = Prefab("Tur" + type, 1);
        var t = go.AddComponent<Turret>();
        t.turretType = type;
        t.listSpritesLevel0 = Sprites(type + "_0_", 16);
        t.listSpritesLevel1 = Sprites(type + "_1_", 16);
        t.listSpritesLevel2 = Sprites(type + "_2_", 16);
        t.listShootPoints = Enumerable.Range(0, 3).Select(i =>
        {
            var sp = Go("ShootPoint" + i, go).AddComponent<ShootPoint>();
            sp.vCenter = new Vector3(0, 0.1f, 0);
            // Each of the three shoot points gets 7 points on a 0.35 radius around (0, 0.1), at
            // k·15° for k = 0…6. k = 0 gives (0.35, 0.1) and k = 6 gives (0, 0.45), so the points
            // cover a quarter circle.
            sp.vList = Enumerable.Range(0, 7).Select(k => sp.vCenter +
                new Vector3(0.35f * (float)Math.Cos(k * Math.PI / 12), 0.35f * (float)Math.Sin(k * Math.PI / 12), 0)).ToArray();
            return sp;
        }).ToArray();
        t.goGunShoot = Go("GunShoot", go);
        Sr(t.goGunShoot, "GunShoot");
        // The muzzle flash starts inactive.
        t.goGunShoot.SetActive(false);
        TeslaBolt Bolt(string name)
        {
            var tb = Go(name, go).AddComponent<TeslaBolt>();
            tb.goBolt = Go("Bolt", tb.gameObject);
            Sr(tb.goBolt, "TeslaBolt");
            return tb;
        }
        t.teslaBolt_0 = Bolt("TeslaBolt0");
        t.teslaBolt_1 = Bolt("TeslaBolt1");
        t.srTurRadius = Sr(Go("Radius", go), "TurRadius");
        // Each turret type gets a pool of 8, named for example "PoolTurGun".
        return Pool("PoolTur" + type, go, 8);
    }

    static void Level()
    {
        Persistent();
        Camera();
        Go("ScrMngr").AddComponent<ScrMngr>();
        var camUi = Go("UICamera");
        // The UI camera is not tagged, so Camera.main still resolves to "Main Camera".
        camUi.AddComponent<Camera>();
        camUi.AddComponent<CamUI>();

        // grid: rows 0 and 1 lie under the bottom bar; the way's cells are Way
        var pm = Go("ParcelMngr").AddComponent<ParcelMngr>();
        pm.listParcelRow = new List<ParcelRow>();
        for (int r = 0; r < Rows; r++)
        {
            var row = Go("Row" + r, pm.gameObject).AddComponent<ParcelRow>();
            row.listParcel = new List<Parcel>();
            for (int c = 0; c < Cols; c++)
            {
                var p = Go("Parcel" + c, row.gameObject).AddComponent<Parcel>();
                // The way cells are row 7 from column 0 to 8, then column 8 from row 7 to row 3,
                // then row 3 from column 8 to 15. Cell (7, 8) and cell (3, 8) are the two bends.
                bool onWay = (r == 7 && c <= 8) || (c == 8 && r >= 3 && r <= 7) || (r == 3 && c >= 8);
                // The rows-below-2 test comes first, so it would override the way. No way cell
                // lies in those rows.
                p.state = r < 2 ? ParcelMngr.ParcelStates.Disable : onWay ? ParcelMngr.ParcelStates.Way : ParcelMngr.ParcelStates.Empty;
                row.listParcel.Add(p);
            }
            pm.listParcelRow.Add(row);
        }

        var way = Go("Way").AddComponent<Way>();
        // The points run right along y = 2.5, down along x = 0.5, then right along y = -1.5. Way
        // sits at the origin, so the children P0 to P3 keep these positions as world positions.
        var points = new[] { new Vector3(-8.5f, 2.5f), new Vector3(0.5f, 2.5f), new Vector3(0.5f, -1.5f), new Vector3(8.5f, -1.5f) };
        way.listPoints = points.Select((v, i) => Go("P" + i, way.gameObject, v.x, v.y)).ToArray();

        var wm = Go("WaveMngr").AddComponent<WaveMngr>();
        // Every level starts with 1000 coins and 10 lives.
        wm.iLevelStartCoin = 1000;
        wm.iLevelStartLife = 10;
        WaveAttack Attack(GameObject parent, EnemyInfo.EnemyTypes type, int count, float health, float speed, float distance, int coin, int exp)
        {
            // Each attack object is named after its enemy type.
            var a = Go(type.ToString(), parent).AddComponent<WaveAttack>();
            a.enemyType = type; a.iCount = count; a.fHealth = health; a.fSpeed = speed;
            a.fDistanceToNext = distance; a.iKillCoin = coin; a.iKillExp = exp;
            return a;
        }
        for (int w = 1; w <= 2; w++)
        {
            var wave = Go("Wave" + w, wm.gameObject).AddComponent<Wave>();
            var ww = Go("WaveWay", wave.gameObject).AddComponent<WaveWay>();
            ww.way = way;
            // Wave 1 is four SUVs with 50 health, speed 1, 1.5 apart, worth 3 coins and 3
            // experience each. Wave 2 is two TankA followed by three DronA. Both waves use a
            // single WaveWay on the same Way.
            if (w == 1) ww.listWaveAtack.Add(Attack(ww.gameObject, EnemyInfo.EnemyTypes.SUV, 4, 50, 1, 1.5f, 3, 3));
            else
            {
                ww.listWaveAtack.Add(Attack(ww.gameObject, EnemyInfo.EnemyTypes.TankA, 2, 150, 0.8f, 2, 5, 5));
                ww.listWaveAtack.Add(Attack(ww.gameObject, EnemyInfo.EnemyTypes.DronA, 3, 40, 1.5f, 1, 4, 4));
            }
            wave.listWaveWays.Add(ww);
            wm.listWave.Add(wave);
        }

        // pooled prefabs
        var expl = Prefab("Explosion", 0);
        // The four-frame explosion pool is shared: enemies and every bullet pool are given the
        // same poolExp.
        expl.AddComponent<SpriteAnim>().listSprite = Sprites("Explosion", 4).ToList();
        var poolExp = Pool("PoolExplosion", expl, 8);

        var enemyGo = Prefab("Enemy", 0.3f);
        enemyGo.tag = "Enemy";
        var enemy = enemyGo.AddComponent<Enemy>();
        // There is one sprite set per EnemyTypes name, in the order Enum.GetNames returns, with
        // names like "SUVBottom".
        enemy.listSpriteSet = Enum.GetNames(typeof(EnemyInfo.EnemyTypes)).Select(n => new EnemySpriteSet
        {
            spriteBottom = new Sprite(n + "Bottom"), spriteLeft = new Sprite(n + "Left"),
            spriteRight = new Sprite(n + "Right"), spriteTop = new Sprite(n + "Top"),
        }).ToList();
        enemy.poolerExp = poolExp;
        // The health bar is a child 0.4 units above the enemy.
        enemy.srHealthBarGreen = Sr(Go("HealthBar", enemyGo, 0, 0.4f), "HealthBar");
        var poolEnemy = Pool("PoolEnemy", enemyGo, 8);

        Pooler BulletPool(string name)
        {
            // Bullets have a 0.1 collider and come 8 to a pool.
            var go = Prefab(name, 0.1f);
            go.AddComponent<Bullet>().poolerExp = poolExp;
            return Pool("Pool" + name, go, 8);
        }
        Pooler BurstPool(string name)
        {
            // Bursts have a 0.5 collider, a five-frame FlameAnim, and 12 to a pool.
            var go = Prefab(name, 0.5f);
            go.AddComponent<FlameAnim>().listSprite = Sprites(name, 5).ToList();
            return Pool("Pool" + name, go, 12);
        }

        var arrowGo = Prefab("WayArrow", 0);
        var arrow = arrowGo.AddComponent<WayArrow>();
        arrow.spriteRight = new Sprite("ArrowRight"); arrow.spriteLeft = new Sprite("ArrowLeft");
        arrow.spriteTop = new Sprite("ArrowTop"); arrow.spriteBottom = new Sprite("ArrowBottom");

        var canvas = Go("Canvas");
        var lv = Go("Level", canvas).AddComponent<Level>();
        lv.poolerBulletIce = BulletPool("Ice");
        lv.poolerRocket = BulletPool("Rocket");
        lv.poolerPlasma = BulletPool("Plasma");
        lv.poolerFlame = BurstPool("Flame");
        lv.poolerAcid = BurstPool("Acid");
        lv.poolerEnemy = poolEnemy;
        // Only 3 way arrows are pooled.
        lv.poolerWayArrow = Pool("PoolWayArrow", arrowGo, 3);

        var hud = Go("Hud", lv.gameObject);
        lv.txCoin = Tx(hud, "txCoin");
        lv.txExp = Tx(hud, "txExp");
        lv.txLife = Tx(hud, "txLife");
        lv.txWaveNo = Tx(hud, "txWaveNo");
        lv.txWaveSec = Tx(hud, "txWaveSec");

        lv.goMenuGame = Go("MenuGame", lv.gameObject);
        var pause = Btn(lv.goMenuGame, "BtnPauseClick", lv.BtnPauseClick).gameObject;
        lv.imgPauseSel = Img(pause, "imgPauseSel");
        lv.imgPauseUnsel = Img(pause, "imgPauseUnsel");
        var play = Btn(lv.goMenuGame, "BtnPlayClick", lv.BtnPlayClick).gameObject;
        lv.imgPlaySel = Img(play, "imgPlaySel");
        lv.imgPlayUnsel = Img(play, "imgPlayUnsel");
        var forward = Btn(lv.goMenuGame, "BtnPlayForwardClick", lv.BtnPlayForwardClick).gameObject;
        lv.imgPlayForwardSel = Img(forward, "imgPlayForwardSel");
        lv.imgPlayForwardUnsel = Img(forward, "imgPlayForwardUnsel");
        Btn(lv.goMenuGame, "BtnMenuClick", lv.BtnMenuClick);
        // HelpMngr must exist before the help button is made, because help.BtnHelpClick binds to
        // that instance.
        var help = Go("HelpMngr", canvas).AddComponent<HelpMngr>();
        var helpBtn = Btn(lv.goMenuGame, "BtnHelpClick", help.BtnHelpClick).gameObject;
        help.imgHelpSel = Img(helpBtn, "imgHelpSel");
        help.imgHelpUnsel = Img(helpBtn, "imgHelpUnsel");

        // These menus are plain objects, not Panels. Only goMenuUpgrade carries a MenuAnim.
        lv.goMenuBg = Img(lv.gameObject, "MenuBg").gameObject;
        lv.goMenuLoading = Go("MenuLoading", lv.gameObject);
        Tx(lv.goMenuLoading, "txLoading", "Loading...");
        lv.goMenuUpgrade = Upgrade(lv.gameObject);
        lv.goMenuFailed = Go("MenuFailed", lv.gameObject);
        Tx(lv.goMenuFailed, "txFailed", "Level Failed");
        Btn(lv.goMenuFailed, "BtnFailedReplayClick", lv.BtnFailedReplayClick);
        Btn(lv.goMenuFailed, "BtnFailedMainMenuClick", lv.BtnFailedMainMenuClick);
        lv.goMenuPaused = Go("MenuPaused", lv.gameObject);
        Tx(lv.goMenuPaused, "txPaused", "Paused");
        Btn(lv.goMenuPaused, "BtnPausedPlayClick", lv.BtnPausedPlayClick);
        Btn(lv.goMenuPaused, "BtnPausedReplayClick", lv.BtnPausedReplayClick);
        Btn(lv.goMenuPaused, "BtnPausedMainMenuClick", lv.BtnPausedMainMenuClick);

        var end = Go("GameEnd", lv.gameObject).AddComponent<GameEnd>();
        lv.gameEndScr = end;
        // Panel 0 holds life, experience and coins. Panel 1 holds the total and the three star
        // thresholds. Panel 2 holds lit and unlit star images. Panel 3 holds the finish button,
        // which calls Level, and the rate button, which calls GameEnd.
        end.listMenuAnim = Enumerable.Range(0, 4).Select(i => Panel<MenuAnim>(end.gameObject, "EndPanel" + i)).ToArray();
        GameObject p0 = end.listMenuAnim[0].gameObject, p1 = end.listMenuAnim[1].gameObject,
            p2 = end.listMenuAnim[2].gameObject, p3 = end.listMenuAnim[3].gameObject;
        end.txLife = Tx(p0, "txLife");
        end.txExp = Tx(p0, "txExp");
        end.txCoin = Tx(p0, "txCoin");
        end.txTotal = Tx(p1, "txTotal");
        end.txStarPointOne = Tx(p1, "txStarPointOne");
        end.txStarPointTwo = Tx(p1, "txStarPointTwo");
        end.txStarPointThree = Tx(p1, "txStarPointThree");
        end.goImgOneStar = Img(p2, "imgOneStar").gameObject;
        end.goImgOneStarDis = Img(p2, "imgOneStarDis").gameObject;
        end.goImgTwoStar = Img(p2, "imgTwoStar").gameObject;
        end.goImgTwoStarDis = Img(p2, "imgTwoStarDis").gameObject;
        end.goImgThreeStar = Img(p2, "imgThreeStar").gameObject;
        end.goImgThreeStarDis = Img(p2, "imgThreeStarDis").gameObject;
        Btn(p3, "BtnGameEndFinishClick", lv.BtnGameEndFinishClick);
        end.goBtnRate = Btn(p3, "BtnRateClick", end.BtnRateClick).gameObject;

        // bottom bar, hover ghost and cooldown bars
        var bottom = Go("MenuBottom");
        lv.goMenuBottom = bottom;
        var im = Go("InputMngr").AddComponent<InputMngr>();
        string[] items = { "Gun", "Slow", "Plasma", "Flame", "Acid", "Rocket", "Tesla", "TargetPrev", "TargetSet", "TargetNext", "GasSlow", "GasAcid", "Bomb" };
        im.listHoverItems = items.Select((n, i) =>
        {
            // The 13 items are spaced 1.2 apart at y = -4, so index 0 sits at x = -7.2 and index
            // 12 (Bomb) at x = 7.2.
            var hi = new HoverItem { spriteRendererButton = Sr(Go(n, bottom, -7.2f + 1.2f * i, -4), "Btn" + n) };
            // The first seven get TurretTypes value i, so their order here lines up with that
            // enum's values. The rest are parsed from the name, and Enum.Parse throws if a name is
            // not a HoverItemTypes member.
            if (i < 7) { hi.type = HoverItem.HoverItemTypes.Turret; hi.turretType = (Turret.TurretTypes)i; }
            else hi.type = (HoverItem.HoverItemTypes)Enum.Parse(typeof(HoverItem.HoverItemTypes), n);
            return hi;
        }).ToList();
        // Each cooldown bar sits 0.5 below its button: GasSlow (index 10) at 4.8, GasAcid (index
        // 11) at 6.0 and Bomb (index 12) at 7.2.
        im.srBombTime = Sr(Go("BombTime", bottom, 7.2f, -4.5f), "CoolDown");
        im.srGasSlowTime = Sr(Go("GasSlowTime", bottom, 4.8f, -4.5f), "CoolDown");
        im.srGasAcidTime = Sr(Go("GasAcidTime", bottom, 6.0f, -4.5f), "CoolDown");
        // The three bars start inactive.
        foreach (var bar in new[] { im.srBombTime, im.srGasSlowTime, im.srGasAcidTime }) bar.gameObject.SetActive(false);
        var ht = Go("HoverTurret").AddComponent<HoverTurret>();
        im.hoverTurret = ht;
        ht.spriteRenderer = Sr(ht.gameObject, "HoverTurret");
        // The hover ghost has seven turret sprites, HoverTur0 to HoverTur6, row and column guides,
        // a radius ring, and red and green variants of both its background and its radius.
        ht.listSprite = Sprites("HoverTur", 7).ToList();
        ht.srRow = Sr(Go("Row", ht.gameObject), "Row");
        ht.srCol = Sr(Go("Col", ht.gameObject), "Col");
        ht.srTurRadius = Sr(Go("Radius", ht.gameObject), "Radius");
        ht.spriteRedBg = new Sprite("RedBg"); ht.spriteGreenBg = new Sprite("GreenBg");
        ht.spriteRedRadius = new Sprite("RedRadius"); ht.spriteGreenRadius = new Sprite("GreenRadius");

        // hover menus
        var hm = Go("HoverMenuMngr", canvas).AddComponent<HoverMenuMngr>();
        // Like the other two hover menus, this one is a plain object with a RectTransform but no
        // MenuAnim.
        hm.goHoverMenuNew = Go("HoverMenuNew", hm.gameObject);
        hm.goHoverMenuNew.AddComponent<RectTransform>();
        // Button names follow the pattern "BtnHvNew" + type + "Click", for example
        // BtnHvNewGunClick.
        Button New(string type, Action click) => Btn(hm.goHoverMenuNew, "BtnHvNew" + type + "Click", click);
        hm.btnNewGun = New("Gun", hm.BtnHvNewGunClick);
        hm.btnNewSlow = New("Slow", hm.BtnHvNewSlowClick);
        hm.btnNewPlasma = New("Plasma", hm.BtnHvNewPlasmaClick);
        hm.btnNewFlame = New("Flame", hm.BtnHvNewFlameClick);
        hm.btnNewAcid = New("Acid", hm.BtnHvNewAcidClick);
        hm.btnNewRocket = New("Rocket", hm.BtnHvNewRocketClick);
        hm.btnNewTesla = New("Tesla", hm.BtnHvNewTeslaClick);
        hm.imgNewGun = hm.btnNewGun.GetComponent<Image>();
        hm.imgNewSlow = hm.btnNewSlow.GetComponent<Image>();
        hm.imgNewPlasma = hm.btnNewPlasma.GetComponent<Image>();
        hm.imgNewFlame = hm.btnNewFlame.GetComponent<Image>();
        hm.imgNewAcid = hm.btnNewAcid.GetComponent<Image>();
        hm.imgNewRocket = hm.btnNewRocket.GetComponent<Image>();
        hm.imgNewTesla = hm.btnNewTesla.GetComponent<Image>();
        Btn(hm.goHoverMenuNew, "BtnHvNewCloseClick", hm.BtnHvNewCloseClick);
        hm.goHoverMenuNewConfirm = Go("HoverMenuNewConfirm", hm.gameObject);
        hm.goHoverMenuNewConfirm.AddComponent<RectTransform>();
        Btn(hm.goHoverMenuNewConfirm, "BtnHvNewConfConfirmClick", hm.BtnHvNewConfConfirmClick);
        Btn(hm.goHoverMenuNewConfirm, "BtnHvNewConfCloseClick", hm.BtnHvNewConfCloseClick);
        hm.goHoverMenuUpdate = Go("HoverMenuUpdate", hm.gameObject);
        hm.goHoverMenuUpdate.AddComponent<RectTransform>();
        hm.btnUpdUpgrade = Btn(hm.goHoverMenuUpdate, "BtnHvUpdUpgradeClick", hm.BtnHvUpdUpgradeClick);
        hm.imgUpdUpgrade = hm.btnUpdUpgrade.GetComponent<Image>();
        hm.txUpdUpgrade = Tx(hm.btnUpdUpgrade.gameObject, "txUpdUpgrade");
        var destroy = Btn(hm.goHoverMenuUpdate, "BtnHvUpdDestroyClick", hm.BtnHvUpdDestroyClick);
        hm.txUpdDestroy = Tx(destroy.gameObject, "txUpdDestroy");
        Btn(hm.goHoverMenuUpdate, "BtnHvUpdSettingsClick", hm.BtnHvUpdSettingsClick);
        hm.animHoverSettings = Panel<MenuAnim>(hm.gameObject, "HoverSettings");
        var settings = hm.animHoverSettings.gameObject;
        // The radio images are added in tuple order: FirstContact is 0 and Weakest is 5. Each one
        // is a child named imgRadio under its priority button.
        hm.listGoImgRadioRedShootPriority = new List<GameObject>();
        foreach (var (name, click) in new (string, Action)[] {
            ("FirstContact", hm.BtnTurSetFirstContact), ("LastContact", hm.BtnTurSetLastContact),
            ("Fastest", hm.BtnTurSetFastest), ("Slowest", hm.BtnTurSetSlowest),
            ("Strongest", hm.BtnTurSetStrongest), ("Weakest", hm.BtnTurSetWeakest) })
            hm.listGoImgRadioRedShootPriority.Add(Img(Btn(settings, "BtnTurSet" + name, click).gameObject, "imgRadio").gameObject);
        // Each of the seven turret types gets its own pool of 8.
        hm.poolerTurGun = TurretPool(Turret.TurretTypes.Gun);
        hm.poolerTurSlow = TurretPool(Turret.TurretTypes.Slow);
        hm.poolerTurPlasma = TurretPool(Turret.TurretTypes.Plasma);
        hm.poolerTurFlame = TurretPool(Turret.TurretTypes.Flame);
        hm.poolerTurAcid = TurretPool(Turret.TurretTypes.Acid);
        hm.poolerTurRocket = TurretPool(Turret.TurretTypes.Rocket);
        hm.poolerTurTesla = TurretPool(Turret.TurretTypes.Tesla);

        var pre = Go("TurretPreInfMngr", canvas).AddComponent<TurretPreInfMngr>();
        pre.imgTurret = Img(pre.gameObject, "imgTurret");
        pre.listTurretSprite = Sprites("TurretInfo", 7);
        pre.txInf = Tx(pre.gameObject, "txInf");

        var mt = Go("MainTarget").AddComponent<MainTarget>();
        Sr(mt.gameObject, "MainTarget");
        // Indices 7, 8 and 9 are TargetPrev, TargetSet and TargetNext in the items array, so
        // MainTarget shares those bottom-bar renderers. Reordering items would change which
        // renderers it gets.
        mt.srBtnTargetPrev = im.listHoverItems[7].spriteRendererButton;
        mt.srBtnTargetSet = im.listHoverItems[8].spriteRendererButton;
        mt.srBtnTargetNext = im.listHoverItems[9].spriteRendererButton;

        var nw = Panel<MenuNextWave>(canvas, "MenuNextWave");
        // Panel added the MenuAnim that is stored here.
        nw.menuAnim = nw.GetComponent<MenuAnim>();
        // Enemy icons are named after the enum names, in GetNames order.
        nw.listSpriteEnemy = Enum.GetNames(typeof(EnemyInfo.EnemyTypes)).Select(n => new Sprite(n)).ToList();
        nw.listNextWaveItem = Enumerable.Range(0, 3).Select(i =>
        {
            var item = new NextWaveItem { goBase = Go("Item" + i, nw.gameObject) };
            item.imgEnemy = Img(item.goBase, "imgEnemy");
            item.txCount = Tx(item.goBase, "txCount");
            item.txHp = Tx(item.goBase, "txHp");
            return item;
        }).ToList();

        help.listMenuAnim = Enumerable.Range(0, 3).Select(i => Panel<MenuAnim>(help.gameObject, "Help" + i)).ToList();
        for (int i = 0; i < 3; i++)
        {
            // A for-loop variable is shared across iterations in C# closures, so k holds this
            // slide's index for the lambdas. Slide i gets a Prev button if i > 0, a Show button if
            // i < 2, and always a Close button. Slide 1's "PrevScrClick0" calls PrevScrClick(0).
            int k = i;
            var slide = help.listMenuAnim[i].gameObject;
            Tx(slide, "txHelp", "Help " + (i + 1));
            if (i > 0) Btn(slide, "PrevScrClick" + (i - 1), () => help.PrevScrClick(k - 1));
            if (i < 2) Btn(slide, "ShowScr" + (i + 1), () => help.ShowScr(k + 1));
            Btn(slide, "CloseScr" + i, () => help.CloseScr(k));
        }

        if (designer)
        {
            // In designer mode the level also gets a LevelDesigner with save, load and start
            // buttons.
            var ld = Go("LevelDesigner").AddComponent<LevelDesigner>();
            Btn(ld.gameObject, "SaveState", ld.SaveState);
            Btn(ld.gameObject, "LoadState", ld.LoadState);
            Btn(ld.gameObject, "StartGame", ld.StartGame);
        }

        // Here the late managers are built last, after the whole level tree.
        PersistentLate();
    }
}
