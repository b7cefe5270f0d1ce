// Stand-in for the SmartFoxServer 2X game server: in-process zone of rooms and users; game rules are not rebuilt, the host or test answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;

namespace Sfs2X.Server
{
    public class SFSServer
    {
        public record Request(string Cmd, string Params, string Room);

        internal class SUser
        {
            public string Name, Session;
            public SmartFox Client;
            public readonly Dictionary<string, UserVariable> Vars = new Dictionary<string, UserVariable>();
            public readonly List<SRoom> Rooms = new List<SRoom>();
        }

        internal class SRoom
        {
            public int Id;
            public string Name;
            public readonly Dictionary<string, RoomVariable> Vars = new Dictionary<string, RoomVariable>();
            public readonly List<SUser> Users = new List<SUser>();
        }

        static readonly Dictionary<string, SFSServer> running = new Dictionary<string, SFSServer>();
        readonly Dictionary<string, SUser> users = new Dictionary<string, SUser>();
        readonly Dictionary<string, SRoom> rooms = new Dictionary<string, SRoom>();
        readonly List<SmartFox> clients = new List<SmartFox>();
        readonly string key;
        string zone;
        int lastId;

        public SFSServer(string host, int port) { key = host + ":" + port; }

        public List<Request> Requests { get; } = new List<Request>();
        public Action<string> Log;

        public void Start() => running.Add(key, this);

        public void Stop()
        {
            if (running.GetValueOrDefault(key) == this) running.Remove(key);
            foreach (var c in clients.ToList()) Disconnect(c, "unknown");
        }

        public static SFSServer Find(string host, int port) => running.GetValueOrDefault(host + ":" + port);

        public void LoadJson(string json)
        {
            var j = (JObject)SFSObject.Parse(json);
            zone = (string)j["zone"];
            foreach (var u in j["users"] ?? new JArray())
            {
                var su = UserOf((string)u["name"], true);
                su.Session = (string)u["session"];
                foreach (var p in Vars(u)) su.Vars[p.Name] = new UserVariable(p.Name, ToValue(p.Value));
            }
            foreach (var r in j["rooms"] ?? new JArray())
            {
                var sr = RoomOf((string)r["name"], true);
                foreach (var p in Vars(r)) sr.Vars[p.Name] = new RoomVariable(p.Name, ToValue(p.Value));
                foreach (var n in r["users"] ?? new JArray()) Join(sr, UserOf((string)n, true));
            }
        }

        public void SetRoomVariable(string room, string name, object value)
        {
            var r = RoomOf(room);
            var v = ToValue(value);
            if (v == null) r.Vars.Remove(name); else r.Vars[name] = new RoomVariable(name, v);
            foreach (var u in r.Users) Send(u, SFSEvent.ROOM_VARIABLES_UPDATE, "room", r, "changedVars", new List<string> { name });
        }

        public void SetUserVariable(string user, string name, object value)
        {
            var u = UserOf(user);
            var v = ToValue(value);
            if (v == null) u.Vars.Remove(name); else u.Vars[name] = new UserVariable(name, v);
            foreach (var o in u.Rooms.SelectMany(r => r.Users).Append(u).Distinct())
                Send(o, SFSEvent.USER_VARIABLES_UPDATE, "user", u, "changedVars", new List<string> { name });
        }

        public void SendExtension(string user, string cmd, string json) =>
            Send(UserOf(user), SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", SFSObject.NewFromJsonData(json ?? "{}"));

        public void PutInRoom(string roomName, params string[] names)
        {
            var r = RoomOf(roomName, true);
            foreach (var n in names) Join(r, UserOf(n));
        }

        public void SendObjectMessage(string fromUser, string room, string json) =>
            ObjectMessage(UserOf(fromUser), RoomOf(room), SFSObject.NewFromJsonData(json));

        public void SendPublicMessage(string fromUser, string room, string text) => PublicMessage(UserOf(fromUser), RoomOf(room), text);

        public void Drop(string user)
        {
            var u = UserOf(user);
            if (u.Client != null) Disconnect(u.Client, "unknown"); else Logout(u);
        }

        internal void Accept(SmartFox c)
        {
            clients.Add(c);
            c.server = this;
            c.Fire(SFSEvent.CONNECTION, "success", true);
        }

        internal void Disconnect(SmartFox c, string reason)
        {
            clients.Remove(c);
            if (c.me != null) Logout(c.me);
            c.server = null;
            c.Fire(SFSEvent.CONNECTION_LOST, "reason", reason);
        }

        internal void Handle(SmartFox c, IRequest req)
        {
            var me = c.me;
            Log?.Invoke((me?.Name ?? "(guest)") + " > " + req);
            if (req is LoginRequest login) Login(c, login);
            else if (me == null) Log?.Invoke("not logged in: request ignored");
            else if (req is JoinRoomRequest j)
            {
                // Here a user stays in every room joined, while a join with the SmartFoxServer 2X
                // client's default settings leaves the last joined room.
                var r = rooms.GetValueOrDefault(j.name);
                if (r == null) c.Fire(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", "Room not found: " + j.name, "errorCode", (short)19);
                else if (r.Users.Contains(me)) c.Fire(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", "Already joined in " + r.Name, "errorCode", (short)21);
                else Join(r, me);
            }
            else if (req is LeaveRoomRequest l)
            {
                var r = l.room?.r;
                if (r != null && r.Users.Contains(me)) Leave(me, r, true);
            }
            else if (req is LogoutRequest) Logout(me);
            else if (req is ExtensionRequest x)
            {
                // No server-side extension runs: the request is only recorded in Requests, and any
                // reply comes from a later SendExtension call, whereas SmartFoxServer 2X hands the
                // command to the zone or room extension.
                var q = new Request(x.cmd, x.parameters?.ToJson() ?? "{}", x.room?.Name);
                Requests.Add(q);
            }
            else if (req is ObjectMessageRequest o && me.Rooms.Count > 0) ObjectMessage(me, me.Rooms.Last(), o.obj);
            else if (req is PublicMessageRequest p && me.Rooms.Count > 0) PublicMessage(me, me.Rooms.Last(), p.message);
        }

        void Login(SmartFox c, LoginRequest l)
        {
            var u = users.Values.FirstOrDefault(x => !string.IsNullOrEmpty(x.Session) && x.Session == l.userName);
            var (code, error) = c.me != null || u?.Client != null ? (6, "User already logged in")
                : zone != null && l.zoneName != null && l.zoneName != zone ? (1, "Zone not found: " + l.zoneName)
                : u == null ? (2, "Unknown session") : (0, null);
            if (error != null)
            {
                c.Fire(SFSEvent.LOGIN_ERROR, "errorMessage", error, "errorCode", (short)code);
                return;
            }
            u.Client = c;
            c.me = u;
            c.Fire(SFSEvent.LOGIN, "user", u);
        }

        void Join(SRoom r, SUser u)
        {
            if (!r.Users.Contains(u))
            {
                foreach (var o in r.Users) Send(o, SFSEvent.USER_ENTER_ROOM, "user", u, "room", r);
                r.Users.Add(u);
            }
            u.Rooms.Remove(r);
            u.Rooms.Add(r);
            Send(u, SFSEvent.ROOM_JOIN, "room", r);
        }

        void Leave(SUser u, SRoom r, bool toSelf)
        {
            foreach (var o in r.Users) if (toSelf || o != u) Send(o, SFSEvent.USER_EXIT_ROOM, "user", u, "room", r);
            r.Users.Remove(u);
            u.Rooms.Remove(r);
        }

        /// <summary>
        /// The client gets no LOGOUT event from this, unlike SmartFoxServer 2X, whose client raises
        /// LOGOUT once a logout request succeeds.
        /// </summary>
        void Logout(SUser u)
        {
            foreach (var r in u.Rooms.ToList()) Leave(u, r, false);
            if (u.Client != null) u.Client.me = null;
            u.Client = null;
        }

        void ObjectMessage(SUser from, SRoom r, ISFSObject obj)
        {
            foreach (var u in r.Users)
                if (u != from) Send(u, SFSEvent.OBJECT_MESSAGE, "sender", from, "message", SFSObject.NewFromJsonData(obj.ToJson()), "room", r);
        }

        void PublicMessage(SUser from, SRoom r, string text)
        {
            foreach (var u in r.Users) Send(u, SFSEvent.PUBLIC_MESSAGE, "sender", from, "message", text, "room", r);
        }

        static void Send(SUser u, string type, params object[] kv) => u.Client?.Fire(type, kv);

        SRoom RoomOf(string name, bool add = false)
        {
            if (!rooms.TryGetValue(name, out var r) && add) rooms[name] = r = new SRoom { Id = ++lastId, Name = name };
            return r ?? throw new ArgumentException("No room " + name);
        }

        SUser UserOf(string name, bool add = false)
        {
            if (!users.TryGetValue(name, out var u) && add) users[name] = u = new SUser { Name = name };
            return u ?? throw new ArgumentException("No user " + name);
        }

        static IEnumerable<JProperty> Vars(JToken t) => (t["variables"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>();

        static object ToValue(object v)
        {
            if (v is string s)
                try { v = SFSObject.Parse(s); }
                catch (JsonReaderException) { return s; }
            return v switch
            {
                JObject o => new SFSObject(o),
                JValue { Type: JTokenType.Integer } n => (long)n >= int.MinValue && (long)n <= int.MaxValue ? (object)(int)n : (long)n,
                JValue n => n.Value,
                JToken t => throw new ArgumentException("Unsupported variable value: " + t),
                _ => v
            };
        }
    }
}
