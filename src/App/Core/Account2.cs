using Account;
using App.Menus;
using ProtoBuf;
using Utilities;

namespace App.Core
{
    /// <summary>
    /// A local player: the record FileSystem2 keeps in the players' folder (name, id, versions,
    /// country, session count) plus, once loaded, the player's network account and the handlers.
    /// </summary>
    [ProtoContract]
    public class Account2
    {
        public const uint MaxId = 29999;

        [ProtoMember(1)]
        private string name;

        [ProtoMember(2)]
        private string displayName;

        [ProtoMember(3)]
        private ushort id;

        [ProtoMember(4)]
        public float iH;

        [ProtoMember(5)]
        public float ig;

        [ProtoMember(6)]
        public int ii;

        [ProtoMember(7)]
        public string iI;

        public object ij;
        public NetworkAccount iJ;
        public bool iK;
        public FileSystem2 iG;
        public LoadHandlers Handlers;

        public class LoadHandlers
        {
            public FileSystem2.UserLoadedHandler LoadHandler;
        }

        public Account2()
        {
        }

        public Account2(DisplayProfile profile, LaunchManager launcher, FileSystem2 owner, string name, NetworkAccount account, string displayName, uint id, object extraData)
        {
            this.name = name;
            this.displayName = displayName ?? name;
            iG = owner;
            iJ = account;
            ij = extraData;
            A(id);
        }

        /// <summary>Sets the player id; only 1 to MaxId is accepted.</summary>
        public bool A(uint newId)
        {
            if (newId < 1 || newId > MaxId)
            {
                Log2.LogStep("Bad user id: " + newId);
                return false;
            }
            id = (ushort)newId;
            return true;
        }

        public ushort A() => id;

        public ushort GetId() => id;

        public string GetName(bool display) => display ? displayName ?? name : name;

        public string A(bool display) => GetName(display);

        public string GetDisplayName(bool fallBackToName) => StringUtil.a(displayName) || !fallBackToName ? displayName : name;

        /// <summary>The name the player's files are called by.</summary>
        public string B() => name;

        public string B(string suffix) => iG?.A(name, suffix, false, false);

        public string GetReplayPrefix() => name + "_";

        public NetworkAccount C() => iJ;

        public void b(string countryCode)
        {
            iI = countryCode;
            iG?.A(this, false, false);
        }

        public LaunchManager.DateFormat DateFormat => new LaunchManager.Options(iI).DateFormat;
    }
}
