/*
 * Builds the game's scene entirely in code: every object and component is created and its
 * serialized fields are filled in, with reflection used for private ones. The whole tree is then
 * switched on at once. Template objects live under a separate inactive root so that they stay
 * dormant. Build first makes the WeaponData assets, then the managers, map, menus and both player
 * prefabs, and hands the prefabs to the network manager before activation. Audio clips are one
 * sample long, sprites are 1×1, and particle effects are an empty object with one child.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using Obmelin.Client.Management;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Object = UnityEngine.Object;

/// <summary>
/// The game's one scene as the Unity editor would hold it: objects, components, serialized values,
/// button wiring, blank placeholder art and clips, prefabs and the WeaponData assets.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Masks shift 1 by these indices: ground 1 &lt;&lt; 6 = 64, players 1 &lt;&lt; 7 = 128, bomb 1
    /// &lt;&lt; 8 = 256.
    /// </summary>
    public const int GroundLayer = 6, PlayerLayer = 7, BombLayer = 8;

    /// <summary>
    /// Set at the start of Build. A Prefab call made before that would leave its object at the top
    /// level, active.
    /// </summary>
    public static Transform Prefabs { get; private set; }
    /// <summary>
    /// The shop and Weapons both index this array, so Data.Create must run before either of them.
    /// </summary>
    static WeaponData[] weaponData;

    /// <summary>
    /// Builds everything under an inactive root and then activates it, so that every serialized
    /// value is in place before the first Awake, as when Unity loads a scene.
    /// </summary>
    public static GameObject Build()
    {
        // Set first, because Data.Create below already makes templates.
        Prefabs = Obj("Prefabs").transform;
        // Components under an inactive object run no Awake, Start or Update, so templates stay
        // dormant.
        Prefabs.gameObject.SetActive(false);

        GameObject scene = Obj("Scene");
        // Kept off until the end so that no Awake sees a half-filled component.
        scene.SetActive(false);
        Transform root = scene.transform;

        weaponData = Data.Create();
        // One mixer is shared by the volume manager and the pause menu's volume slider.
        AudioMixer mixer = ScriptableObject.CreateInstance<AudioMixer>();

        // Network, managers and server-side objects
        GameObject network = Obj("NetworkManager", root);
        NetworkManager networkManager = network.AddComponent<NetworkManager>();
        Transform players = Obj("Players", root).transform;
        GameObject serverObjects = Obj("ServerObjects", root);
        serverObjects.AddComponent<ServerTransform>();
        Transform preGameSpawn = Obj("PreGameSpawnPoint", root, new Vector3(0, 1, 0)).transform;
        // Set takes name, value pairs; a misspelled name throws ArgumentException and stops Build.
        Set(networkManager, "clientObjectsTransform", players, "serverObjectsTransform", serverObjects.transform,
            "preGameSpawnPoint", preGameSpawn, "AS", network.AddComponent<AudioSource>(), "buzzer", Clip("Buzzer"));
        Obj("GameManager", root).AddComponent<GameManager>();
        Obj("LobbyManager", root).AddComponent<LobbyManager>();
        Obj("GraphicsSettings", root).AddComponent<GraphicsSettings>();
        Obj("VolumeManager", root).AddComponent<VolumeManager>().mixer = mixer;

        GameObject visualMessages = Obj("VisualMessages", root);
        Set(visualMessages.AddComponent<VisualMessageManager>(), "messageText", AddText("VisualMessage", visualMessages.transform, ""));

        GameObject debug = Obj("DebugUI", root);
        Set(debug.AddComponent<DebugUI>(), "displayDebugStats", true, "playerCount", AddText("PlayerCount", debug.transform, ""),
            "canvasGroup", debug.AddComponent<CanvasGroup>());

        GameObject version = Obj("VersionManager", root);
        GameObject warning = Obj("VersionWarning", version.transform);
        // The warning starts hidden, and its Dismiss button is a child of it, so the button shows
        // only with the warning.
        warning.SetActive(false);
        Set(version.AddComponent<VersionManager>(), "warningText", AddText("VersionWarningText", warning.transform, ""));
        AddButton(warning.transform, "Dismiss").onClick.AddListener(version.GetComponent<VersionManager>().Disable);

        BuildMap(root);
        // The pause menu is built before the main menu because the main menu's NetworkUIManager
        // holds a reference to it.
        GameObject pauseMenu = BuildPauseMenu(root, mixer);
        BuildMainMenu(root, pauseMenu);

        // Assigned before activation, like every other serialized value.
        networkManager.LocalPlayerPrefab = BuildLocalPlayer();
        networkManager.NonLocalPlayerPrefab = BuildNonLocalPlayer();

        // Every Awake now runs, each seeing fully set fields.
        scene.SetActive(true);
        return scene;
    }

    static void BuildMainMenu(Transform root, GameObject pauseMenu)
    {
        GameObject menu = Obj("MainMenu", root);
        NetworkUIManager ui = menu.AddComponent<NetworkUIManager>();
        Set(ui, "mainMenu", menu, "pauseMenu", pauseMenu, "usernameField", AddInput(menu.transform, "Name", "Player"),
            "addressField", AddInput(menu.transform, "Address", "127.0.0.1"), "audioSource", menu.AddComponent<AudioSource>(),
            "buttonSound", Clip("ButtonClick"));
        // AddButton already registered the press animation listener, so it runs before these
        // handlers.
        AddButton(menu.transform, "Host").onClick.AddListener(ui.HostClicked);
        AddButton(menu.transform, "Join").onClick.AddListener(ui.JoinClicked);

        // One link component serves three buttons.
        link links = menu.AddComponent<link>();
        AddButton(menu.transform, "Trailer").onClick.AddListener(links.Click);
        AddButton(menu.transform, "Discord").onClick.AddListener(links.Discord);
        AddButton(menu.transform, "Sellout").onClick.AddListener(links.Sellout);
        AddText("Version", menu.transform, "").gameObject.AddComponent<SetVersionText>();

        // Decorations of the menu's backdrop
        GameObject floating = Obj("FloatingLogo", menu.transform, new Vector3(0, 3, 5));
        Set(floating.AddComponent<FloatingObject>(), "speed", 1f, "amplitude", 0.25f);
        Obj("Crate", menu.transform, new Vector3(2, 0, 6)).AddComponent<RandomRot>();
        GameObject follower = Obj("Follower", menu.transform, new Vector3(-2, 1, 6));
        Set(follower.AddComponent<FollowTarget>(), "roughness", 2f, "t", floating.transform, "rotation", true);
        Obj("Intro", menu.transform).AddComponent<DisableOnStart>();
        GameObject wheel = Obj("Wheel", menu.transform, new Vector3(0, 1, 8));
        // Gravity is off so that the wheel keeps its placed height.
        wheel.AddComponent<Rigidbody>().useGravity = false;
        ExampleWheelController wheelController = wheel.AddComponent<ExampleWheelController>();
        wheelController.acceleration = 20f;
        wheelController.motionVectorRenderer = wheel.AddComponent<MeshRenderer>();
        wheelController.motionVectorRenderer.material = new Material(Shader.Find("Standard"));
        Obj("SiteMarker", menu.transform).AddComponent<DrawGizmoSphere>();
    }

    static GameObject BuildPauseMenu(Transform root, AudioMixer mixer)
    {
        GameObject pause = Obj("PauseMenu", root);
        LobbyMenu lobbyMenu = pause.AddComponent<LobbyMenu>();
        lobbyMenu.startGameBtn = AddButton(pause.transform, "Start");
        lobbyMenu.startGameBtn.onClick.AddListener(lobbyMenu.OnStartGameClicked);
        // The NetworkUIManager singleton is looked up when Leave is clicked, not now while the
        // scene is still inactive.
        AddButton(pause.transform, "Leave").onClick.AddListener(() => NetworkUIManager.Singleton.LeaveClicked());

        Slider volume = AddSlider(pause.transform, "Volume", 0.0001f, 1f, false);
        Set(volume.gameObject.AddComponent<ApplyVolume>(), "mixer", mixer);
        // VolumeManager.Singleton is likewise read only when the value changes.
        volume.onValueChanged.AddListener(value => VolumeManager.Singleton.SetLevel(value));

        Slider sensitivity = AddSlider(pause.transform, "Sensitivity", 0.01f, 2f, false);
        sensitivity.gameObject.AddComponent<ApplySens>();
        sensitivity.onValueChanged.AddListener(sensitivity.gameObject.AddComponent<UpdateCameraSens>().UpdateSens);

        // With whole numbers on, this slider steps 0, 1, 2, 3, so ApplyResolution only ever
        // receives one of those four values.
        Slider resolution = AddSlider(pause.transform, "Resolution", 0f, 3f, true);
        AddResolution addResolution = resolution.gameObject.AddComponent<AddResolution>();
        Set(addResolution, "resolutionTxt", AddText("ResolutionLabel", pause.transform, ""));
        resolution.onValueChanged.AddListener(addResolution.ApplyResolution);
        return pause;
    }

    static void BuildMap(Transform root)
    {
        GameObject map = Obj("Map", root);
        GameObject ground = Obj("Ground", map.transform);
        ground.layer = GroundLayer;
        BoxCollider groundBox = ground.AddComponent<BoxCollider>();
        groundBox.center = new Vector3(0, -0.5f, 0);
        // The top face is at y = 0: a height of 1 centred at −0.5 spans −1 to 0, and a width of
        // 200 spans −100 to 100 on x and z.
        groundBox.size = new Vector3(200, 1, 200);

        ServerEnvironment environment = map.AddComponent<ServerEnvironment>();
        // Five spawn points per team at z = i·3 − 6, that is −6, −3, 0, 3 and 6. Team 1 sits at x
        // = −20 and team 2 at x = 20, both 1 above the ground.
        for (int i = 0; i < 5; i++)
        {
            environment.team1SpawnPoints.Add(Obj("Team1Spawn" + i, map.transform, new Vector3(-20, 1, i * 3 - 6)).transform);
            environment.team2SpawnPoints.Add(Obj("Team2Spawn" + i, map.transform, new Vector3(20, 1, i * 3 - 6)).transform);
        }
        environment.site1 = Obj("SiteA", map.transform, new Vector3(25, 0, 0)).transform;
        environment.site2 = Obj("SiteB", map.transform, new Vector3(-25, 0, 25)).transform;

        GameObject groundBomb = Prefab("GroundBomb");
        // The bomb layer matches the player controller's bomb mask of 256.
        groundBomb.layer = BombLayer;
        groundBomb.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        Set(groundBomb.AddComponent<GroundBombManager>(), "explosion", Particle("BombExplosion"), "explosionSound", Clip("BombExplosion"));

        GameObject bombPickup = Prefab("BombPickup");
        bombPickup.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        bombPickup.AddComponent<BombPickup>();

        // Set reaches these two fields by name whatever their access.
        Set(environment, "groundBomb", groundBomb, "bombPickup", bombPickup);
    }

    static GameObject BuildLocalPlayer()
    {
        GameObject player = PlayerBody("LocalPlayer");
        Rigidbody rb = player.AddComponent<Rigidbody>();
        // Unity's gravity is off; the controller receives its own gravity value of 20 below.
        rb.useGravity = false;
        Animator animator = player.AddComponent<Animator>();
        ClientPlayer clientPlayer = player.AddComponent<ClientPlayer>();
        PlayerController controller = player.AddComponent<PlayerController>();
        PlayerGraphics graphics = player.AddComponent<PlayerGraphics>();
        WeaponManager weaponManager = player.AddComponent<WeaponManager>();

        GameObject gameStateManager = Prefab("GameStateManager");
        gameStateManager.AddComponent<GameStateManager>();
        Set(clientPlayer, "gameStateManager", gameStateManager, "hitSound", Clip("Hit"), "bloodParticles", Particle("Blood"));

        Transform orientation = Obj("Orientation", player.transform).transform;
        Transform groundCheck = Obj("GroundCheck", player.transform).transform;
        // The head sits at 1.6, the same height as the camera rig, and inside the 2-high collider.
        Transform head = Obj("Head", player.transform, new Vector3(0, 1.6f, 0)).transform;

        // The camera rig turns left and right; its holder tilts up and down.
        GameObject rig = Obj("CameraRig", player.transform, new Vector3(0, 1.6f, 0));
        CameraController cameraController = rig.AddComponent<CameraController>();
        Transform holder = Obj("CameraHolder", rig.transform).transform;
        // The chain runs rig, holder, recoil, camera, so recoil offsets apply between the holder's
        // tilt and the camera.
        Transform cameraRecoil = Obj("CameraRecoil", holder).transform;
        GameObject mainCamera = Obj("MainCamera", cameraRecoil);
        // The tag is what lets Camera.main, and so the screen dump, find this camera.
        mainCamera.tag = "MainCamera";
        // The screen dump reports this field of view of 120.
        mainCamera.AddComponent<Camera>().fieldOfView = 120f;
        Obj("WeaponCamera", mainCamera.transform).AddComponent<Camera>();
        GameObject spectator = Obj("SpectatorCamera", rig.transform);
        spectator.AddComponent<Camera>();
        spectator.SetActive(false);
        GameObject spectatorRig = Obj("SpectatorRig", rig.transform);
        CinemachineFreeLook freeLook = spectatorRig.AddComponent<CinemachineFreeLook>();
        spectatorRig.SetActive(false);
        Set(cameraController, "sensitivity", 100f, "headTarget", head, "followSmoothing", 20f, "camChild", holder,
            "spectatorCam", spectator.transform, "spectatorRig", freeLook);

        GameObject sway = Obj("WeaponSway", mainCamera.transform, new Vector3(0.3f, -0.3f, 0.4f));
        WeaponAnimation weaponAnimation = sway.AddComponent<WeaponAnimation>();
        Transform weaponRecoil = Obj("WeaponRecoil", sway.transform).transform;
        weaponAnimation.speed = 2f;
        weaponAnimation.rotationAmount = 4f;
        weaponAnimation.maxRotationAmount = 5f;
        weaponAnimation.smoothRotation = 12f;
        // A chained assignment turns on all three axes.
        weaponAnimation.rotationX = weaponAnimation.rotationY = weaponAnimation.rotationZ = true;
        Set(weaponAnimation, "recoilAnimationTransform", weaponRecoil, "recoilCameraTransform", cameraRecoil,
            "recoilX", -2f, "recoilY", 2f, "recoilZ", 0.35f, "snappiness", 6f, "returnSpeed", 2f);

        // The ground mask is 64 and the bomb mask 256, matching the layers of the ground and the
        // bomb template. The five footstep clips are Footstep0 to Footstep4.
        Set(controller, "rb", rb, "orientation", orientation, "groundCheck", groundCheck,
            "ground", (LayerMask)(1 << GroundLayer), "bomb", (LayerMask)(1 << BombLayer), "cam", rig.transform,
            "recoilTransform", cameraRecoil, "moveSpeed", 1000f, "maxWalkingSpeed", 6f, "maxSprintingSpeed", 10f,
            "sprintAcceleration", 5f, "gravity", 20f, "staminaDrainRate", 0.3f, "jumpForce", 7f, "footsteps", Clips("Footstep", 5));

        // The HUD is built first because PlayerGraphics is handed its PlayerUI.
        PlayerUI playerUI = BuildHud(player.transform);
        Set(graphics, "sway", weaponAnimation, "animator", animator, "playerUI", playerUI);
        // The player mask 1 << 7 = 128 selects the layer that PlayerBody sets.
        Set(weaponManager, "weaponGameObjects", Weapons(weaponRecoil, clientPlayer), "weaponAnimation", weaponAnimation,
            "playerMask", (LayerMask)(1 << PlayerLayer), "reload", Clip("Reload"), "headShot", Clip("Headshot"), "hit", Clip("HitMarker"));
        BuildShop(player.transform);
        return player;
    }

    static PlayerUI BuildHud(Transform player)
    {
        GameObject hud = Obj("HUD", player);
        PlayerUI ui = hud.AddComponent<PlayerUI>();
        // Five picture slots per team, matching the five spawn points per team in BuildMap.
        ui.team1PFP = new Image[5];
        ui.team2PFP = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            ui.team1PFP[i] = AddImage(hud.transform, "Team1Picture" + i);
            ui.team2PFP[i] = AddImage(hud.transform, "Team2Picture" + i);
        }
        // One blank sprite serves as the default picture.
        ui.defaultPFP = Blank();
        ui.staminaBar = AddSlider(hud.transform, "Stamina", 0, 1, false);
        ui.healthBar = AddSlider(hud.transform, "Health", 0, 1, false);

        // The object is created with a RectTransform, so the cast below works; a plain new
        // GameObject would have an ordinary Transform and the cast would throw.
        GameObject bombProgress = new GameObject("BombProgress", typeof(RectTransform));
        bombProgress.transform.SetParent(hud.transform);
        ((RectTransform)bombProgress.transform).sizeDelta = new Vector2(200, 20);
        ui.bombProgress = bombProgress.AddComponent<ProceduralImage>();
        // Fill starts at 0, which the screen dump prints as "fill 0" on an active copy.
        ui.bombProgress.fillAmount = 0;
        bombProgress.AddComponent<RoundModifier>();

        ui.team1Score = AddText("Team1Score", hud.transform, "0");
        ui.team2Score = AddText("Team2Score", hud.transform, "0");
        ui.timer = AddText("Timer", hud.transform, "");
        ui.defusePrompt = AddText("DefusePrompt", hud.transform, "Hold E to defuse");
        ui.money = AddText("Money", hud.transform, "");
        ui.scope = AddImage(hud.transform, "Scope");
        // An inactive scope is left out of the screen dump.
        ui.scope.gameObject.SetActive(false);
        ui.crosshair = AddImage(hud.transform, "Crosshair");
        ui.hitmarker = AddImage(hud.transform, "Hitmarker");
        ui.redOverlay = AddImage(hud.transform, "RedOverlay");
        // Alpha 0 keeps the overlay out of the screen dump until something raises it.
        ui.redOverlay.color = new Color(1, 0, 0, 0);
        ui.chatbox = AddInput(hud.transform, "Chat", "");
        return ui;
    }

    static void BuildShop(Transform player)
    {
        GameObject shop = Obj("Shop", player);
        ShopManager shopManager = shop.AddComponent<ShopManager>();
        // Each iteration has its own type variable, so each lambda keeps its own value;
        // PurchaseGun receives the enum's integer value.
        foreach (WeaponType type in new[] { WeaponType.AssaultRifle, WeaponType.Sniper, WeaponType.Shotgun, WeaponType.GrenadeLauncher })
            AddButton(shop.transform, "Buy" + type).onClick.AddListener(() => shopManager.PurchaseGun((int)type));
        Button defuseKit = AddButton(shop.transform, "BuyDefuseKit");
        defuseKit.onClick.AddListener(shopManager.PurchaseDefuseKit);
        // Program.Clickable checks this canvas group when refusing shop clicks.
        Set(shopManager, "gunDatas", weaponData, "canvasGroup", shop.AddComponent<CanvasGroup>(), "defuseButton", defuseKit.gameObject);
    }

    static GameObject BuildNonLocalPlayer()
    {
        GameObject player = PlayerBody("NonLocalPlayer");
        // Each player moves its own body: another player's copy is hit by shots but pushes nobody.
        player.GetComponent<BoxCollider>().isTrigger = true;
        Animator animator = player.AddComponent<Animator>();
        ClientPlayer clientPlayer = player.AddComponent<ClientPlayer>();
        NonLocalPlayer nonLocal = player.AddComponent<NonLocalPlayer>();
        // Unlike the local player, this copy gets no gameStateManager.
        Set(clientPlayer, "hitSound", Clip("Hit"), "bloodParticles", Particle("Blood"));

        GameObject bubble = Obj("ChatBubble", player.transform, new Vector3(0, 2.4f, 0));
        ChatMessageHandler chat = bubble.AddComponent<ChatMessageHandler>();
        Set(chat, "chatMessageTxt", AddText("ChatBubbleText", bubble.transform, ""));
        GameObject body = Obj("Body", player.transform);
        nonLocal.mr = body.AddComponent<SkinnedMeshRenderer>();
        nonLocal.mustache = Obj("Mustache", player.transform, new Vector3(0, 1.5f, 0.4f));
        nonLocal.usernameField = AddText("Nametag", player.transform, "");
        nonLocal.chatMessage = chat;
        nonLocal.animator = animator;
        // Material order: Team1, Team2, Special.
        nonLocal.teamColors = new[] { MakeMaterial("Team1"), MakeMaterial("Team2"), MakeMaterial("Special") };
        nonLocal.footsteps = Clips("Footstep", 5);
        Set(nonLocal, "target", Obj("AimTarget", player.transform, new Vector3(0, 1.6f, 10)).transform,
            "chadderbox", Obj("CosmeticBox", player.transform, new Vector3(0, 2, 0)));

        Transform weapons = Obj("Weapons", player.transform, new Vector3(0.3f, 1.3f, 0.4f)).transform;
        // Program reads this WeaponSwitcher to find the weapon being shown.
        Set(player.AddComponent<WeaponSwitcher>(), "weaponGameObjects", Weapons(weapons, clientPlayer));
        return player;
    }

    /// <summary>
    /// The parts both player prefabs share: a box collider tagged Player on the player layer and
    /// an audio source.
    /// </summary>
    static GameObject PlayerBody(string name)
    {
        GameObject player = Prefab(name);
        player.tag = "Player";
        player.layer = PlayerLayer;
        BoxCollider box = player.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 1, 0);
        // A 1×2×1 box centred at y = 1 spans from the feet at 0 up to 2.
        box.size = new Vector3(1, 2, 1);
        player.AddComponent<AudioSource>();
        return player;
    }

    /// <summary>
    /// The six weapons in WeaponType order, each with its mesh as first child and its tip.
    /// </summary>
    static GameObject[] Weapons(Transform parent, ClientPlayer clientPlayer)
    {
        // This order must match Data.Create, because script i receives weaponData[i]; for example,
        // index 4 is GrenadeLauncher in both.
        Type[] scripts = { typeof(AssaultRifle), typeof(Revolver), typeof(Sniper), typeof(Shotgun), typeof(GrenadeLauncher), typeof(Bomb) };
        GameObject[] weapons = new GameObject[scripts.Length];
        for (int i = 0; i < scripts.Length; i++)
        {
            GameObject weapon = Obj(scripts[i].Name, parent);
            weapon.AddComponent<AudioSource>();
            // Mesh is created before Tip, so it is the weapon's first child.
            Obj("Mesh", weapon.transform);
            Transform tip = Obj("Tip", weapon.transform, new Vector3(0, 0, 0.6f)).transform;
            Component script = weapon.AddComponent(scripts[i]);
            Set(script, "tip", tip, "data", weaponData[i]);
            // Only the bomb also receives the owning ClientPlayer.
            if (script is Bomb)
                Set(script, "clientPlayer", clientPlayer);
            weapons[i] = weapon;
        }
        return weapons;
    }

    /// <summary>
    /// The WeaponData assets, in WeaponType order.
    /// </summary>
    static class Data
    {
        public static WeaponData[] Create()
        {
            // Every weapon except the grenade launcher gets this shell.
            GameObject shell = Prefab("Shell");
            shell.AddComponent<Rigidbody>().useGravity = false;
            shell.AddComponent<SphereCollider>().radius = 0.05f;
            shell.AddComponent<Shell>();
            GameObject flash = Particle("MuzzleFlash");

            // Arguments in order: type, cost, damage, fireRate, clip, range, recoil, reloadTime.
            // For example, AssaultRifle costs 2700, deals 20, fires at rate 10, holds 30, reaches
            // 200, has recoil 1 and reloads in 2.
            WeaponData[] all =
            {
                Weapon(WeaponType.AssaultRifle, 2700, 20, 10, 30, 200, 1, 2, shell, flash),
                Weapon(WeaponType.Revolver, 0, 35, 3, 6, 150, 1.5f, 1.5f, shell, flash),
                Weapon(WeaponType.Sniper, 4750, 100, 1, 5, 500, 3, 3, shell, flash),
                Weapon(WeaponType.Shotgun, 1800, 15, 1.2f, 8, 30, 2, 2.5f, shell, flash),
                Weapon(WeaponType.GrenadeLauncher, 3000, 60, 0.8f, 3, 100, 2, 3, null, flash),
                Weapon(WeaponType.Bomb, 0, 0, 20, 10000, 0, 0, 0.1f, shell, flash),
            };

            // Made after the array because its Bullet needs all[4], the grenade launcher's data.
            // That data then takes the grenade as its bullet, so each side of the link is set once
            // both exist.
            GameObject grenade = Prefab("Grenade");
            grenade.AddComponent<Rigidbody>();
            grenade.AddComponent<SphereCollider>().radius = 0.1f;
            grenade.AddComponent<AudioSource>();
            Bullet bullet = grenade.AddComponent<Bullet>();
            bullet.grenadeData = all[4];
            bullet.explosion = Particle("GrenadeExplosion");
            bullet.explosionSound = Clip("GrenadeExplosion");
            all[4].bullet = grenade;
            return all;
        }

        static WeaponData Weapon(WeaponType type, int cost, float damage, float fireRate, int clip, float range,
            float recoil, float reloadTime, GameObject bullet, GameObject particle)
        {
            WeaponData data = ScriptableObject.CreateInstance<WeaponData>();
            data.name = type.ToString();
            data.type = type;
            data.cost = cost;
            data.damage = damage;
            data.fireRate = fireRate;
            data.clipAmmoCount = clip;
            data.range = range;
            data.recoilAmount = recoil;
            data.reloadTime = reloadTime;
            data.bullet = bullet;
            data.particle = particle;
            data.particleSize = 1f;
            // The clip name is the type plus "Shot", for example SniperShot.
            data.sound = Clip(type + "Shot");
            return data;
        }
    }

    // What the editor would hold as assets and components; the art and clips are blank placeholders.

    static GameObject Obj(string name, Transform parent = null, Vector3 localPosition = default)
    {
        GameObject obj = new GameObject(name);
        if (parent != null)
            obj.transform.SetParent(parent);
        // Set after parenting, so the position is relative to the parent; with no parent it is a
        // world position.
        obj.transform.localPosition = localPosition;
        return obj;
    }

    static GameObject Prefab(string name) => Obj(name, Prefabs);

    /// <summary>
    /// A particle effect prefab: the scripts scale it and its first child.
    /// </summary>
    static GameObject Particle(string name)
    {
        GameObject particle = Prefab(name);
        Obj(name + "Particles", particle.transform);
        return particle;
    }

    /// <summary>
    /// Arguments: name, 1 sample, 1 channel, 44100 Hz, not streamed.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 1, 1, 44100, false);

    static AudioClip[] Clips(string name, int count)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
            clips[i] = Clip(name + i);
        return clips;
    }

    static Material MakeMaterial(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>
    /// A 1×1 texture, using the full rect, with its pivot at the centre.
    /// </summary>
    static Sprite Blank() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));

    static TMP_Text AddText(string name, Transform parent, string text)
    {
        TMP_Text tmp = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        tmp.text = text;
        return tmp;
    }

    static TMP_InputField AddInput(Transform parent, string name, string text)
    {
        TMP_InputField field = Obj(name, parent).AddComponent<TMP_InputField>();
        field.text = text;
        return field;
    }

    static Image AddImage(Transform parent, string name)
    {
        Image image = Obj(name, parent).AddComponent<Image>();
        image.sprite = Blank();
        return image;
    }

    static Button AddButton(Transform parent, string name)
    {
        GameObject obj = Obj(name, parent);
        Set(obj.AddComponent<UIButtonAnimation>(), "scaleMultiplier", 1.1f, "duration", 0.2f);
        // The animation component is added first so that GetComponent below finds it.
        Button button = obj.AddComponent<Button>();
        // Pressing a button first runs its press animation, as the pointer-down trigger would.
        button.onClick.AddListener(obj.GetComponent<UIButtonAnimation>().MouseDown);
        return button;
    }

    static Slider AddSlider(Transform parent, string name, float min, float max, bool wholeNumbers)
    {
        Slider slider = Obj(name, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = wholeNumbers;
        return slider;
    }

    /// <summary>
    /// Sets serialized fields by name, private ones included, as the editor does: name, value, ...
    /// </summary>
    static void Set(object target, params object[] namesAndValues)
    {
        // Steps over name, value pairs; an odd count throws IndexOutOfRangeException on the
        // missing last value.
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            string name = (string)namesAndValues[i];
            FieldInfo field = null;
            // GetField with NonPublic does not return private fields declared in base classes, so
            // the loop climbs BaseType until some type declares the name.
            for (Type type = target.GetType(); field == null && type != null; type = type.BaseType)
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null)
                throw new ArgumentException(target.GetType().Name + " has no field " + name);
            // SetValue throws ArgumentException when the value's type does not fit the field.
            field.SetValue(target, namesAndValues[i + 1]);
        }
    }
}
