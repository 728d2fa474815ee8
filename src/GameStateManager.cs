/*
 * Runs the server side of a two-team bomb round loop. The host's start request starts a countdown
 * on the first round, then StartPreRound sets roles, which alternate by round parity, and sends
 * each player a spawn point, bomb flag and role; after the warmup it sets the plant timer and
 * enters InRound. Update polls the timer and alive counts, and RoundOver pays money, adds to the
 * score and loops back into pre-round after a pause. Round data lives in static fields and on
 * Singleton, and client messages for plant, defuse, bomb drop and pickup change the bomb flags.
 * When a team's score reaches 10, every client is told to exit the match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RiptideNetworking;

public class GameStateManager : MonoBehaviour
{
    /// <summary>
    /// Set to the first instance; Awake removes the component from any later duplicate.
    /// </summary>
    public static GameStateManager Singleton;
    const int minPlayersToStartGame = 2;

    /// <summary>
    /// Statics keep their values across scene loads, which is why Awake resets them.
    /// </summary>
    public static GameState currentState = GameState.NotStarted;
    public static int currentRound = 0;

    public static int playersAlive => team1PlayersAlive + team2PlayersAlive;
    public static int team1PlayersAlive = 0;
    public static int team2PlayersAlive = 0;

    /// <summary>
    /// These lists are replaced with new ones by ResetRoundState each round, not cleared.
    /// </summary>
    public static List<ushort> team1Ids = new List<ushort>();
    public static List<ushort> team2Ids = new List<ushort>();
    public static List<ushort> defendersIds = new List<ushort>();
    public static List<ushort> attackersIds = new List<ushort>();

    int team1Score;
    int team2Score;
    bool team1Dead => team1PlayersAlive == 0;
    bool team2Dead => team2PlayersAlive == 0;

    /// <summary>
    /// Zero means no holder; StartPreRound only assigns a holder while this is still zero.
    /// </summary>
    public ushort bombHolderId = 0;
    bool bombPlanted = false;
    /// <summary>
    /// True while the bomb is carried; false while a dropped pickup is on the ground.
    /// </summary>
    bool bombCollected = false;

    private void Awake()
    {
        if (Singleton)
        {
            Destroy(this);
            return;
        }

        Singleton = this;
        currentState = GameState.NotStarted;
        currentRound = 0;

        team1Ids = new List<ushort>();
        team2Ids = new List<ushort>();

        defendersIds = new List<ushort>();
        attackersIds = new List<ushort>();

        team1PlayersAlive = 0;
        team2PlayersAlive = 0;
    }

    private void OnDestroy()
    {
        // A duplicate destroyed in Awake also gets OnDestroy, and this guard keeps it from
        // clearing the real Singleton.
        if (Singleton != this)
            return;
        Singleton.StopAllCoroutines();
        Singleton = null;
    }

    private void Update()
    {
        // After the broadcast the score rises to 11, so the check matches once rather than on
        // every frame.
        if (team1Score == 10)
        {
            Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.exitMatch);
            NetworkManager.Singleton.Server.SendToAll(msg);
            VisualMessageManager.SendNetworkVisualMessageAll("Team 1 Won!", 5f);
            team1Score++;
        }

        if (team2Score == 10)
        {
            Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.exitMatch);
            NetworkManager.Singleton.Server.SendToAll(msg);
            VisualMessageManager.SendNetworkVisualMessageAll("Team 2 Won!", 5f);
            team2Score++;
        }

        if (currentState == GameState.InRound)
        {
            // When the timer expires, attackers win if the bomb is planted and defenders win if
            // not. The winning team number is read from the first id in the matching list, so that
            // list must not be empty.
            if (NetworkManager.timerValue < 0)
            {
                currentState = GameState.PostRound;
                if (bombPlanted)
                {
                    StartCoroutine(RoundOver(ServerPlayer.List[attackersIds[0]].Team));
                    Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.bombExploded);
                    NetworkManager.Singleton.Server.SendToAll(msg);
                }
                else
                {
                    StartCoroutine(RoundOver(ServerPlayer.List[defendersIds[0]].Team));
                }
            }
            else if (team1Dead || team2Dead)
            {
                if (team1Dead)
                {
                    //If attacker and bomb planted, keep playing
                    if (ServerPlayer.List[team1Ids[0]].isAttacker && bombPlanted)
                        return;

                    currentState = GameState.PostRound;
                    // Team 1 eliminated, so team 2 wins.
                    StartCoroutine(RoundOver(2));
                }

                else if (team2Dead)
                {
                    //If attacker and bomb planted, keep playing
                    if (ServerPlayer.List[team2Ids[0]].isAttacker && bombPlanted)
                        return;

                    currentState = GameState.PostRound;

                    StartCoroutine(RoundOver(1));
                }
            }
        }

        // This runs on every frame while the condition holds, not just once.
        if (currentState != GameState.NotStarted && NetworkManager.playerCount == 1)
        {
            VisualMessageManager.DisplayVisualMessage("Disconnected: Only player left.", 2f);
            NetworkUIManager.Singleton.LeaveClicked();
        }
    }

    /// <summary>
    /// Increments the round first, so round 1 is odd: team 1 defends and team 2 attacks. In round 2
    /// the roles swap, and so on.
    /// </summary>
    void ResetRoundState()
    {
        currentRound++;

        team1Ids = new List<ushort>();
        team2Ids = new List<ushort>();

        attackersIds = new List<ushort>();
        defendersIds = new List<ushort>();

        //Populate Lists
        foreach (var player in ServerPlayer.List.Values)
        {
            if (player.Team == 1)
            {
                if (currentRound % 2 == 0)
                {
                    attackersIds.Add(player.ID);
                    player.isAttacker = true;
                }
                else
                {
                    defendersIds.Add(player.ID);
                    player.isAttacker = false;
                }
                team1Ids.Add(player.ID);
            }

            else if (player.Team == 2)
            {
                if (currentRound % 2 == 0)
                {
                    defendersIds.Add(player.ID);
                    player.isAttacker = false;
                }
                else
                {
                    attackersIds.Add(player.ID);
                    player.isAttacker = true;
                }
                team2Ids.Add(player.ID);
            }
        }

        // Alive counts start at the full team sizes.
        team1PlayersAlive = team1Ids.Count;
        team2PlayersAlive = team2Ids.Count;

        bombHolderId = 0;
        bombPlanted = false;
        // Marked as collected because StartPreRound hands the bomb directly to one attacker.
        bombCollected = true;
    }

    /// <summary>
    /// Client-side request. It returns true only when the host sends it with at least
    /// minPlayersToStartGame players listed; a non-host logs an error and returns false.
    /// </summary>
    public bool SendStartNewGame()
    {
        if (ClientPlayer.localPlayer.isServerHost)
        {
            if (ClientPlayer.List.Count >= minPlayersToStartGame)
            {
                Message msg = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.startNewGame);
                NetworkManager.Singleton.Client.Send(msg);
                return true;
            }

            VisualMessageManager.DisplayVisualMessage("Need 2 players to start a game...", 2f);
            return false;
        }

        Debug.LogError("Stop hacking idiot");
        return false;
    }

    /// <summary>
    /// Hides the lobby, shows a message, then counts 3, 2, 1 at one-second steps, about four
    /// seconds in all, before pre-round.
    /// </summary>
    IEnumerator StartGameDelay()
    {
        LobbyManager.Singleton.UpdateLobbyVisibility(false);

        VisualMessageManager.SendNetworkVisualMessageAll("Round Starting In...", 1f);
        yield return new WaitForSeconds(1f);

        for (int i = 3; i > 0; i--)
        {
            VisualMessageManager.SendNetworkVisualMessageAll(i.ToString(), 1f);
            yield return new WaitForSeconds(1f);
        }

        StartPreRound();
    }

    void StartPreRound()
    {
        // Must run first: the spawn data below reads the fresh isAttacker flags and lists.
        ResetRoundState();

        //Now send player spawn information
        bool hasBomb = false;
        // Random.Range with int arguments excludes the max, so the result is 1 to the attacker
        // count. With 3 attackers it picks 1, 2 or 3, and attackerIndex counts attackers from 1 in
        // iteration order. For example, 2 gives the bomb to the second attacker visited.
        int randomBombHolderIndex = UnityEngine.Random.Range(1, attackersIds.Count + 1); //Random player in attacking team is selected to give bomb to..
        int attackerIndex = 1;

        ushort pIDtoSend;
        int team1SpawnIndex = 0;
        int team2SpawnIndex = 0;
        // Attackers take team2SpawnPoints and defenders take team1SpawnPoints, whatever their team
        // number. Each side's spawn index increments per player, so each side needs as many spawn
        // points as it has players.
        foreach (var player in ServerPlayer.List.Values)
        {
            hasBomb = false;

            //Send other player spawn
            pIDtoSend = player.ID;
            // Payload order is id, position, hasBomb, isAttacker, and the client must read it in
            // the same order.
            Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.startGame);
            msg.Add(pIDtoSend);

            if (player.isAttacker)
            {
                msg.Add(ServerEnvironment.Singleton.team2SpawnPoints[team2SpawnIndex].position);
                if (attackerIndex == randomBombHolderIndex && bombHolderId == 0)
                {
                    bombHolderId = player.ID;
                    hasBomb = true;
                }
                team2SpawnIndex++;
                attackerIndex++;
            }

            else
            {
                msg.Add(ServerEnvironment.Singleton.team1SpawnPoints[team1SpawnIndex].position);
                team1SpawnIndex++;
            }
            
            msg.Add(hasBomb);
            msg.Add(player.isAttacker);

            //Send to individual, as they have individual conditions
            NetworkManager.Singleton.Server.Send(msg, pIDtoSend);
        }

        currentState = GameState.PreRound;
        // State stays PreRound until the warmup coroutine finishes.
        StartCoroutine(PreRoundWarmup());
    }

    IEnumerator PreRoundWarmup()
    {
        SendPreRoundState(true);
        VisualMessageManager.SendNetworkVisualMessageAll("Round starting in 20s. Press 'esc' to buy weapons", 5f);
        // The realtime wait is not affected by Time.timeScale.
        yield return new WaitForSecondsRealtime(CONSTANTS.preRoundTime);

        SendPreRoundState(false);

        //Start Round
        NetworkManager.timerValue = CONSTANTS.prePlantTime;
        currentState = GameState.InRound;
    }

    /// <summary>
    /// Sets PostRound itself, so it also stops Update's checks when started from the defuse
    /// handler. Each winning player is sent 2000 and each losing player 1000.
    /// </summary>
    IEnumerator RoundOver(int winningTeam)
    {
        currentState = GameState.PostRound;
        VisualMessageManager.SendNetworkVisualMessageAll("TEAM " + winningTeam + " WON THE ROUND!", 5f);

        //Give members winning team money bonus
        if (winningTeam == 1)
        {
            foreach (var player in team1Ids)
                SendMoney(player, 2000);
            foreach (var player in team2Ids)
                SendMoney(player, 1000);
            team1Score++;
        }
        else
        {
            foreach (var player in team1Ids)
                SendMoney(player, 1000);
            foreach (var player in team2Ids)
                SendMoney(player, 2000);
            team2Score++;
        }

        SendRoundOver();
        SendDestroyBombPickup();

        // After postRoundTime, 5 seconds, the next pre-round begins, which bumps the round and
        // swaps roles.
        yield return new WaitForSeconds(CONSTANTS.postRoundTime);
        StartPreRound();
    }

    void SendRoundOver()
    {
        Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.roundOver);
        NetworkManager.Singleton.Server.SendToAll(msg);
    }

    void SendPreRoundState(bool state)
    {
        Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.preRoundState);
        msg.Add(state);
        // Scores travel with every pre-round state change.
        msg.Add(team1Score);
        msg.Add(team2Score);
        NetworkManager.Singleton.Server.SendToAll(msg);
    }

    static void SendBombPlanted(Vector3 plantPos)
    {
        // A planted bomb changes how Update settles both timer expiry and elimination.
        Singleton.bombPlanted = true;

        Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.bombPlanted);
        msg.Add(plantPos);
        NetworkManager.Singleton.Server.SendToAll(msg);
    }

    void SendSpawnBombPickup(Vector3 position)
    {
        Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.spawnBombPickup);
        msg.Add(position);
        NetworkManager.Singleton.Server.SendToAll(msg);
        VisualMessageManager.SendNetworkVisualMessageAll("Bomb has been dropped!", 2f);
    }

    void SendDestroyBombPickup()
    {
        Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.destroyBombPickup);
        NetworkManager.Singleton.Server.SendToAll(msg);
    }

    void SendMoney(ushort id, int amount)
    {
        Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.newMoneyValue);
        msg.Add(amount);
        NetworkManager.Singleton.Server.Send(msg, id);
    }

    #region MESSAGE HANDLERS

    [MessageHandler((ushort)ClientToServerId.startNewGame)]
    private static void ReceiveStartRound(ushort fromClientID, Message message)
    {
        // Only requests from the host are acted on. The first round gets the countdown; later
        // requests go straight to StartPreRound.
        if (ClientPlayer.List[fromClientID].isServerHost)
        {
            GameStateManager state = Singleton;

            if (currentRound == 0)
            {
                state.StartCoroutine(state.StartGameDelay());
            }
            else
            {
                state.StartPreRound();
            }
        }
    }

    [MessageHandler((ushort)ClientToServerId.bombPlanted)]
    private static void ReceiveBombPlanted(ushort fromClientID, Message message)
    {
        SendBombPlanted(message.GetVector3());
        VisualMessageManager.SendNetworkVisualMessageAll("The Bomb has been planted.", 2f);
    }

    [MessageHandler((ushort)ClientToServerId.defuseBomb)]
    private static void ReceiveRoundOver(ushort fromClientID, Message message)
    {
        // The int is read first, then ignored unless the round is in progress and the value is 1
        // or 2.
        int winningTeam = message.GetInt();
        if (currentState != GameState.InRound)
            return;

        if (winningTeam != 1 && winningTeam != 2)
            return;

        Singleton.StartCoroutine(Singleton.RoundOver(winningTeam));
    }

    [MessageHandler((ushort)ClientToServerId.spawnBombPickup)]
    private static void ReceiveSpawnBombPickup(ushort fromClientID, Message message)
    {
        // A drop is only accepted while the bomb is carried, so a repeated drop report cannot
        // spawn a second pickup. The holder is cleared.
        if (Singleton.bombCollected)
        {
            Vector3 pos = message.GetVector3();
            Singleton.SendSpawnBombPickup(pos);
            Singleton.bombCollected = false;
            Singleton.bombHolderId = 0;
        }
    }

    [MessageHandler((ushort)ClientToServerId.destroyBombPickup)]
    private static void ReceiveDestroyBombPickup(ushort fromClientID, Message message)
    {
        // Marks the bomb as carried again; bombHolderId is not set here.
        Singleton.bombCollected = true;
        Singleton.SendDestroyBombPickup();
    }
    #endregion
}
