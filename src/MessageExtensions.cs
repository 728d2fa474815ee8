/*
 * Extension methods that write Unity vectors and quaternions into a Riptide Message as consecutive
 * floats and read them back, plus reading a Steam ID from a ulong. Readers must be called in the
 * same order the writers used, because components are read as x, y, z, then w.
 */
using RiptideNetworking;
using Steamworks;
using UnityEngine;

public static class MessageExtensions
{
    public static Message Add(this Message message, Vector2 value) {
        message.Add(value.x);
        message.Add(value.y);
        return message;
    }

    public static Message Add(this Message message, Vector3 value) {
        message.Add(value.x);
        message.Add(value.y);
        message.Add(value.z);
        return message;
    }

    public static Message Add(this Message message, Quaternion value) {
        message.Add(value.x);
        message.Add(value.y);
        message.Add(value.z);
        message.Add(value.w);
        return message;
    }

    public static Vector2 GetVector2(this Message message) {
        // C# evaluates constructor arguments left to right, so the first float read becomes x.
        return new Vector2(message.GetFloat(), message.GetFloat());
    }

    public static Vector3 GetVector3(this Message message) {
        return new Vector3(message.GetFloat(), message.GetFloat(), message.GetFloat());
    }

    public static Quaternion GetQuaternion(this Message message) {
        return new Quaternion(message.GetFloat(), message.GetFloat(), message.GetFloat(), message.GetFloat());
    }

    public static CSteamID GetCSteamID(this Message message) {
        return new CSteamID(message.GetULong());
    }
}
