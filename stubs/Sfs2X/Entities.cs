// Stand-in for the SmartFoxServer 2X client's Room and User: one client's views of the in-process server's state.
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Variables;
using Sfs2X.Server;

namespace Sfs2X.Entities
{
    public class Room
    {
        readonly SmartFox sfs;
        internal readonly SFSServer.SRoom r;

        internal Room(SmartFox sfs, SFSServer.SRoom r) { this.sfs = sfs; this.r = r; }

        public int Id => r.Id;
        public string Name => r.Name;
        public List<User> UserList => r.Users.Select(sfs.U).ToList();
        public RoomVariable GetVariable(string name) => r.Vars.GetValueOrDefault(name);
        public override string ToString() => "[Room: " + Name + ", Id: " + Id + "]";
    }

    public class User
    {
        readonly SmartFox sfs;
        internal readonly SFSServer.SUser u;

        internal User(SmartFox sfs, SFSServer.SUser u) { this.sfs = sfs; this.u = u; }

        public string Name => u.Name;
        public bool IsItMe => sfs.me == u;
        public UserVariable GetVariable(string name) => u.Vars.GetValueOrDefault(name);
        public bool IsJoinedInRoom(Room room) => room != null && u.Rooms.Contains(room.r);
    }
}

namespace Sfs2X.Entities.Managers
{
    public class SFSRoomManager
    {
        readonly SmartFox sfs;

        internal SFSRoomManager(SmartFox sfs) { this.sfs = sfs; }

        /// <summary>
        /// Only rooms this user has joined are found, unlike the library's room manager, which also
        /// holds unjoined rooms of subscribed groups.
        /// </summary>
        public Room GetRoomByName(string name) => sfs.R(sfs.me?.Rooms.Find(r => r.Name == name));
        public bool ContainsRoom(int id) => sfs.me != null && sfs.me.Rooms.Exists(r => r.Id == id);
    }
}
