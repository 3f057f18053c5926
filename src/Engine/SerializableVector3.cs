/*
 * Three floats that protobuf-net can serialize, with implicit conversions to and from the XNA
 * Vector3. Game code can therefore store Vector3 values directly and convert them back without
 * manual copying.
 */
using System.Reflection;

using Microsoft.Xna.Framework;

using ProtoBuf;

namespace Engine
{
    [ProtoContract]
    [Obfuscation(ApplyToMembers = false)]
    public struct SerializableVector3
    {
        /// <summary>
        /// Field numbers 1, 2 and 3 fix the serialized layout. Renumbering them stops data written
        /// with the old numbers from reading back.
        /// </summary>
        [ProtoMember(1)]
        [Obfuscation]
        public float X;
        [ProtoMember(2)]
        [Obfuscation]
        public float Y;
        [ProtoMember(3)]
        [Obfuscation]
        public float Z;

        public SerializableVector3(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }

        // Human readable values.
        public override string ToString()
        {
            return string.Format("[{0}, {1}, {2}]", X, Y, Z);
        }

        public static implicit operator Vector3(SerializableVector3 value)
        {
            return new Vector3(value.X, value.Y, value.Z);
        }

        public static implicit operator SerializableVector3(Vector3 value)
        {
            return new SerializableVector3(value.X, value.Y, value.Z);
        }

        public void SetComponents(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }

        /// <summary>
        /// Exact float comparison of all three components, so tiny rounding differences make the
        /// result false.
        /// </summary>
        public bool IsEqualTo(Vector3 v)
        {
            if (X == v.X && Y == v.Y && Z == v.Z)
            {
                return true;
            }
            return false;
        }
    }
}
