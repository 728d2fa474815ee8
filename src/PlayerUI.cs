/*
 * Holds the in-game HUD as a singleton and drives the timer, chat box, scope, hit effects and team
 * profile pictures. Update shows the network timer and toggles the chat box on Return. It sends at
 * most one message of up to 20 characters every 5 seconds. A profile-picture message from the
 * server rebuilds both teams' avatar slots from Steam avatars. When an image can't become a
 * texture, the slot falls back to defaultPFP.
 */
using DG.Tweening;
using RiptideNetworking;
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class PlayerUI : MonoBehaviour
{
    public Image[] team1PFP, team2PFP;
    public Sprite defaultPFP;
    public Slider staminaBar, healthBar;
    public ProceduralImage bombProgress;
    public TMP_Text team1Score, team2Score, timer, defusePrompt, money;
    public Image scope, crosshair, hitmarker, redOverlay;
    public TMP_InputField chatbox;
    private float timeOfLastChatMessage;
    public static PlayerUI Singleton { get; set; }
    private void Awake()
    {
        // A second instance destroys only this component, and Singleton keeps pointing at the
        // first.
        if (Singleton) { Destroy(this); return; }
        Singleton = this;

        foreach (Image pfp in team1PFP)
        {
            pfp.enabled = false;
        }
        foreach (Image pfp in team2PFP)
        {
            pfp.enabled = false;
        }

        hitmarker.gameObject.SetActive(false);
        // Backdating by 5 seconds lets a chat go out from the frame after startup.
        timeOfLastChatMessage = Time.time - 5;
        chatbox.gameObject.SetActive(false);
        chatbox.DeactivateInputField();
    }
    private void Update()
    {
        float time = NetworkManager.timerValue;
        // Rounded to whole numbers, so 12.6 displays as 13.
        timer.text = time.ToString("F0");

        // Open/Close Chat
        if (Input.GetKeyDown(KeyCode.Return) && !ClientPlayer.localPlayer.isDead)
        {
            if (!chatbox.gameObject.activeSelf)
            {
                chatbox.gameObject.SetActive(true);
                chatbox.ActivateInputField();
            }
            else
            {
                // Return on an open box always closes it. The text is sent only when more than 5
                // seconds have passed since the last send and it has at most 20 characters. A
                // rejected attempt does not restart the cooldown.
                if (timeOfLastChatMessage + 5 < Time.time)
                {
                    if (chatbox.text.Length > 20)
                    {
                        VisualMessageManager.DisplayVisualMessage("Chat too long. Not Sent.", 2);
                    }
                    else
                    {
                        timeOfLastChatMessage = Time.time;
                        Message message = Message.Create(MessageSendMode.reliable, (ushort)ClientToServerId.chat, 15);
                        message.Add(chatbox.text);
                        NetworkManager.Singleton.Client.Send(message);
                        VisualMessageManager.DisplayVisualMessage("Chat Sent.", 2);
                    }
                }
                else
                {
                    VisualMessageManager.DisplayVisualMessage("You can only send a chat every 5 seconds.", 2);
                }
                chatbox.DeactivateInputField();
                chatbox.gameObject.SetActive(false);
            }
        }

        // Dying closes an open chat box without sending it.
        if (ClientPlayer.localPlayer.isDead)
        {
            chatbox.gameObject.SetActive(false);
        }
    }
    public void EnableScope()
    {
        scope.gameObject.SetActive(true);
        crosshair.gameObject.SetActive(false);
    }
    public void DisableScope()
    {
        scope.gameObject.SetActive(false);
        crosshair.gameObject.SetActive(true);
    }
    public IEnumerator HitOverlay()
    {
        // Running fades are completed first, then alpha snaps to 0 and fades toward 0.2 over half
        // a second. After 0.2 seconds that fade is forced to completion, jumping to 0.2, and then
        // fades back to 0 over 0.2 seconds.
        redOverlay.DOKill(true);
        redOverlay.DOFade(0, 0);
        redOverlay.DOFade(0.2f, 0.5f);
        yield return new WaitForSeconds(0.2f);
        redOverlay.DOKill(true);
        redOverlay.DOFade(0, 0.2f);
    }
    public IEnumerator HitMarker()
    {
        hitmarker.gameObject.SetActive(true);
        yield return new WaitForSeconds(.5f);
        hitmarker.gameObject.SetActive(false);
    }

    [MessageHandler((ushort)ServerToClientId.profilePic)]
    private static void ReceiveProfilePic(Message message)
    {
        // Every slot is hidden and cleared first, so a player missing from the message keeps no
        // slot.
        foreach (Image pfp in Singleton.team1PFP)
        {
            pfp.enabled = false;
            pfp.sprite = null;
        }
        foreach (Image pfp in Singleton.team2PFP)
        {
            pfp.enabled = false;
            pfp.sprite = null;
        }

        Dictionary<ushort, CSteamID> clients = new Dictionary<ushort, CSteamID>();

        // The message holds an int count, then that many pairs of a ushort player id and a ulong
        // Steam id. A repeated id makes Dictionary.Add throw.
        int clientCount = message.GetInt();
        for (int i = 0; i < clientCount; i++)
        {
            ushort id = message.GetUShort();
            ulong steamId = message.GetULong();
            clients.Add(id, new CSteamID(steamId));
        }

        int team1Count = 0, team2Count = 0;
        foreach (KeyValuePair<ushort, CSteamID> client in clients)
        {
            int steamImage = SteamFriends.GetLargeFriendAvatar(client.Value);
            Texture2D profilePic = null;
            Sprite sprite = Singleton.defaultPFP;
            // Ids with no known ClientPlayer are skipped and take no slot.
            if (!ClientPlayer.List.ContainsKey(client.Key)) continue;
            ClientPlayer player = ClientPlayer.List[client.Key];

            // When the Steam image can't be read, GetSteamImageAsTexture2D returns null and the
            // flip throws. The catch then leaves defaultPFP for that player.
            try
            {
                profilePic = FlipTextureVertically(GetSteamImageAsTexture2D(steamImage));
                if (player.Team == 1) sprite = Sprite.Create(profilePic, new Rect(0.0f, 0.0f, profilePic.width, profilePic.height), new Vector2(0.5f, 0.5f));
                else if (player.Team == 2) sprite = Sprite.Create(profilePic, new Rect(0.0f, 0.0f, profilePic.width, profilePic.height), new Vector2(0.5f, 0.5f));
            }
            catch
            {
                Debug.LogWarning("Couldn't Load Profile Picture... Loading Default");
            }

            // Slots fill in order per team, so each team array needs as many entries as that team
            // has players. Teams other than 1 and 2 get no slot.
            if (player.Team == 1)
            {
                Singleton.team1PFP[team1Count].enabled = true;
                Singleton.team1PFP[team1Count].sprite = sprite;
                team1Count++;
            }
            else if (player.Team == 2)
            {
                Singleton.team2PFP[team2Count].enabled = true;
                Singleton.team2PFP[team2Count].sprite = sprite;
                team2Count++;
            }
        }
    }
    public static Texture2D GetSteamImageAsTexture2D(int iImage)
    {
        Texture2D ret = null;
        if (SteamUtils.GetImageSize(iImage, out uint width, out uint height))
        {
            // Four bytes per RGBA pixel, so a 64 by 64 image needs 16384 bytes.
            byte[] image = new byte[(int)(width * height) * 4];
            if (SteamUtils.GetImageRGBA(iImage, image, (int)(width * height) * 4))
            {
                // Created without mipmaps and with linear set, then filled from the raw bytes. If
                // either Steam call fails, null is returned instead.
                ret = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);
                ret.LoadRawTextureData(image);
                ret.Apply();
            }
        }
        return ret;
    }
    public static Texture2D FlipTextureVertically(Texture2D original)
    {

        // Init
        var originalWidth = original.width;
        var originalHeight = original.height;

        // The result is a new ARGB32 texture without mipmaps, and original must be readable for
        // GetPixel.
        var tex = new Texture2D(original.width, original.height, TextureFormat.ARGB32, false);

        // Loop iteration
        for (var x = 0; x < originalWidth; x++)
        {

            // Row y is written to row height - 1 - y, so with height 64, row 0 becomes row 63.
            for (var y = 0; y < originalHeight; y++)
            {

                // Set pixels
                tex.SetPixel(x, originalHeight - y - 1, original.GetPixel(x, y));

            }

        }

        // Apply pixels
        tex.Apply();

        return tex;
    }
}
