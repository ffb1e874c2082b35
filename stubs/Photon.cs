// Stand-in for Photon PUN classic and its game server (PhotonNetwork, PhotonView, PhotonPlayer, Room,
// Photon.MonoBehaviour, ExitGames.Client.Photon.Hashtable): rooms and players live in this process.
// Offline mode makes a local room at once; online, the callbacks arrive by SendMessage on the next
// frame. SimulatedPeers lets the player and the tests add remote players: one joins the room with its
// own not-mine copy of the local player's ship, sends RPCs, and leaves (its objects are destroyed).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object> { }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
}

public enum DisconnectCause
{
    ExceptionOnConnect = 1023,
}

[AttributeUsage(AttributeTargets.Method)]
public class PhotonRPC : Attribute { }

public struct PhotonMessageInfo { }

public class PhotonStream
{
    readonly Queue<object> data;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = new Queue<object>(incomingData ?? new object[0]);
    }

    public bool isWriting { get; private set; }
    public void SendNext(object obj) { data.Enqueue(obj); }
    public object ReceiveNext() { return data.Dequeue(); }
    public object[] ToArray() { return data.ToArray(); }
}

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
}

public class PhotonPlayer
{
    public PhotonPlayer(int id, string name)
    {
        ID = id;
        this.name = name;
    }

    public int ID { get; internal set; }
    public string name { get; set; }
    public Hashtable customProperties { get; private set; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        // A null value is stored as it is here, whereas PUN removes a property that is set to
        // null.
        foreach (KeyValuePair<object, object> pair in propertiesToSet)
            customProperties[pair.Key] = pair.Value;
        if (PhotonNetwork.inRoom && !PhotonNetwork.offlineMode)
            PhotonNetwork.Later("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
    }

    public override string ToString() { return name; }
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId;

    public string name { get; internal set; }
    public int maxPlayers { get; internal set; }
    public int playerCount { get { return players.Count; } }
    public bool open { get; set; } = true;
    public bool visible { get; set; } = true;
}

public class PhotonView : Photon.MonoBehaviour
{
    [field: SerializeField] public int viewID { get; set; }
    public int ownerId;

    public PhotonPlayer owner { get { return PhotonNetwork.Player(ownerId); } }
    public bool isMine { get { return ownerId == PhotonNetwork.player.ID; } }

    /// <summary>Here only this client runs, so All and the master (when it is this client) run it now.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // Others, and MasterClient when this client is not the master, are dropped with no effect,
        // whereas PUN sends them over the network; All runs every matching method on this object
        // within the call.
        if (target == PhotonTargets.Others || (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient))
            return;
        foreach (Component component in gameObject.GetComponents<Component>())
        {
            MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == methodName && m.GetCustomAttribute<PhotonRPC>() != null);
            try
            {
                if (method != null)
                    method.Invoke(component, parameters);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);
    public static EventCallback OnEventCall;

    /// <summary>For the tests: the next connection attempt fails.</summary>
    public static bool failNextConnect;

    static bool mOffline;
    static bool mConnected;
    static Room mRoom;
    static int nextPlayerId;
    static int nextViewId;
    static string avatarPrefab;
    static List<Action> pending = new List<Action>();
    static readonly List<PhotonView> views = new List<PhotonView>();
    /// <summary>Every remote player met, so the objects of one that left still know their owner.</summary>
    static readonly Dictionary<int, PhotonPlayer> known = new Dictionary<int, PhotonPlayer>();

    static PhotonNetwork()
    {
        Engine.SceneCleared += Reset;
        Reset();
    }

    static void Reset()
    {
        mOffline = false;
        mConnected = false;
        mRoom = null;
        nextPlayerId = 1;
        nextViewId = 1;
        pending.Clear();
        views.Clear();
        known.Clear();
        player = new PhotonPlayer(-1, string.Empty);
        OnEventCall = null;
        failNextConnect = false;
    }

    public static PhotonPlayer player { get; private set; }
    public static Room room { get { return mRoom; } }
    public static bool connected { get { return mOffline || mConnected; } }
    public static bool inRoom { get { return mRoom != null; } }
    public static bool isMasterClient { get { return mOffline || (mRoom != null && mRoom.masterId == player.ID); } }

    public static bool offlineMode
    {
        get { return mOffline; }
        set
        {
            if (value && mConnected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }
            mOffline = value;
            if (!value)
                mRoom = null;
        }
    }

    internal static PhotonPlayer Player(int id)
    {
        PhotonPlayer remote;
        return id == player.ID ? player : known.TryGetValue(id, out remote) ? remote : null;
    }

    static void Send(string message, object value = null) { Engine.Broadcast(message, value, true); }

    /// <summary>The callback reaches every script on the next frame.</summary>
    internal static void Later(string message, object value = null) { pending.Add(() => Send(message, value)); }

    internal static void Dispatch()
    {
        List<Action> now = pending;
        pending = new List<Action>();
        foreach (Action action in now)
            action();
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (failNextConnect)
        {
            failNextConnect = false;
            Later("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            return false;
        }
        // The gameVersion is ignored and no server is contacted, whereas PUN reads its connection
        // settings and connects to its servers; the two callbacks come one frame apart.
        mConnected = true;
        pending.Add(() =>
        {
            Send("OnConnectedToPhoton");
            Later("OnJoinedLobby");
        });
        return true;
    }

    /// <summary>No other client hosts a room here, so there is never one to join.</summary>
    public static bool JoinRandomRoom()
    {
        Later("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
        return true;
    }

    public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
    {
        if (mOffline)
        {
            EnterRoom(roomName, isVisible, isOpen, maxPlayers);
            return true;
        }
        if (!mConnected || mRoom != null)
            return false;
        pending.Add(() => EnterRoom(roomName, isVisible, isOpen, maxPlayers));
        return true;
    }

    static void EnterRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
    {
        player.ID = nextPlayerId++;
        mRoom = new Room { name = roomName ?? Guid.NewGuid().ToString(), maxPlayers = maxPlayers, visible = isVisible, open = isOpen, masterId = player.ID };
        mRoom.players.Add(player);
        avatarPrefab = null;
        Send("OnCreatedRoom");
        Send("OnJoinedRoom");
    }

    public static void LeaveRoom()
    {
        if (mRoom == null)
            return;
        CleanUp();
        if (mOffline)
            Send("OnLeftRoom");
        else
            Later("OnLeftRoom");
    }

    /// <summary>Drops the room and anything not yet received, then tells the scripts at once.</summary>
    public static void Disconnect()
    {
        if (!connected)
            return;
        CleanUp();
        mOffline = false;
        mConnected = false;
        pending.Clear();
        Send("OnDisconnectedFromPhoton");
    }

    /// <summary>Leaving a room destroys what was instantiated in it.</summary>
    static void CleanUp()
    {
        foreach (PhotonView view in views)
            if (view)
                UnityEngine.Object.Destroy(view.gameObject);
        views.Clear();
        mRoom = null;
    }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (mRoom == null)
            return false;
        // Only an event sent to All comes back, and only to this client's OnEventCall on the next
        // frame, reported as sent by the local player. With other or missing options nothing is
        // delivered, whereas PUN sends to the other players by default.
        if (options != null && options.Receivers == ReceiverGroup.All)
            pending.Add(() =>
            {
                if (OnEventCall != null)
                    OnEventCall(eventCode, eventContent, player.ID);
            });
        return true;
    }

    /// <summary>Loads the template from Resources; the clone's PhotonView is set before it wakes.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        if (mRoom == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate needs a room: " + prefabName);
            return null;
        }
        avatarPrefab = avatarPrefab ?? prefabName;
        return Spawn(prefabName, position, rotation, player.ID);
    }

    internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int ownerId)
    {
        GameObject template = Resources.Load<GameObject>(prefabName);
        // A template without a PhotonView gets one added here, whereas PUN refuses to instantiate
        // it. Only the root's view gets ids and the group is ignored.
        PhotonView view = template.GetComponent<PhotonView>() ?? template.AddComponent<PhotonView>();
        view.viewID = nextViewId++;
        view.ownerId = ownerId;
        GameObject clone = UnityEngine.Object.Instantiate(template, position, rotation);
        views.Add(clone.GetComponent<PhotonView>());
        return clone;
    }

    /// <summary>The live views of a player, hidden ones included.</summary>
    internal static PhotonView[] ViewsOf(PhotonPlayer owner) { return views.Where(v => v && v.ownerId == owner.ID).ToArray(); }

    internal static PhotonPlayer Join(string name)
    {
        var remote = new PhotonPlayer(nextPlayerId++, name);
        known.Add(remote.ID, remote);
        mRoom.players.Add(remote);
        return remote;
    }

    internal static void Leave(PhotonPlayer remote)
    {
        mRoom.players.Remove(remote);
    }

    /// <summary>A remote player in the room by name.</summary>
    internal static PhotonPlayer Find(string name)
    {
        return mRoom == null ? null : mRoom.players.FirstOrDefault(p => p != player && p.name == name);
    }
    internal static string Avatar { get { return avatarPrefab; } }
}

/// <summary>Remote players for the player (peer join|explode|leave NAME) and the tests.</summary>
public static class SimulatedPeers
{
    /// <summary>Joins the room online; on the next frame the scripts hear of it and its ship appears.</summary>
    public static bool Join(string name)
    {
        if (!PhotonNetwork.inRoom || PhotonNetwork.offlineMode || !PhotonNetwork.room.open
            || PhotonNetwork.room.playerCount >= PhotonNetwork.room.maxPlayers)
            return false;
        PhotonPlayer remote = PhotonNetwork.Join(name);
        PhotonNetwork.Later("OnPhotonPlayerConnected", remote);
        if (PhotonNetwork.Avatar != null)
            PhotonNetwork.Spawn(PhotonNetwork.Avatar, Vector3.zero, Quaternion.identity, remote.ID);
        return true;
    }

    /// <summary>The remote player calls an RPC on its own objects, with their view id.</summary>
    public static bool RPC(string name, string methodName)
    {
        PhotonPlayer remote = PhotonNetwork.Find(name);
        if (remote == null)
            return false;
        foreach (PhotonView view in PhotonNetwork.ViewsOf(remote))
            view.RPC(methodName, PhotonTargets.All, view.viewID);
        return true;
    }

    public static bool Leave(string name)
    {
        PhotonPlayer remote = PhotonNetwork.Find(name);
        if (remote == null)
            return false;
        PhotonNetwork.Leave(remote);
        foreach (PhotonView view in PhotonNetwork.ViewsOf(remote))
            UnityEngine.Object.Destroy(view.gameObject);
        PhotonNetwork.Later("OnPhotonPlayerDisconnected", remote);
        return true;
    }
}
