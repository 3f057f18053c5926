using System;
using ProtoBuf;
using Utilities;
#pragma warning disable 1591	// Disable missing XML comment warning.

namespace App.Core
{
    public static class ProgramRegistry
    {
        /// <summary>The 'version number' of the stream format design.</summary>
        public const ushort ProtocolVersion = 100;

        /// <summary>Port this program instance will listen on - for communications</summary>
        public const Int32 Port = 8120;

        public const string EncryptionTag = "NewtorkEncV100";

        internal const int MaxProgramId = 10;
        private static bool initialised;
        private static ProgramRegistry.ProgramData current;

        /// <summary>Convert program id to string.</summary>
        public static string GetProgramName(ProgramRegistry.ProgramId id)
        {
            switch (id)
            {
                case ProgramRegistry.ProgramId.Hearts: return "Hearts";
                case ProgramRegistry.ProgramId.Cribbage: return "Cribbage";
                case ProgramRegistry.ProgramId.MpSystemTest: return "MpSystemTest";
                default:
                    Log2.LogStep("Not supported: " + id.ToString());
                    return "UnknownProgram";
            }
        }

        /// <summary>Convert string to program id.</summary>
        public static ProgramRegistry.ProgramId ParseProgram(string text)
        {
            if (StringUtil.A(text))
            {
                Log2.LogNoteD(null);
                return ProgramRegistry.ProgramId.None;
            }

            if (StringUtil.A(text, "Hearts"))
            {
                return ProgramRegistry.ProgramId.Hearts;
            }

            if (StringUtil.A(text, "Cribbage"))
            {
                return ProgramRegistry.ProgramId.Cribbage;
            }

            if (StringUtil.A(text, "MpSystemTest"))
            {
                return ProgramRegistry.ProgramId.MpSystemTest;
            }

            Log2.LogStep("Unsupported: " + text);
            return ProgramRegistry.ProgramId.None;
        }

        public static ProgramRegistry.ProgramCodes GetProgramCodes(ProgramRegistry.ProgramData data)
        {
            if (data == null)
            {
                Log2.LogStep("No program data.");
                return null;
            }
            
            switch (data.Id)
            {
                case ProgramRegistry.ProgramId.Hearts: return new ProgramCodes('h', 'H');
                case ProgramRegistry.ProgramId.Cribbage: return new ProgramCodes('c', 'C');
                case ProgramRegistry.ProgramId.MpSystemTest: return new ProgramCodes('z', 'Z');
                default:
                    Log2.LogStep("Unexpected program: " + data.Id.ToString());
                    return null;
            }
        }

        public static void MarkInitialised()
        {
            ProgramRegistry.initialised = true;
        }

        /// <summary>Set the program ID and version.</summary>
        public static void Register(ProgramRegistry.ProgramId id, float version)
        {
            if(id == ProgramRegistry.ProgramId.None)
            {
                Log2.LogStep("Bad program id.");
                return;
            }

            if(version <= 0.0f)
            {
                Log2.LogStep("Bad version.");
                return;
            }

            if (ProgramRegistry.current != null)
            {
                if (ProgramRegistry.current.Id != id)
                {
                    Log2.LogCritical("Id was set previously to: " + ProgramRegistry.current.Id.ToString());
                }

                if (ProgramRegistry.current.Version != version)
                {
                    Log2.LogCritical("Version was set previously to: " + ProgramRegistry.current.Version.ToString());
                }
            }

            ProgramRegistry.current = new ProgramData()
            {
                Id = id,
                Version = version,
                Layout = (byte)DeviceDetector.GetDeviceChar(false, false, false, false),
                Revision = ProgramRegistry.ProtocolVersion,
            };
        }

        internal static ProgramRegistry.ProgramData GetCurrent()
        {
            if(ProgramRegistry.current == null && !ProgramRegistry.initialised)
            {
                Log2.LogNoteR(null);
            }

            return ProgramRegistry.current;
        }

        public static bool ValidateProgram(ProgramRegistry.ProgramData data, out string error, out ushort? streamVersion)
        {
            streamVersion = null;

            if (data == null)
            {
                error = "No program data.";
                return false;
            }

            if ((sbyte)data.Id == (sbyte)ProgramRegistry.ProgramId.None)
            {
                error = "Unknown program id.";
                return false;
            }

            if (data.Id < ProgramRegistry.ProgramId.None || (int)data.Id >= ProgramRegistry.MaxProgramId)
            {
                error = "Bad program id.";
                return false;
            }

            if(data.Version <= 0.0f)
            {
                error = "Bad program version.";
                return false;
            }

            if (data.Revision != ProgramRegistry.ProtocolVersion)
            {
                Log2.LogCritical(string.Format("Version is {0} not {1}.", data.Revision, ProgramRegistry.ProtocolVersion));
                streamVersion = data.Revision;
                error = null;
                return false;
            }

            error = null;
            return true;
        }

        /// <summary>Just to hold two chars.</summary>
        [ProtoContract]
        public class ProgramCodes
        {
            [ProtoMember(1)]
            public char PrimaryCode;
            [ProtoMember(2)]
            public char SecondaryCode;

            public ProgramCodes(char inA, char inB)
            {
                this.PrimaryCode = inA;
                this.SecondaryCode = inB;
            }

            public override string ToString()
            {
                return PrimaryCode.ToString() + ", " + SecondaryCode.ToString();
            }
        }

        [ProtoContract]
        public class ProgramData
        {
            /// <summary>Program id.</summary>
            [ProtoMember(1)]
            public ProgramRegistry.ProgramId Id;
            /// <summary>Program version number.</summary>
            [ProtoMember(2)]
            public float Version;
            [ProtoMember(3)]
            public byte Layout;
            /// <summary>Stream format version.</summary>
            [ProtoMember(4)]
            public ushort Revision;

            public bool IsValid()
            {
                if (this.Id < ProgramRegistry.ProgramId.None || (int)this.Id >= ProgramRegistry.MaxProgramId)
                {
                    Log2.LogStep("Bad ProgramId: " + ((sbyte)this.Id).ToString());
                    return false;
                }
                return true;
            }

            public override string ToString()
            {
                return
                    "P: " + this.Id.ToString() +
                    ", V: " + this.Version.ToString() +
                    ", PL:" + ((char)this.Layout).ToString() +
                    ", SV: " + this.Revision.ToString();
            }
        }

        public enum ProgramId : sbyte
        {
            /// <remarks>Value must be zero as default instance should be zero.</remarks>
            None = 0,

            /// <remarks>Hearts. Ident = "Hearts".</remarks>
            Hearts = 1,

            Cribbage,

            MpSystemTest = 9,
        }
    }
}
