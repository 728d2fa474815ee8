/*
 * Shows a remote player's chat line above them by fading it in, holding it, then fading it out.
 * The server's chatMessage handler finds the sender's NonLocalPlayer and passes the text to that
 * player's handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RiptideNetworking;
using DG.Tweening;

public class ChatMessageHandler : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text chatMessageTxt;

    private void Awake()
    {
        chatMessageTxt.alpha = 0;
    }

    /// <summary>
    /// A newer message stops the older one's pending fade-out, so it shows its full five seconds.
    /// </summary>
    public void DisplayChatMessage(string messageToDisplay)
    {
        StopAllCoroutines();
        StartCoroutine(DelayDisplay(messageToDisplay));
    }

    IEnumerator DelayDisplay(string messageToDisplay)
    {
        // Alpha resets to 0 first, so each message fades in from hidden: 0.2 s in, 5 s shown, 0.2
        // s out.
        chatMessageTxt.alpha = 0f;
        chatMessageTxt.text = messageToDisplay;
        chatMessageTxt.DOFade(1f, 0.2f);
        yield return new WaitForSeconds(5f);
        chatMessageTxt.DOFade(0f, 0.2f);
    }

    [MessageHandler((ushort)ServerToClientId.chatMessage)]
    private static void ReceiveChatMessage(Message message)
    {
        ushort id = message.GetUShort();
        string text = message.GetString();

        // Ids missing from NonLocalPlayer.List, such as the local player's own, are ignored.
        if (NonLocalPlayer.List.ContainsKey(id))
            NonLocalPlayer.List[id].chatMessage.DisplayChatMessage(text);
    }
}
