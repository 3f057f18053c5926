/*
 * A pair of floats that protobuf-net can serialize, with implicit conversions to and from the XNA
 * Vector2. Game code can therefore pass Vector2 values straight in and read them straight back.
 */
using System.Reflection;

using Microsoft.Xna.Framework;

using ProtoBuf;

namespace Engine
{
    [ProtoContract]
    [Obfuscation(ApplyToMembers = false)]
    public struct SerializableVector2
    {
        /// <summary>
        /// Field numbers 1 and 2 define the serialized layout. Changing them stops data written
        /// with the old numbers from reading back.
        /// </summary>
        [ProtoMember(1)]
        [Obfuscation]
        public float X;
        [ProtoMember(2)]
        [Obfuscation]
        public float Y;

        public SerializableVector2(float x, float y)
        {
            X = x; Y = y;
        }

        // Human readable values.
        public override string ToString()
        {
            return string.Format("[{0}, {1}]", X, Y);
        }

        public static implicit operator Vector2(SerializableVector2 value)
        {
            return new Vector2(value.X, value.Y);
        }

        public static implicit operator SerializableVector2(Vector2 value)
        {
            return new SerializableVector2(value.X, value.Y);
        }

        public void SetComponents(float x, float y)
        {
            X = x; Y = y;
        }

        /// <summary>
        /// Compares exact float values, so results that differ only in the last bit count as
        /// unequal.
        /// </summary>
        public bool IsEqualTo(Vector2 v)
        {
            if (X == v.X && Y == v.Y)
            {
                return true;
            }
            return false;
        }
    }
}
