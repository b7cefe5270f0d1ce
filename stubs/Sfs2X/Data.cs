// Stand-in for the SmartFoxServer 2X client's data objects (SFSObject backed by a JSON object) and variables.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        int GetInt(string key);
        string GetUtfString(string key);
        void PutInt(string key, int val);
        void PutUtfString(string key, string val);
        string ToJson();
    }

    public class SFSObject : ISFSObject
    {
        readonly JObject o;

        public SFSObject() : this(new JObject()) { }
        internal SFSObject(JObject o) { this.o = o; }

        public static SFSObject NewFromJsonData(string json) => new SFSObject((JObject)Parse(json));

        internal static JToken Parse(string json) =>
            JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None });

        public bool ContainsKey(string key) => o.ContainsKey(key);
        public int GetInt(string key) => (int?)o[key] ?? 0;
        public string GetUtfString(string key) => (string)o[key];
        public void PutInt(string key, int val) => o[key] = val;
        public void PutUtfString(string key, string val) => o[key] = val;
        public string ToJson() => o.ToString(Formatting.None);
    }
}

namespace Sfs2X.Entities.Variables
{
    using Sfs2X.Entities.Data;

    /// <summary>
    /// Here the variables are classes with internal constructors, so game code cannot create them.
    /// In the library, RoomVariable and UserVariable are interfaces implemented by the public
    /// SFSRoomVariable and SFSUserVariable classes.
    /// </summary>
    public abstract class Variable
    {
        internal Variable(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; }
        public ISFSObject GetSFSObjectValue() => Value as ISFSObject;
    }

    public class RoomVariable : Variable
    {
        internal RoomVariable(string name, object value) : base(name, value) { }
    }

    public class UserVariable : Variable
    {
        internal UserVariable(string name, object value) : base(name, value) { }
    }
}
