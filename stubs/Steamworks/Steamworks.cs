// Stand-in for Steamworks.NET: Steam is never running here, so SteamManager.Initialized is false; only the client language setting is answered.
using System;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public override string ToString() => m_SteamID.ToString();
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => throw new InvalidOperationException("Steam is not running.");
    }

    public static class SteamApps
    {
        public static string ClientLanguage { get; set; } = "english"; // host side: the Steam client's language name
        public static string GetCurrentGameLanguage() => ClientLanguage;
    }
}
