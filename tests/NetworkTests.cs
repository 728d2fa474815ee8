/*
 * The tests check the network layer alone and then whole games between this process as host and a
 * Joiner, a second copy of the program in another process. A bare Riptide server and client prove
 * that vectors, quaternions and Steam ids survive a message; the rest check joining, version
 * warnings, chat, the two-player start rule, hits ending a round, the tenth win ending the match,
 * the bomb's drop, plant, defuse and explosion, and leaving. The host's screen is read with
 * Program.Screenshot, the joiner's through Sees, and StartRoundWithBob is the shared setup that
 * plays up to a running round.
 */
using System.Reflection;
using RiptideNetworking;
using Steamworks;
using UnityEngine;
using Xunit;

public class NetworkTests : Play
{
    /// <summary>
    /// Message id for the probe alone; ReceiveProbe is registered for it through the MessageHandler
    /// attribute.
    /// </summary>
    const ushort ProbeId = 60000;
    /// <summary>
    /// Static so the handler can hand its result to the test; null until a probe arrives.
    /// </summary>
    static (Vector3, Quaternion, CSteamID)? probe;

    [MessageHandler(ProbeId)]
    static void ReceiveProbe(ushort fromClientId, Message message)
    {
        // Reads the fields in the order the client added them: vector, quaternion, then the id
        // written as a plain ulong.
        probe = (message.GetVector3(), message.GetQuaternion(), message.GetCSteamID());
    }

    /// <summary>
    /// Hosts, lets Bob join, starts the game and plays through the countdown and the pre-round
    /// until both stand on the ground in the round.
    /// </summary>
    static Joiner StartRoundWithBob()
    {
        // Waits through the countdown and the whole pre-round in game time, then in real frames
        // until the host is in the round and Bob's copy, id 2, stands below y = 0.1.
        Host();
        Joiner bob = new Joiner("Bob");
        Until(() => ClientPlayer.List.Count == 2);
        Program.Play("press Escape");
        Program.Play("click Start");
        Frames(4.5f + CONSTANTS.preRoundTime);
        Until(() => ClientPlayer.localPlayer.roundState == RoundState.InGame && ClientPlayer.List[2].transform.position.y < 0.1f);
        return bob;
    }

    [Fact]
    public void VectorsQuaternionsAndSteamIdsArriveIntact()
    {
        // Neither side ticks by itself, so each pass of Until ticks both until the client reports
        // connected.
        Server server = new Server();
        Client client = new Client();
        server.Start(7778, 2);
        client.Connect("127.0.0.1:7778");
        Until(() => { server.Tick(); client.Tick(); return client.IsConnected; });

        Message message = Message.Create(MessageSendMode.reliable, ProbeId);
        message.Add(new Vector3(1.5f, -2, 3e6f)).Add(new Quaternion(0.1f, 0.2f, 0.3f, 0.9f));
        message.Add(76561198202363825UL);
        client.Send(message);
        Until(() => { server.Tick(); return probe != null; });
        client.Disconnect();
        server.Stop();

        // The quaternion's squares sum to 0.95, not 1, so any normalising on the way would fail
        // the check; 3e6 tests a large component.
        Assert.Equal((new Vector3(1.5f, -2, 3e6f), new Quaternion(0.1f, 0.2f, 0.3f, 0.9f), new CSteamID(76561198202363825)), probe);
    }

    [Fact]
    public void JoiningSpawnsBothPlayersOnTeamsWithTheSameVersion()
    {
        Host();
        using Joiner bob = new Joiner("Bob");
        Until(() => ClientPlayer.List.Count == 2);
        // Waits until the joiner's own screen lists it as the local player.
        bob.Sees("player [LOCAL] Player 2 (Bob)");

        ClientPlayer alice = ClientPlayer.localPlayer, joined = ClientPlayer.List[2];
        // The host lands on team 1 and the joiner on team 2, and the joiner's name reaches the
        // host's copy.
        Assert.Equal((1, 2), (alice.Team, joined.Team));
        Assert.Equal("Bob", joined.nonLocalPlayer.usernameField.text);
        Assert.Contains("player [NON LOCAL] Player 1 (Alice) at", bob.Output);
        Assert.DoesNotContain("VersionWarning", Program.Screenshot() + bob.Output);
        // No Steam here: both team pictures show the default one.
        Until(() => PlayerUI.Singleton.team2PFP[0].enabled && PlayerUI.Singleton.team2PFP[0].sprite == PlayerUI.Singleton.defaultPFP);
    }

    [Theory]
    [InlineData("1.10.0", "You must update your game.")]
    [InlineData("0.9.9", "The server must update their game.")]
    public void ADifferentServerVersionWarnsAndLeaves(string serverVersion, string advice)
    {
        // CheckVersion is called directly with the server's version; a higher server version tells
        // the local player to update, a lower one tells the server.
        Host();
        VersionManager.Singleton.CheckVersion(serverVersion);
        Frames(0.1f);

        string screen = Program.Screenshot();
        Assert.Contains("VersionWarningText: Your Version: 1.0.0.\n Server Version: " + serverVersion + ". \n" + advice, screen);
        // The warning comes with a return to the main menu, and Dismiss removes the text.
        Assert.Contains("button Host", screen);
        Program.Play("click Dismiss");
        Assert.DoesNotContain("VersionWarningText", Program.Screenshot());
    }

    [Fact]
    public void AChatReachesTheOtherPlayer()
    {
        Host();
        using Joiner bob = new Joiner("Bob");
        bob.Sees("player [LOCAL] Player 2 (Bob)");
        // Return opens the chat, the text goes into the Chat field, and a second Return sends it
        // to the host.
        bob.Send("press Return");
        bob.Send("type Chat hello there");
        bob.Send("press Return");

        Until(() => Program.Screenshot().Contains("text   ChatBubbleText: hello there"));
    }

    [Fact]
    public void StartNeedsTwoPlayers()
    {
        // Alone, Start is refused with a message and the game stays NotStarted.
        Host();
        Program.Play("press Escape");
        Program.Play("click Start");

        Assert.Contains("VisualMessage: Need 2 players to start a game...", Program.Screenshot());
        Assert.Equal(GameState.NotStarted, GameStateManager.currentState);
    }

    /// <summary>
    /// The host shoots the joiner in the head once the round is on: the joiner dies, its team is
    /// dead, and the round ends with the winners' money and score.
    /// </summary>
    [Fact]
    public void AHitTakesHealthAndADeathEndsTheRound()
    {
        using Joiner bob = StartRoundWithBob();
        ClientPlayer target = ClientPlayer.List[2];
        // Money is read before the shot so the round's reward can be checked as a rise of exactly
        // 2000.
        float money = ShopManager.Money;

        Aim(target.transform.position);
        Program.Play("hold Mouse0");
        Until(() => target.health < 100);
        Program.Play("release Mouse0");
        Assert.True(target.isDead);
        Until(() => ShopManager.Money == money + 2000);
        // The score only shows after the post-round time has passed.
        Frames(CONSTANTS.postRoundTime + 0.5f);
        Until(() => PlayerUI.Singleton.team1Score.text == "1");

        Assert.Equal("0", PlayerUI.Singleton.team2Score.text);
    }

    /// <summary>
    /// A team that wins its tenth round ends the match: the server tells everyone to leave, and
    /// both players end at the main menu with no players and no server.
    /// </summary>
    [Fact]
    public void TheTenthRoundWonEndsTheMatchForEveryone()
    {
        using Joiner bob = StartRoundWithBob();
        // The private score is set to 9 by reflection so that this kill is the tenth win.
        typeof(GameStateManager).GetField("team1Score", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GameStateManager.Singleton, 9);

        Aim(ClientPlayer.List[2].transform.position);
        Program.Play("hold Mouse0");
        // Fire is held until the host's player list is empty, which happens only once the match
        // has ended for everyone.
        Until(() => ClientPlayer.List.Count == 0);
        Program.Play("release Mouse0");

        Assert.Empty(ServerPlayer.List);
        Assert.False(NetworkManager.Singleton.Server.IsRunning);
        Assert.Contains("button Host", Program.Screenshot());
        bob.Sees("Player Count: 0");
        bob.Sees("button Host");
    }

    /// <summary>
    /// The joiner attacks with the bomb: drops it, walks into it, plants it; the host then
    /// defuses it, or lets it explode.
    /// </summary>
    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 2)]
    public void TheBombIsDroppedPickedUpPlantedThenDefusedOrExplodes(bool defuse, int winners)
    {
        using Joiner bob = StartRoundWithBob();

        // Bob drops the bomb with G, walks 0.6 s onto it to pick it up, then holds Mouse0 for 4 s
        // after pressing 2 to plant it.
        bob.Send("press G");
        Until(() => BombPickup.Singleton != null);
        bob.Send("hold W\nwait 0.6\nrelease W");
        Until(() => BombPickup.Singleton == null);
        bob.Send("press 2\nhold Mouse0\nwait 4\nrelease Mouse0");
        Until(() => GroundBombManager.Singleton != null && Program.Screenshot().Contains("VisualMessage: The Bomb has been planted."));

        if (defuse)
        {
            Vector3 bomb = GroundBombManager.Singleton.transform.position;
            // The host is set one unit beside the bomb at ground height and holds E to defuse.
            ClientPlayer.localPlayer.transform.position = new Vector3(bomb.x + 1, 0, bomb.z);
            Program.Play("hold E");
        }
        // 10.5 game seconds cover a defuse, 41 the explosion; a defused bomb is left in place, an
        // exploded one is gone, which the last assert checks.
        Frames(defuse ? 10.5f : 41);
        Until(() => Program.Screenshot().Contains("VisualMessage: TEAM " + winners + " WON THE ROUND!"));
        Assert.Equal(defuse, GroundBombManager.Singleton != null);
    }

    [Fact]
    public void AJoinerWhoQuitsIsRemovedAndAHiddenLobbyTakesNoOne()
    {
        Host();
        Joiner bob = new Joiner("Bob");
        Until(() => ClientPlayer.List.Count == 2);
        // Dispose sends quit and kills the process if it has not ended within five seconds; the
        // host then drops Bob from both lists.
        bob.Dispose();
        Until(() => ClientPlayer.List.Count == 1 && ServerPlayer.List.Count == 1);

        // With the lobby hidden, Carol's connection is closed by the server and neither list
        // grows.
        LobbyManager.Singleton.UpdateLobbyVisibility(false);
        using Joiner carol = new Joiner("Carol");
        carol.Sees("connection closed by the server");
        Assert.Single(ServerPlayer.List);
        Assert.Single(ClientPlayer.List);
    }

    [Fact]
    public void LeavingClearsThePlayers()
    {
        Host();
        using Joiner bob = new Joiner("Bob");
        bob.Sees("player [LOCAL] Player 2 (Bob)");
        // Leaving through the pause menu empties both player lists and returns the host to the
        // main menu; Bob's screen shows zero players and the same menu.
        Program.Play("press Escape");
        Program.Play("click Leave");
        Frames(0.1f);

        Assert.Empty(ClientPlayer.List);
        Assert.Empty(ServerPlayer.List);
        Assert.Contains("button Host", Program.Screenshot());
        bob.Sees("Player Count: 0");
        bob.Sees("button Host");
    }
}
