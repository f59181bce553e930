// Stand-in for Steamworks.NET's callback types (namespace Steamworks): Callback<T>.Create registers a handler,
// which the stand-in raises on the main thread at the next frame (UnityEngine.Engine.Post), and the callback
// structs, ids and enums the scripts read (src/DoomstarUser.cs).
using System;
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// Handlers stay in this static list for the life of the process: unlike Steamworks.NET's
    /// Callback&lt;T&gt;, this stub has no Unregister or Dispose.
    /// </summary>
    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();
        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            lock (registered) registered.Add(callback);
            return callback;
        }

        /// <summary>Hands param to every registered handler on the main thread at the next frame.</summary>
        internal static void Raise(T param)
        {
            UnityEngine.Engine.Post(() =>
            {
                Callback<T>[] handlers;
                lock (registered) handlers = registered.ToArray();
                foreach (var handler in handlers)
                {
                    try { handler.func(param); }
                    catch (Exception e) { UnityEngine.Debug.LogException(e); }
                }
            });
        }
    }

    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;

        public CSteamID(ulong id) { m_SteamID = id; }

        public static bool operator ==(CSteamID x, CSteamID y) { return x.m_SteamID == y.m_SteamID; }
        public static bool operator !=(CSteamID x, CSteamID y) { return x.m_SteamID != y.m_SteamID; }
        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object other) { return other is CSteamID && Equals((CSteamID)other); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    /// <summary>
    /// Only these two results exist here, so no stub callback reports a failure; Steamworks.NET's
    /// EResult also has many error codes.
    /// </summary>
    public enum EResult { k_EResultNone = 0, k_EResultOK = 1 }

    [Flags]
    public enum EPersonaChange { k_EPersonaChangeAvatar = 0x0040 }

    public struct UserStatsReceived_t
    {
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct AvatarImageLoaded_t
    {
        public CSteamID m_steamID;
        public int m_iWide;
        public int m_iTall;
    }

    public struct PersonaStateChange_t
    {
        public ulong m_ulSteamID;
        public EPersonaChange m_nChangeFlags;
    }

    public struct LobbyInvite_t
    {
        public ulong m_ulSteamIDUser;
        public ulong m_ulSteamIDLobby;
    }

    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }
}
