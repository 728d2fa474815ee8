/*
 * Keeps the server's table of connected players and relays each client's gameplay messages to the
 * others. A player enters the table only through the playerInfo handler. That handler refuses
 * newcomers unless the lobby is visible, picks a team, and sends the newcomer every existing
 * player and itself. It then announces the newcomer to the rest and sends everyone each player's
 * Steam id. Six handlers copy the sender's values into a message that starts with the sender's id
 * and send it to all but the sender. The hit handler sends to everyone, and the death handler only
 * lowers GameStateManager's alive counts.
 */
using System.Collections.Generic;
using System.Linq;
using RiptideNetworking;
using UnityEngine;

/// <summary>
/// The server's record of a connected player, and the server's handlers that pass each player's
/// messages on to the others.
/// </summary>
public class ServerPlayer
{
    /// <summary>
    /// Keyed by Riptide client id. Entries are added in ReceivePlayerInfo and emptied by
    /// NetworkUIManager.LeaveClicked.
    /// </summary>
    public static Dictionary<ushort, ServerPlayer> List = new Dictionary<ushort, ServerPlayer>();

    public ushort ID { get; private set; }
    public string Username { get; private set; }
    public ulong SteamID { get; private set; }
    public bool HasMustache { get; private set; }
    /// <summary>
    /// Set to 1 or 2 at join; ReceivePlayerIsDead treats any value but 1 as team 2.
    /// </summary>
    public int Team;
    public bool isAttacker;

    private static Server Server => NetworkManager.Singleton.Server;

    /// <summary>
    /// Every player is placed at the same pre-game spawn point, whatever its team. A spawnPlayer
    /// reader must take the fields in exactly this order.
    /// </summary>
    private Message SpawnMessage()
    {
        Message message = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.spawnPlayer);
        message.Add(ID);
        message.Add(Username);
        message.Add(NetworkManager.Singleton.preGameSpawnPoint.position);
        message.Add(Team);
        message.Add(Application.version);
        message.Add(SteamID);
        message.Add(HasMustache);
        return message;
    }

    /// <summary>
    /// Layout is the player count, then one id and Steam id pair per player. It goes to everyone
    /// after each join, so the newcomer is included.
    /// </summary>
    private static void SendProfilePictures()
    {
        Message message = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.profilePic);
        message.Add(List.Count);
        foreach (ServerPlayer player in List.Values)
        {
            message.Add(player.ID);
            message.Add(player.SteamID);
        }
        Server.SendToAll(message);
    }

    /// <summary>
    /// Starts a relayed message: the server-to-client id, then the id of the player it came from.
    /// </summary>
    private static Message Relay(ServerToClientId id, ushort fromClientId)
    {
        return Message.Create(MessageSendMode.reliable, (ushort)id).Add(fromClientId);
    }

    [MessageHandler((ushort)ClientToServerId.playerInfo)]
    private static void ReceivePlayerInfo(ushort fromClientId, Message message)
    {
        // The client is dropped before any of its message is read.
        if (!LobbyManager.Singleton.isVisible)
        {
            Server.DisconnectClient(fromClientId);
            return;
        }

        // Each newcomer joins the smaller team.
        int team1Count = List.Values.Count(player => player.Team == 1);
        // Reads must follow the client's write order: name, Steam id, mustache. Team example: with
        // 3 players, 1 of them on team 1, the check 1 <= 2 gives team 1. With 2 of 3 on team 1,
        // the check 2 <= 1 fails, giving team 2. A tie goes to team 1, so the first player is on
        // team 1.
        ServerPlayer newPlayer = new ServerPlayer
        {
            ID = fromClientId,
            Username = message.GetString(),
            SteamID = message.GetULong(),
            HasMustache = message.GetBool(),
            Team = team1Count <= List.Count - team1Count ? 1 : 2
        };

        // This runs before the newcomer is in List, so it receives only the players already there.
        foreach (ServerPlayer player in List.Values)
            Server.Send(player.SpawnMessage(), fromClientId);

        List.Add(fromClientId, newPlayer);
        // The newcomer gets its own spawn here. The next line gives the same spawn to everyone
        // else, since SendToAll skips fromClientId.
        Server.Send(newPlayer.SpawnMessage(), fromClientId);
        Server.SendToAll(newPlayer.SpawnMessage(), fromClientId);

        SendProfilePictures();
    }

    [MessageHandler((ushort)ClientToServerId.playerOffset)]
    private static void ReceivePlayerOffset(ushort fromClientId, Message message)
    {
        Server.SendToAll(Relay(ServerToClientId.playerMovement, fromClientId)
            .Add(message.GetVector3()).Add(message.GetVector3()).Add(message.GetVector3()), fromClientId);
    }

    [MessageHandler((ushort)ClientToServerId.playerWalkAnim)]
    private static void ReceivePlayerWalkAnim(ushort fromClientId, Message message)
    {
        Server.SendToAll(Relay(ServerToClientId.playerAnim, fromClientId)
            .Add(message.GetFloat()).Add(message.GetFloat()).Add(message.GetFloat()), fromClientId);
    }

    [MessageHandler((ushort)ClientToServerId.playerJumpAnim)]
    private static void ReceivePlayerJumpAnim(ushort fromClientId, Message message)
    {
        Server.SendToAll(Relay(ServerToClientId.playerJumpAnim, fromClientId).Add(message.GetBool()), fromClientId);
    }

    [MessageHandler((ushort)ClientToServerId.chat)]
    private static void ReceiveChat(ushort fromClientId, Message message)
    {
        Server.SendToAll(Relay(ServerToClientId.chatMessage, fromClientId).Add(message.GetString()), fromClientId);
    }

    [MessageHandler((ushort)ClientToServerId.sendSwitchWeapon)]
    private static void ReceiveSwitchWeapon(ushort fromClientId, Message message)
    {
        Server.SendToAll(Relay(ServerToClientId.sendWeaponSwitch, fromClientId).Add(message.GetInt()), fromClientId);
    }

    [MessageHandler((ushort)ClientToServerId.sendShot)]
    private static void ReceiveShot(ushort fromClientId, Message message)
    {
        Server.SendToAll(Relay(ServerToClientId.sendPlayerShot, fromClientId).Add(message.GetVector3()), fromClientId);
    }

    /// <summary>
    /// Every player, the one hit included, applies the damage to its copy of the hit player.
    /// </summary>
    [MessageHandler((ushort)ClientToServerId.sendPlayerHit)]
    private static void ReceivePlayerHit(ushort fromClientId, Message message)
    {
        // fromClientId is not used. The relayed id is the hit player's id read from the message,
        // followed by its float and bool.
        Server.SendToAll(Relay(ServerToClientId.playerIsHit, message.GetUShort())
            .Add(message.GetFloat()).Add(message.GetBool()));
    }

    [MessageHandler((ushort)ClientToServerId.playerIsDead)]
    private static void ReceivePlayerIsDead(ushort fromClientId, Message message)
    {
        // Team 1 counts down team1PlayersAlive; any other team counts down team2PlayersAlive.
        if (List[fromClientId].Team == 1)
            GameStateManager.team1PlayersAlive--;
        else
            GameStateManager.team2PlayersAlive--;
    }
}
