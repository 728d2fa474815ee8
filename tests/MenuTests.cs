/*
 * The tests read screens as text from Program.Screenshot, one row per element such as "button
 * Host" or "slider Volume = 0.1", and drive them with the same input lines a player types. They
 * cover the start menu, whether every script is placed in the scene, mouse-look, pausing and
 * spectating, the rule that a second manager leaves the first in charge, and settings that survive
 * a rebuilt scene. The first two run without hosting; the rest call Host first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cinemachine;
using Steamworks;
using Object = UnityEngine.Object;
using UnityEngine.Audio;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void TheMainMenuShowsAtStartAndSelloutIsRemembered()
    {
        // Without Host the screen is the start menu; row kinds are padded to six characters, hence
        // "field  " and "text   ".
        string screen = Program.Screenshot();
        foreach (string shown in new[] { "field  Name: Player", "field  Address: 127.0.0.1", "button Host", "button Join", "text   Version: 1.0.0" })
            Assert.Contains(shown, screen);

        // The click stores the value at once, and Play's constructor deleted all PlayerPrefs, so
        // the 1 can only come from this click.
        Program.Play("click Sellout");
        Assert.Equal(1, PlayerPrefs.GetInt("Sellout"));
    }

    [Fact]
    public void TheSceneHoldsEveryScript()
    {
        // Collects the type of every MonoBehaviour on the scene's tree and on the prefabs,
        // recursing through each Transform's children.
        HashSet<Type> placed = new HashSet<Type>();
        void Walk(Transform t)
        {
            foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
                placed.Add(behaviour.GetType());
            foreach (Transform child in t)
                Walk(child);
        }
        Walk(GameObject.Find("Scene").transform);
        Walk(Scene.Prefabs);

        // The corner modifiers other than the round one, and the empty helper, are not in the scene.
        Type[] unused = { typeof(HelperFunctions), typeof(UniformModifier), typeof(FreeModifier), typeof(OnlyOneEdgeModifier) };
        // Every concrete MonoBehaviour subclass in the game's assembly must have been placed;
        // abstract ones cannot be added and are skipped.
        IEnumerable<Type> scripts = typeof(ClientPlayer).Assembly.GetTypes()
            .Where(type => type.IsSubclassOf(typeof(MonoBehaviour)) && !type.IsAbstract && !unused.Contains(type));
        Assert.DoesNotContain(scripts, type => !placed.Contains(type));
    }

    /// <summary>
    /// Escape toggles between mouse-look and the pause menu with a free cursor; the mouse turns the
    /// rig by its sensitivity times the setting; a dead player spectates a living one.
    /// </summary>
    [Fact]
    public void TheViewTurnsPausesAndSpectates()
    {
        // Pausing frees and shows the cursor; Escape again hides the menu and locks the cursor.
        Host();
        Program.Play("press Escape");
        string paused = Program.Screenshot();
        foreach (string shown in new[] { "button Start", "button Leave", "slider Volume", "slider Sensitivity", "slider Resolution" })
            Assert.Contains(shown, paused);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));

        // The sensitivity is changed while paused, before unpausing, so the mouse move below uses
        // it.
        Program.Play("slide Sensitivity 2");
        Program.Play("press Escape");
        Assert.DoesNotContain("button Leave", Program.Screenshot());
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));

        Transform rig = ClientPlayer.localPlayer.controller.cam;
        float yaw = rig.eulerAngles.y;
        Program.Play("mouse 0.1 0");
        Program.Frame();
        // Expected turn is 0.1 × 100 × 2 = 20 degrees: the mouse delta, the sensitivity and the
        // setting, after one frame.
        Assert.Equal(yaw + 0.1f * 100 * 2, rig.eulerAngles.y, 3);

        // Bob is the only other living player when the local player takes 100 damage, so the
        // free-look rig must follow and look at him while the main camera is gone.
        ClientPlayer other = Other(new Vector3(0, 0, 5));
        ClientPlayer.localPlayer.DealDamage(100, false);
        Frames(0.1f);
        CinemachineFreeLook spectator = GameObject.Find("SpectatorRig").GetComponent<CinemachineFreeLook>();
        Assert.Null(Camera.main);
        Assert.NotNull(GameObject.Find("SpectatorCamera"));
        Assert.Equal((true, other.transform, other.transform), (spectator.gameObject.activeSelf, spectator.Follow, spectator.LookAt));

        // The mouse buttons step to the next and the previous living player; one who leaves is
        // replaced by the last living player.
        ClientPlayer.Spawn(3, "Carol", Vector3.zero, 1, Application.version, CSteamID.Nil, false);
        ClientPlayer.Spawn(4, "Dave", Vector3.zero, 2, Application.version, CSteamID.Nil, false);
        // Starting from Bob (2), Mouse1 steps to 3 then 4, and Mouse0 steps back to 3, one frame
        // after each press.
        ushort[] followed = new[] { "Mouse1", "Mouse1", "Mouse0" }.Select(button =>
        {
            Program.Play("press " + button);
            Program.Frame();
            return spectator.Follow.GetComponent<ClientPlayer>().id;
        }).ToArray();
        Assert.Equal(new ushort[] { 3, 4, 3 }, followed);
        // Carol is followed at this point, so destroying her forces the switch to Dave.
        Object.Destroy(ClientPlayer.List[3].gameObject);
        Frames(0.1f);
        Assert.Same(ClientPlayer.List[4].transform, spectator.Follow);
    }

    /// <summary>
    /// A manager that wakes while another is in charge goes, and leaves the first in charge.
    /// </summary>
    [Fact]
    public void ASecondManagerLeavesTheFirstInCharge()
    {
        // The Pickup and Bomb objects give BombPickup and GroundBombManager a first instance; the
        // other managers already have one after Host.
        Host();
        new GameObject("Pickup").AddComponent<BombPickup>();
        new GameObject("Bomb").AddComponent<GroundBombManager>();
        Type[] managers = { typeof(BombPickup), typeof(GroundBombManager), typeof(GameStateManager), typeof(VersionManager), typeof(WeaponManager), typeof(VolumeManager), typeof(LobbyMenu), typeof(ShopManager) };
        object[] first = managers.Select(Current).ToArray();
        foreach (Type type in managers)
            new GameObject("Second").AddComponent(type);
        // After the seconds wake, each Singleton must still be the first object, and each first
        // must still be alive, which Unity's bool conversion on Object reports as false once
        // destroyed.
        Frames(0.1f);

        Assert.Equal(first, managers.Select(Current));
        Assert.All(first, manager => Assert.True((Object)manager));
    }

    /// <summary>
    /// Reads the public static field named Singleton by reflection; a type without one makes
    /// GetField return null and GetValue throw.
    /// </summary>
    static object Current(Type manager) => manager.GetField("Singleton").GetValue(null);

    /// <summary>
    /// The pause menu's sliders reach their scripts, and what they set comes back the next time.
    /// </summary>
    [Fact]
    public void TheSettingsSlidersApplyAndLast()
    {
        // Each slider is set through the pause menu, then checked at its target: the mixer's Vol
        // reads -20 for 0.1, the sensitivity multiplier is 1.5, and resolution step 2 gives 2560
        // by 1440.
        Host();
        Program.Play("press Escape");
        Program.Play("slide Volume 0.1");
        Program.Play("slide Sensitivity 1.5");
        Program.Play("slide Resolution 2");

        VolumeManager.Singleton.mixer.GetFloat("Vol", out float volume);
        Assert.Equal((-20f, 1.5f, 2560, 1440), (volume, CameraController.sensMultiplier, Screen.width, Screen.height));

        // Leave, reset and rebuild stand for a restart inside one test; only Play's constructor
        // deletes PlayerPrefs, so whatever the settings stored there is still present for the
        // rebuilt menu to read.
        NetworkUIManager.Singleton.LeaveClicked();
        EngineLoop.Reset();
        Scene.Build();
        Host();
        Program.Play("press Escape");
        string screen = Program.Screenshot();
        foreach (string shown in new[] { "slider Volume = 0.1", "slider Sensitivity = 1.5", "slider Resolution = 2", "text   ResolutionLabel: 2560x1440" })
            Assert.Contains(shown, screen);
    }
}
