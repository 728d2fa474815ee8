/*
 * Shows one text message at a time for a set number of seconds, either locally or on every client.
 * The server sends text and duration, each client's handler passes them to DisplayVisualMessage,
 * and Update hides the text once Time.time reaches the stored hide time.
 */
using RiptideNetworking;
using TMPro;
using UnityEngine;

public class VisualMessageManager : MonoBehaviour
{
    public static VisualMessageManager Singleton;

    [SerializeField] private TMP_Text messageText;
    private float hideTime;

    private void Awake()
    {
        if (Singleton)
        {
            Destroy(this);
            return;
        }

        Singleton = this;
        messageText.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (Time.time >= hideTime)
            messageText.gameObject.SetActive(false);
    }

    public static void DisplayVisualMessage(string message, float duration)
    {
        Singleton.messageText.text = message;
        Singleton.messageText.gameObject.SetActive(true);
        // A new message replaces the old one and restarts the timer. For example, at Time.time 10
        // with duration 3, the text hides at 13.
        Singleton.hideTime = Time.time + duration;
    }

    public static void SendNetworkVisualMessageAll(string message, float duration)
    {
        Message msg = Message.Create(MessageSendMode.reliable, (ushort)ServerToClientId.visualMessage);
        // The text is written before the duration, the same order ReceiveVisualMessage reads them.
        msg.Add(message);
        msg.Add(duration);
        NetworkManager.Singleton.Server.SendToAll(msg);
    }

    [MessageHandler((ushort)ServerToClientId.visualMessage)]
    private static void ReceiveVisualMessage(Message message)
    {
        DisplayVisualMessage(message.GetString(), message.GetFloat());
    }
}
