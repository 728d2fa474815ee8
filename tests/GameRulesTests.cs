/*
 * The tests drive a hosted game through Play's helpers: most call Host or InRound, set the local
 * player's roundState directly instead of playing through a countdown, feed input lines to
 * Program.Play, then run game time with Frames or real frames with Until before checking the
 * game's objects. Targets are host-side copies placed by Other, and Aim turns the view at them, so
 * no second process is needed. Equip switches to the pre-round to buy and back to the round to
 * shoot. Private server code, such as the shot handlers and StartPreRound, is reached by
 * reflection with hand-built arguments.
 */
using System.Linq;
using System.Reflection;
using RiptideNetworking;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of play that rest on the engine: falling, the shop, hits, weapons and movement.
/// </summary>
public class GameRulesTests : Play
{
    /// <summary>
    /// Non-null only after Host, which waits for the local player to spawn.
    /// </summary>
    static ClientPlayer Me => ClientPlayer.localPlayer;

    /// <summary>
    /// True when both forward and up stay within about 0.8 degrees of themselves (arccos 0.9999 ≈
    /// 0.81°); checking up as well as forward also catches a roll about the forward axis.
    /// </summary>
    static bool Level(Quaternion rotation) =>
        Vector3.Dot(rotation * Vector3.forward, Vector3.forward) > 0.9999f && Vector3.Dot(rotation * Vector3.up, Vector3.up) > 0.9999f;

    /// <summary>
    /// Sets the round state directly, with no second player and no countdown, so a test can shoot
    /// right away.
    /// </summary>
    static void InRound()
    {
        Host();
        // Past the slowest gun's time between shots, counted from the start.
        Frames(2);
        Me.roundState = RoundState.InGame;
    }

    /// <summary>
    /// Buys a gun in the pre-round and takes it in hand (the second bought weapon), for the round.
    /// </summary>
    static void Equip(string buy)
    {
        // Buying happens in the pre-round, where the shop shows unfaded; the state returns to
        // InGame before the caller shoots.
        Me.roundState = RoundState.PreRound;
        Program.Play("click " + buy);
        Program.Play("press 2");
        Me.roundState = RoundState.InGame;
    }

    /// <summary>
    /// The target is spawned before aiming because Aim reads only the point, and the single press
    /// fires one shot; the target is returned so the caller can watch its health.
    /// </summary>
    static ClientPlayer ShootAt(Vector3 at)
    {
        ClientPlayer target = Other(at);
        Aim(at);
        Program.Play("press Mouse0");
        return target;
    }

    /// <summary>
    /// The same fall to y = -10 is run in both states; only the round state decides the outcome
    /// after about twelve frames.
    /// </summary>
    [Theory]
    [InlineData(RoundState.InGame, true)]
    [InlineData(RoundState.PreRound, false)]
    public void FallingBelowMinusSixKillsOnlyInARound(RoundState state, bool dies)
    {
        Host();
        Me.roundState = state;
        Me.transform.position = new Vector3(0, -10, 0);
        Frames(0.2f);

        Assert.Equal(dies, Me.isDead);
    }

    /// <summary>
    /// The trailing newline makes the pre-round row fail if the button carries the "(faded)"
    /// suffix.
    /// </summary>
    [Theory]
    [InlineData(RoundState.PreRound, "button BuySniper\n")]
    [InlineData(RoundState.InGame, "button BuySniper (faded)\n")]
    public void TheShopFadesInOnlyInThePreRound(RoundState state, string shown)
    {
        Host();
        Me.roundState = state;
        Frames(1);

        Assert.Contains(shown, Program.Screenshot());
    }

    /// <summary>
    /// The camera sits 1.6 above the feet: a target standing level is hit in the head, one
    /// standing 0.6 higher in the body.
    /// </summary>
    [Theory]
    [InlineData(null, 0f, -600f, "Headshot")]
    [InlineData(null, 0.6f, 65f, "HitMarker")]
    [InlineData("BuySniper", 0.6f, 0f, "HitMarker")]
    public void AHeadshotIsAHitAboveOnePointOneAndSoundsLikeOne(string buy, float height, float health, string sound)
    {
        // Worked from the rows: the default gun's headshot takes 700 from 100, leaving -600, so
        // health is not clamped at zero; its body hit takes 35, leaving 65; the sniper's body hit
        // takes all 100.
        InRound();
        if (buy != null)
            Equip(buy);
        ClientPlayer target = ShootAt(new Vector3(0, height, 5));
        // Waits in real frames because the hit may land some frames after the click.
        Until(() => target.health < 100);

        Assert.Equal(health, target.health);
        // The sound is checked on the shooter's own AudioSource, not on the target.
        Assert.Equal(sound, Me.GetComponent<AudioSource>().lastClip.name);
    }

    [Fact]
    public void TheShotgunHitsTheHeadAndSpreadsItsPellets()
    {
        // At distance 2 the shot is close enough that pellets reach the target; all five Shell
        // objects exist right after the click, and differing positions show the spread.
        InRound();
        Equip("BuyShotgun");
        ClientPlayer target = ShootAt(new Vector3(0, 0, 2));

        Assert.Equal(5, Object.FindObjectsOfType<Shell>().Length);
        Assert.True(Object.FindObjectsOfType<Shell>().Select(shell => shell.transform.position).Distinct().Count() > 1);
        Until(() => target.health < 100);
        Assert.True(target.isDead);

        // The target's own shot, replayed here as its messages arrive, fires all five pellets too.
        int shells = Object.FindObjectsOfType<Shell>().Length;
        // Each message holds the fields in the order the handler reads them: shooter id then
        // weapon number, and shooter id then a position; counting the Shells first keeps the check
        // from depending on whether the first shot's Shells still exist.
        Receive("ReceiveWeaponSwitch", Message.Create(MessageSendMode.reliable, 0).Add(target.id).Add((int)WeaponType.Shotgun));
        Receive("ReceivePlayerShot", Message.Create(MessageSendMode.reliable, 0).Add(target.id).Add(Me.transform.position));
        Assert.Equal(shells + 5, Object.FindObjectsOfType<Shell>().Length);
    }

    /// <summary>
    /// Looks the handler up by name among private statics; a renamed handler gives null and the
    /// Invoke then throws.
    /// </summary>
    static void Receive(string handler, Message message) =>
        typeof(WeaponSwitcher).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { message });

    [Fact]
    public void AGrenadeNearAPlayerHitsItAndShowsTheHitMarker()
    {
        // The hit marker must appear within 2 real seconds; health then reaches exactly 40, a
        // 60-point grenade hit at 15 units.
        InRound();
        Equip("BuyGrenadeLauncher");
        ClientPlayer target = ShootAt(new Vector3(0, 0, 15));
        Until(() => PlayerUI.Singleton.hitmarker.gameObject.activeSelf, 2);

        Until(() => target.health == 40);
    }

    [Fact]
    public void AReloadTurnEndsUpright()
    {
        // Two game seconds cover the whole reload; Level is checked on the local rotation, so it
        // is the turn relative to the mesh's parent that must end upright.
        Host();
        Transform revolver = WeaponManager.Singleton.weapons[(int)WeaponType.Revolver].Mesh.transform;
        Program.Play("press R");
        Frames(2);

        Assert.False(WeaponManager.Singleton.isReloading);
        Assert.True(Level(revolver.localRotation));
    }

    [Fact]
    public void SwayLeavesTheAxesThatAreOffLevel()
    {
        // With all three rotation flags off, a 3, 3 mouse move must leave the sway object level
        // after half a second.
        Host();
        WeaponAnimation sway = GameObject.Find("WeaponSway").GetComponent<WeaponAnimation>();
        sway.rotationX = sway.rotationY = sway.rotationZ = false;
        Program.Play("mouse 3 3");
        Frames(0.5f);

        Assert.True(Level(sway.transform.localRotation));
    }

    [Fact]
    public void WalkingEasesTheAnimatorToOneAndStaminaComesBackGradually()
    {
        // After three seconds of walking the animator speed is under 1.1; the sprint then spends
        // stamina below 1, and about six frames after releasing Shift it has risen by less than
        // 0.1.
        InRound();
        PlayerGraphics graphics = Me.GetComponent<PlayerGraphics>();
        Program.Play("hold W");
        Frames(3);
        Assert.True(graphics.animator.speed < 1.1f);

        Program.Play("hold LeftShift");
        Frames(1);
        float tired = Me.controller.stamina;
        Program.Play("release LeftShift");
        Frames(0.1f);
        Assert.True(tired < 1 && Me.controller.stamina > tired && Me.controller.stamina < tired + 0.1f);
    }

    /// <summary>
    /// Running forward too fast in the air is capped to the same horizontal speed whether falling
    /// or not.
    /// </summary>
    [Fact]
    public void FallingKeepsTheCappedHorizontalSpeed()
    {
        // Holding W first keeps forward input active during both runs of Capped.
        InRound();
        Rigidbody body = Me.GetComponent<Rigidbody>();
        Program.Play("hold W");
        Frames(0.1f);
        // Each run lifts the player to y = 30 so it is in the air, sets 100 along the facing plus
        // the given fall, runs 0.1 s and returns the horizontal speed; the two runs must agree to
        // three decimals.
        float Capped(float fall)
        {
            Me.transform.position = new Vector3(0, 30, 0);
            body.velocity = Me.controller.orientation.forward * 100 + new Vector3(0, fall, 0);
            Frames(0.1f);
            return new Vector2(body.velocity.x, body.velocity.z).magnitude;
        }

        Assert.Equal(Capped(0), Capped(-100), 3);
    }

    /// <summary>
    /// Team 1 attacks in even rounds: alone against two defenders, it gets the bomb every time.
    /// </summary>
    [Fact]
    public void TheBombGoesToAnAttackerWhenTheTeamsDiffer()
    {
        // Two team-2 server players with ids 2 and 3 are added by hand, their ID set by
        // reflection, so the host is the lone team-1 player.
        Host();
        foreach (ushort id in new ushort[] { 2, 3 })
        {
            ServerPlayer defender = new ServerPlayer { Team = 2 };
            typeof(ServerPlayer).GetProperty("ID").SetValue(defender, id);
            ServerPlayer.List.Add(id, defender);
        }
        MethodInfo startPreRound = typeof(GameStateManager).GetMethod("StartPreRound", BindingFlags.NonPublic | BindingFlags.Instance);

        // currentRound is set to the odd number before each even round, 1, 3 and so on to 39,
        // twenty calls in all; a pick that sometimes landed on a defender would likely show in
        // twenty tries.
        for (int round = 2; round <= 40; round += 2)
        {
            GameStateManager.currentRound = round - 1;
            startPreRound.Invoke(GameStateManager.Singleton, null);
            Assert.Equal(1, GameStateManager.Singleton.bombHolderId);
        }
    }

    [Fact]
    public void TheWheelSpinsOnlyAboutItsAxle()
    {
        // Runs without hosting; half a second of UpArrow must give negative spin about x and
        // exactly zero about y and z.
        Program.Play("hold UpArrow");
        Frames(0.5f);

        Vector3 spin = GameObject.Find("Wheel").GetComponent<Rigidbody>().angularVelocity;
        Assert.True(spin.x < 0);
        Assert.Equal((0f, 0f), (spin.y, spin.z));
    }
}
