// Stand-in for the SmartFoxServer 2X client (SmartFox, events): talks to the in-process SFSServer stand-in; events wait for ProcessEvents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Managers;
using Sfs2X.Requests;
using Sfs2X.Server;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        internal BaseEvent(string type, IDictionary prms) { Type = type; Params = prms; }
        public string Type { get; }
        public IDictionary Params { get; }
        public override string ToString() => "[" + Type + "]";
    }

    public static class SFSEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string CONNECTION_RETRY = "connectionRetry";
        public const string CONNECTION_RESUME = "connectionResume";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string OBJECT_MESSAGE = "objectMessage";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
    }
}

namespace Sfs2X
{
    public class SmartFox
    {
        readonly Queue<BaseEvent> events = new Queue<BaseEvent>();
        readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
        readonly Dictionary<object, object> views = new Dictionary<object, object>();
        internal SFSServer server;
        internal SFSServer.SUser me;

        public SmartFox() { RoomManager = new SFSRoomManager(this); }

        public bool IsConnected => server != null;
        public User MySelf => U(me);
        public Room LastJoinedRoom => R(me?.Rooms.LastOrDefault());
        public SFSRoomManager RoomManager { get; }
        public Room GetRoomByName(string name) => RoomManager.GetRoomByName(name);

        public void Connect(string host, int port)
        {
            if (server != null) return;
            // Unlike the library, which opens a socket to the host and port, this only finds an
            // SFSServer started in the same process under that host:port. With none running, it
            // queues a failed CONNECTION event and never touches the network.
            var s = SFSServer.Find(host, port);
            if (s != null) s.Accept(this);
            else Fire(SFSEvent.CONNECTION, "success", false, "errorMessage", "Connection refused: " + host + ":" + port);
        }

        public void Disconnect() => server?.Disconnect(this, "manual");
        public void KillConnection() => server?.Disconnect(this, "unknown");

        public void Send(IRequest request)
        {
            if (server == null) Console.WriteLine("[SFS] not connected, request dropped: " + request);
            else server.Handle(this, request);
        }

        public void AddEventListener(string type, EventListenerDelegate listener) =>
            listeners[type] = listeners.GetValueOrDefault(type) + listener;

        public void RemoveEventListener(string type, EventListenerDelegate listener) =>
            listeners[type] = listeners.GetValueOrDefault(type) - listener;

        public void RemoveAllEventListeners() => listeners.Clear();

        public void ProcessEvents()
        {
            for (int n = events.Count; n > 0 && events.Count > 0; n--)
            {
                BaseEvent e = events.Dequeue();
                listeners.GetValueOrDefault(e.Type)?.Invoke(e);
            }
        }

        internal User U(SFSServer.SUser u) =>
            u == null ? null : (User)(views.TryGetValue(u, out var v) ? v : views[u] = new User(this, u));

        internal Room R(SFSServer.SRoom r) =>
            r == null ? null : (Room)(views.TryGetValue(r, out var v) ? v : views[r] = new Room(this, r));

        internal void Fire(string type, params object[] kv)
        {
            var p = new Hashtable();
            for (int i = 0; i < kv.Length; i += 2)
                p[kv[i]] = kv[i + 1] switch { SFSServer.SUser u => U(u), SFSServer.SRoom r => R(r), var v => v };
            events.Enqueue(new BaseEvent(type, p));
        }
    }
}
