// Stand-in for the SmartFoxServer 2X client's requests; the in-process SFSServer stand-in reads their fields.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public interface IRequest { }

    public class LoginRequest : IRequest
    {
        internal readonly string userName, zoneName;

        /// <summary>
        /// The password is not kept and the in-process server never checks one; it matches the user
        /// name against a stored session instead, whereas the SmartFoxServer 2X request carries the
        /// password to the server.
        /// </summary>
        public LoginRequest(string userName, string password, string zoneName)
        {
            this.userName = userName; this.zoneName = zoneName;
        }

        public override string ToString() => "LoginRequest zone=" + zoneName;
    }

    public class JoinRoomRequest : IRequest
    {
        internal readonly string name;
        public JoinRoomRequest(string name) { this.name = name; }
        public override string ToString() => "JoinRoomRequest " + name;
    }

    public class LeaveRoomRequest : IRequest
    {
        internal readonly Room room;
        public LeaveRoomRequest(Room room) { this.room = room; }
        public override string ToString() => "LeaveRoomRequest " + room?.Name;
    }

    public class LogoutRequest : IRequest
    {
        public override string ToString() => "LogoutRequest";
    }

    public class ExtensionRequest : IRequest
    {
        internal readonly string cmd;
        internal readonly ISFSObject parameters;
        internal readonly Room room;

        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room)
        {
            cmd = extCmd; this.parameters = parameters; this.room = room;
        }

        public override string ToString() => "ExtensionRequest " + cmd + " " + parameters?.ToJson() + " room=" + room?.Name;
    }

    public class ObjectMessageRequest : IRequest
    {
        internal readonly ISFSObject obj;
        public ObjectMessageRequest(ISFSObject obj) { this.obj = obj; }
        public override string ToString() => "ObjectMessageRequest " + obj?.ToJson();
    }

    public class PublicMessageRequest : IRequest
    {
        internal readonly string message;
        public PublicMessageRequest(string message) { this.message = message; }
        public override string ToString() => "PublicMessageRequest " + message;
    }
}
