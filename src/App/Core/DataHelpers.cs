/*
 * Static helpers that convert data between the forms the program uses: strings to and from ASCII
 * or UTF-8 bytes, marshalled structs to and from raw bytes, objects to and from protobuf and JSON,
 * 64-bit integers to and from base-36 text, and ints to and from four big-endian bytes. Most
 * methods catch exceptions, log them through Log2 and return null, default, false or zero instead
 * of throwing, so callers must check results. The JSON byte methods are built on the UTF-8
 * methods. Every protobuf method with non-null input first calls RegisterVectorTypes, so the
 * default protobuf model knows the vector types. The class also holds a key-driven ValueAdjuster,
 * reflection-based member copy and compare, a binary-file sniffer, directory helpers and
 * lock-guarded random numbers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using ProtoBuf;
using Utilities;

namespace App.Core
{
    /// <summary>
    /// State below is static and shared by all callers: vectorTypesRegistered and byteArrayCheck
    /// are each set once and then short-circuit later calls, and the single Random instance is
    /// guarded by randomLock.
    /// </summary>
    public static class DataHelpers // Common extensions.
    {
        // Properties

        private static bool vectorTypesRegistered = false; // Have the vector types been registered.
        /// <summary>
        /// Null until IsByteArrayMode first runs; after that it holds that first result for the
        /// life of the process.
        /// </summary>
        private static bool? byteArrayCheck = null; // Cached result of the byte array type check.

        // Constants

        private const String Base36Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        // Types

        public class ValueAdjuster // Value that is adjusted while keys are held.
        {
            // Constructors

            public ValueAdjuster( DisplayProfile profile, float initialValue = 0f, float rate = 60f,
                KeyCode? increaseKey = null, KeyCode? decreaseKey = null, bool invert = false, String label = null ) // Constructor.
            {
                this.profile = profile;
                InitialValue = initialValue;
                Rate = rate;
                IncreaseKey = increaseKey;
                DecreaseKey = decreaseKey;
                Invert = invert;
                Label = label;

                // The value starts at InitialValue; only this constructor reads InitialValue, so
                // changing that field later does not reset the value.
                SetValue (InitialValue);
                // Update is handed to profile.A as a DisplayProfile.UpdateHandler, so profile must
                // be non-null here; nothing else in this class calls Update.
                this.profile.A (new DisplayProfile.UpdateHandler (Update));
            }

            // Properties

            public String Label;
            public float InitialValue;
            public float Rate;
            public KeyCode? IncreaseKey;
            public KeyCode? DecreaseKey;
            public bool Invert;
            /// <summary>
            /// When set, Update does nothing unless profile.aE() is true; RequireStateA does the
            /// same with profile.ae().
            /// </summary>
            public bool RequireStateE;
            public bool RequireStateA;
            /// <summary>
            /// Optional multipliers applied to the step only while profile.aE() (ScaleInStateE) or
            /// profile.ae() (ScaleInStateA) is true; null means no scaling.
            /// </summary>
            public float? ScaleInStateE;
            public float? ScaleInStateA;
            private DisplayProfile profile; // Associated profile.
            /// <summary>
            /// Starts at 0, so the first adjustment can happen at once; it only moves forward after
            /// a change is applied.
            /// </summary>
            private double nextTime; // Time of the next allowed adjustment.
            /// <summary>
            /// Backing store for GetValue and SetValue; no clamping is applied, so the value is
            /// unbounded.
            /// </summary>
            private float value;

            // Methods

            private void Update()
            {
                // Gates are checked in order: time, then the two optional states, then the keys.
                // Failing any gate leaves both the value and nextTime unchanged.
                if (profile.Time >= nextTime) // Check time is up.
                {
                    if (!RequireStateE || profile.aE()) // Check first state.
                    {
                        if (!RequireStateA || profile.ae()) // Check second state.
                        {
                            // With neither key set, the adjuster never changes its value by
                            // itself.
                            if (IncreaseKey != null || DecreaseKey != null) // Adjust value.
                            {
                                float d = 0f;

                                if (IncreaseKey != null && profile.A(IncreaseKey.Value))
                                {
                                    d = Rate;
                                }

                                // Checked after the increase key, so when both keys are held the
                                // decrease wins and d is -Rate.
                                if (DecreaseKey != null && profile.A(DecreaseKey.Value))
                                {
                                    d = -Rate;
                                }

                                // d stays 0 when no key is held, so nothing is applied, logged or
                                // throttled.
                                if (d != 0f)
                                {
                                    // Invert flips the direction only while profile.aE() is true,
                                    // not at all times.
                                    if (Invert && profile.aE())
                                    {
                                        d = -d;
                                    }

                                    // When both states hold, both scales apply and multiply
                                    // together; for example Rate 60 with ScaleInStateE 0.5 and
                                    // ScaleInStateA 2 gives d = 60 before the time step.
                                    if ( ScaleInStateE != null && profile.aE())
                                    {
                                        d *= ScaleInStateE.Value;
                                    }

                                    if ( ScaleInStateA != null && profile.ae())
                                    {
                                        d *= ScaleInStateA.Value;
                                    }

                                    // The step is scaled by profile.DeltaSeconds; for example Rate 60 and DeltaSeconds
                                    // 0.5 change the value by 30.
                                    SetValue( GetValue() + d * profile.DeltaSeconds);

                                    // When StringUtil.a(Label) is true, the new value is written
                                    // as a warning in the same "Label: value" form that ToString
                                    // uses.
                                    if (StringUtil.a (Label))
                                    {
                                        Log2.LogWarn (String.Format ("{0}: {1}", 
                                            Label, GetValue ()));
                                    }

                                    // Limits changes to one per 0.1 of profile.Time after each
                                    // applied step, and key presses in between are ignored. The
                                    // step size comes from the DeltaSeconds of the frame that
                                    // passes the gate, not from the 0.1 that elapsed.
                                    nextTime = profile.Time + 0.1;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// A null Label prints as empty text, because String.Format writes null arguments as
            /// empty.
            /// </summary>
            public override String ToString() // Override.
            {
                return String.Format ("{0}: {1}", Label, GetValue ());
            }
            
            public float GetValue() // Get setting.
            {
                return value;
            }

            private void SetValue(float newValue) // Set setting.
            {
                value = newValue;
            }
        }
        
        /// <summary>
        /// Records one member that differs in CompareMembers: OldValue comes from the object the
        /// method was called on and NewValue from the object passed in.
        /// </summary>
        public class MemberChange
        {
            // Constructors

            public MemberChange (string name, System.Type type,
             object o, object n) // Constructor.
            {
                Name = name;
                MemberType = type;
                OldValue = o;
                NewValue = n;
            }

            // Properties

            public String Name; // Name.
            public System.Type MemberType; // Type.
            public Object OldValue; // Old.
            public Object NewValue; // New.
        }

        /// <summary>
        /// Overlays an int and its four bytes at the same address, so Byte0 is the byte at the
        /// lowest address of Value. Which end of the number that byte holds depends on the
        /// machine's byte order, which IntToBytes and BytesToInt account for.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct IntBytes
        {
            [FieldOffset(0)]
            public int Value;
            [FieldOffset(0)]
            public byte Byte0;
            [FieldOffset(1)]
            public byte Byte1;
            [FieldOffset(2)]
            public byte Byte2;
            [FieldOffset(3)]
            public byte Byte3;

            // Constructors

            public IntBytes(int i) // Constructor.
            {
                // The byte fields share memory with Value, so zeroing them has no lasting effect:
                // Value, written last, decides all four bytes.
                Byte0 = Byte2 = Byte1 = Byte3 = 0;
                Value = i;
            }

            // Methods

            public static implicit operator int(IntBytes ci) // Cast operator.
            {
                return ci.Value;
            }

            public static implicit operator IntBytes(int i) // Cast operator.
            {
                return new IntBytes (i);
            }
        }

        /// <summary>
        /// Bounds for IsBinaryChar, compared as numbers against the char codes that are read.
        /// </summary>
        private static class ControlChars // File types.
        {
            public static char NullChar = '\0';
            public static char Backspace = (char) 8;
            public static char CarriageReturn = (char) 13;
            public static char Substitute = (char) 26;
        }

        // Methods

        public static void CopyMembers<T>(this T target, T source) where T : class // Copies fields and properties from another object.
        {
            // Copies by name between the runtime types of source and target, so the two may be
            // different classes; members found on only one side are skipped. Type.GetFields() and
            // GetProperties() with no flags return public static as well as instance members, so
            // public statics are written too. A null source is logged and nothing is copied.
            if (source == null) // Check.
            {
                Log2.LogNoteD(null);
                return;
            }

            Type t = source.GetType(); // Get types.
            Type u = target.GetType();

            foreach (FieldInfo f in t.GetFields()) // Go through each field.
            {
                FieldInfo g = u.GetField(f.Name);

                // Constants cannot be set, so literal fields are skipped; read-only properties and
                // indexers are skipped in the property loop below.
                if (g != null && (!g.IsLiteral)) // Copy it.
                {
                    // Fields are copied before properties, so a property setter on target runs
                    // after the fields are set and can overwrite what they wrote.
                    g.SetValue(target, f.GetValue(source));
                }
            }

            foreach (PropertyInfo p in t.GetProperties()) // Go through each property.
            {
                if (p.GetIndexParameters().Length > 0) continue; // Skip indexers.

                PropertyInfo q = u.GetProperty(p.Name);

                // The target property must be settable and non-indexed and the source property
                // readable; get-only properties on the target are left untouched.
                if (q != null && q.CanWrite && p.CanRead && q.GetIndexParameters().Length == 0) // Copy it.
                {
                    q.SetValue(target, p.GetValue(source, null), null);
                }
            }
        }

        /// <summary>
        /// Returns null both when other is null and when nothing differs, so null alone does not
        /// mean equal. Otherwise the list holds each differing member, or only the first when
        /// stopAtFirst is set. Fields are checked before properties.
        /// </summary>
        public static List<MemberChange> CompareMembers<T>(this T current, T other, bool stopAtFirst)
         where T : class // Checks equality of public properties and fields.
        {
            if (other == null) // Check.
            {
                Log2.LogNoteD(null);
                return null;
            }

            Type t = current.GetType(); // Get types.
            Type u = other.GetType();

            List<MemberChange> list = new List<MemberChange>();

            foreach (FieldInfo f in t.GetFields()) // Go through each field.
            {
                FieldInfo g = u.GetField(f.Name);

                if (g != null && (!g.IsLiteral)) // Compare it.
                {
                    object ob = g.GetValue(other);
                    object oa = f.GetValue(current);
                    
                    // If exactly one side is null the member differs; if both are null it matches,
                    // since the two references are then equal.
                    if (oa == null || ob == null) // Compare.
                    {
                        if (oa != ob)
                        {
                            list.Add (new MemberChange (f.Name, f.FieldType, oa, ob));

                            if (stopAtFirst) return list;
                            // Field is different.
                        }
                    }
                    else
                    {
                        // Values are compared by their ToString text, so different objects that
                        // print the same count as equal; for example two lists with different
                        // contents that both print only their type name match.
                        if (!( ob.ToString().Equals
                          ( oa.ToString() )))
                        {
                            list.Add (new MemberChange (f.Name, f.FieldType, oa, ob));

                            if (stopAtFirst) return list;
                            // Field is different.
                        }
                    }
                }
            }

            foreach (PropertyInfo p in t.GetProperties()) // Go through each property.
            {
                // Properties are read whether or not they are writable, so computed getters take
                // part in the comparison.
                PropertyInfo q = u.GetProperty(p.Name);

                if (q != null) // Compare it.
                {
                    // Here oa comes from other and ob from current, the reverse of the field loop,
                    // but MemberChange still receives current's value as OldValue.
                    object oa = q.GetValue(other, null);
                    object ob = p.GetValue(current, null);
                    
                    if (ob == null || oa == null) // Compare.
                    {
                        if (ob != oa)
                        {
                            list.Add (new MemberChange (p.Name, p.PropertyType, ob, oa));

                            if (stopAtFirst) return list;
                            // Property is different.
                        }
                    }
                    else
                    {
                        if (!( oa.ToString().Equals
                          ( ob.ToString() )))
                        {
                            list.Add (new MemberChange (p.Name, p.PropertyType, ob, oa));

                            if (stopAtFirst) return list;
                            // Property is different.
                        }
                    }
                }
            }

            if ( list.Count == 0 ) // Done.
                return null;

            return list; // Not equal.
        }

        // Strings

        public static byte[] StringToAsciiBytes(string s, bool addNull = false) // Convert string to bytes using ascii.
        {
            if ( s == null ) // Check string.
            {
                Log2.LogStep ("No string.");
                return null;
            }

            // Encoding.ASCII writes '?' for each character outside the 7-bit range, so non-ASCII
            // text does not round-trip. With addNull the result ends with one zero byte; for
            // example "ab" gives 3 bytes.
            try // Convert.
            {
                if ( addNull ) // Add null character.
                {
                    return Encoding.ASCII.GetBytes (s + "\0");
                }
                else
                {
                    return Encoding.ASCII.GetBytes (s);
                }
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return null;
            }
        }

        public static string AsciiBytesToString(byte[] bytes, bool expectNull = false) // Convert bytes to string using ascii.
        {
            if ( bytes == null ) // Check string.
            {
                Log2.LogStep ("No array.");
                return null;
            }

            try // Convert.
            {
                // Only one trailing zero character is stripped, and zero bytes inside the data
                // stay in the string. If the array is empty or the last character is not zero, the
                // plain overload decodes the whole array as it is, so callers get text either way.
                if ( expectNull ) // Expect null character.
                {
                    string s = Encoding.ASCII.GetString (bytes);

                    if ( s.Length < 1 )
                    {
                        Log2.LogStep ("No end char.");
                        return AsciiBytesToString (bytes);
                    }

                    if ( s[ s.Length -1 ] != '\0' )
                    {
                        Log2.LogStep ("End char is not 0.");
                        return AsciiBytesToString (bytes);
                    }

                    return s.Substring (0, s.Length -1);
                }
                else
                {
                    return Encoding.ASCII.GetString (bytes);
                }
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return null;
            }
        }

        public static string AsciiBytesToStringRange(byte[] bytes, int index, int count, bool expectNull = false) // Convert bytes to string using ascii.
        {
            if ( bytes == null ) // Check string.
            {
                Log2.LogStep ("No array.");
                return null;
            }

            // No bounds check is made first; an index or count outside the array makes GetString
            // throw, and the catch turns that into null.
            try // Convert.
            {
                if ( expectNull ) // Expect null character.
                {
                    // A failed null check below falls back to decoding the range as it is.
                    string s = Encoding.ASCII.GetString (bytes, index, count);

                    if ( s.Length < 1 )
                    {
                        Log2.LogStep ("No end char.");
                        return s;
                    }

                    if ( s[ s.Length -1 ] != '\0' )
                    {
                        Log2.LogStep ("End char is not 0.");
                        return s;
                    }

                    return s.Substring (0, s.Length -1);
                }
                else
                {
                    return Encoding.ASCII.GetString (bytes, index, count);
                }
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return null;
            }
        }

        public static byte[] StringToUtf8Bytes(string s, bool addNull = false) // Convert string to bytes using utf8.
        {
            if ( s == null ) // Check string.
            {
                Log2.LogStep ("No string.");
                return null;
            }

            try // Convert.
            {
                // Encoding.UTF8.GetBytes emits no byte-order mark; with addNull the zero byte
                // follows the text's bytes.
                if ( addNull ) // Add null character.
                {
                    return Encoding.UTF8.GetBytes (s + "\0");
                }
                else
                {
                    return Encoding.UTF8.GetBytes (s);
                }
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return null;
            }
        }

        public static byte[] StringToUtf8BytesWithOffset(string s, int offset, bool addNull = false) // Convert string to bytes using utf8.
        {
            if (s == null) // Check string.
            {
                Log2.LogStep("No string.");
                return null;
            }

            // Offset must be at least 1; ToJsonBytesPadded passes its count through here, so a
            // padding of 0 also yields null there.
            if (offset <= 0) // Check offset.
            {
                Log2.LogNoteD (null);
                return null;
            }

            try // Convert.
            {
                if (addNull) // Add null character.
                {
                    s = s + "\0";
                }

                // The result has offset leading zero bytes before the text; for example "ab" with
                // offset 4 gives 6 bytes, with bytes 4 and 5 holding 'a' and 'b'.
                byte[] ba = new byte[Encoding.UTF8.GetByteCount(s) + offset];

                int i = Encoding.UTF8.GetBytes(s, 0, s.Length, ba, offset);

                // GetBytes returns the count it wrote, which must fill the rest of the array
                // exactly; any mismatch is logged and null returned.
                if (i + offset != ba.Length)
                {
                    Log2.LogStep(String.Format
                     ("Problem getting bytes ({0} + {1} != {2}).",
                     i, offset, ba.Length));
                    return null;
                }

                return ba;
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }
        }

        public static string Utf8BytesToString(byte[] bytes, bool expectNull = false) // Convert bytes to string using utf8.
        {
            if ( bytes == null ) // Check string.
            {
                Log2.LogStep ("No array.");
                return null;
            }

            try // Convert.
            {
                // Same handling as AsciiBytesToString: one trailing zero character is removed,
                // otherwise the plain decode is returned. Invalid UTF-8 sequences become
                // replacement characters rather than causing an exception.
                if ( expectNull ) // Expect null character.
                {
                    string s = Encoding.UTF8.GetString (bytes);

                    if ( s.Length < 1 )
                    {
                        Log2.LogStep ("No end char.");
                        return Utf8BytesToString (bytes);
                    }

                    if ( s[ s.Length -1 ] != '\0' )
                    {
                        Log2.LogStep ("End char is not 0.");
                        return Utf8BytesToString (bytes);
                    }

                    return s.Substring (0, s.Length -1);
                }
                else
                {
                    return Encoding.UTF8.GetString (bytes);
                }
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return null;
            }
        }
        
        public static string Utf8BytesToStringRange(byte[] bytes, int index, int count, bool expectNull = false) // Convert bytes to string using utf8.
        {
            if ( bytes == null ) // Check string.
            {
                Log2.LogStep ("No array.");
                return null;
            }

            // Bounds are checked before decoding; for example a 10-byte array with index 8 and
            // count 4 passes this test but fails the next one, since 12 > 10.
            if ( ( index < 0 ) || ( count > bytes.Length ) ) // Check.
            {
                Log2.LogNoteD (null);
                return null;
            }

            if ( index + count > bytes.Length ) // Check.
            {
                Log2.LogStep ("Data is too small.");
                return null;
            }

            try // Convert.
            {
                if ( expectNull ) // Expect null character.
                {
                    string s = Encoding.UTF8.GetString (bytes, index, count);

                    if ( s.Length < 1 )
                    {
                        Log2.LogStep ("No end char.");
                        // An empty range, like a missing terminator below, gives the range as it
                        // is.
                        return s;
                    }

                    if ( s[ s.Length -1 ] != '\0' )
                    {
                        Log2.LogStep ("End char is not 0.");
                        return Utf8BytesToStringRange (bytes, index, count);
                    }

                    return s.Substring (0, s.Length -1);
                }
                else
                {
                    return Encoding.UTF8.GetString (bytes, index, count);
                }
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return null;
            }
        }

        // Structures

        public static byte[] StructToBytes(object o) // Convert structure to byte array.
        {
            try
            {
                // Marshal.SizeOf uses the marshalled layout, which can differ from the managed
                // one; for example a bool field marshals as 4 bytes by default.
                int i = Marshal.SizeOf (o);
                byte[] b = new byte[i];
                // The structure is laid out in a temporary unmanaged block, copied into the
                // managed array, and the block is then released.
                IntPtr p = Marshal.AllocHGlobal (i);
                // Passing false leaves the fresh block from AllocHGlobal alone before writing.
                Marshal.StructureToPtr (o, p, false);
                Marshal.Copy (p, b, 0, i);
                Marshal.FreeHGlobal (p);
                return b;
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return null;
            }
        }

        public static bool FillStructFromBytes<T>(byte[] b, ref T target, int i = 0) where T : struct // Convert byte array to structure.
        {
            try
            {
                int n = Marshal.SizeOf (target);

                // The bytes from offset i to the end must hold exactly one structure; for example
                // an 8-byte struct read at offset 2 needs a 10-byte array. A null array throws
                // here and is reported as false, and on false target keeps its previous value.
                if ( n != b.Length - i ) // Check sizes.
                {
                    Log2.LogStep (String.Format ("Size of object {0} is not size of array ({1}) (Offset: {2}).", n, b.Length - i, i));
                    return false;
                }

                IntPtr p = Marshal.AllocHGlobal (n);
                Marshal.Copy (b, i, p, n);
                // target.GetType() on a struct gives T itself, so the native bytes become a fresh
                // T that replaces the caller's value.
                target = (T)Marshal.PtrToStructure (p, target.GetType ());
                Marshal.FreeHGlobal (p);
                return true;
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return false;
            }
        }

        public static T BytesToStructChecked<T>(byte[] b, out bool s, int i = 0) where T : struct
         // Convert byte array to structure.
        {
            try
            {
                T result = new T();

                int n = Marshal.SizeOf (result);

                if ( n != b.Length - i ) // Check sizes.
                {
                    Log2.LogStep (String.Format ("Size of object {0} is not size of array ({1}) (Offset: {2}).", n, b.Length - i, i));
                    // The out flag s is true on failure and false on success; both failure paths
                    // return default T.
                    s = true;
                    return new T();
                }

                IntPtr p = Marshal.AllocHGlobal (n);
                Marshal.Copy (b, i, p, n);
                result = (T)Marshal.PtrToStructure (p, result.GetType ());
                Marshal.FreeHGlobal (p);
                s = false;
                return result;
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                s = true;
                return new T();
            }
        }

        /// <summary>
        /// Discards the flag, so a failed read cannot be told apart from a successful read of
        /// default(T).
        /// </summary>
        public static T BytesToStruct<T>(byte[] b, int i = 0) where T : struct // Convert byte array to structure.
        {
            bool s;
            return BytesToStructChecked<T> (b, out s, i);
        }

        public static bool StructsEqual<T>(T first, T second) where T : struct // Check equality of byte representation.
        {
            // Compares marshalled bytes rather than managed fields; if either value fails to
            // marshal, the two count as unequal.
            byte[] ba = StructToBytes (first);
            byte[] bb = StructToBytes (second);

            if ( ( ba == null ) || ( bb == null ) )
            {
                return false;
            }

            if ( ba.Length != bb.Length )
            {
                Log2.LogStep ("Arrays do not have the same length.");
                return false;
            }

            for ( int i = 0; i < ba.Length; i++ ) // Check each byte.
            {
                if ( ba[i] != bb[i] )
                {
                    return false;
                }
            }

            return true; // Are the same.
        }

        public static int? TryGetStructSize(object o) // Get size of structure.
        {
            try
            {
                // Any type that Marshal cannot size makes SizeOf throw, which gives null here.
                return Marshal.SizeOf (o);
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return null;
            }
        }

        public static int GetStructSize(object o) // Get size of structure.
        {
            // A failed size lookup becomes 0.
            int? i = TryGetStructSize (o);

            if ( i == null )
            {
                return 0;
            }

            return (int)i;
        }

        public static bool CheckStructSize(object o, string s, uint u, bool b = true) // Check the size of a structure.
        {
            int? i = TryGetStructSize (o);

            if ( i == null )
            {
                Log2.LogBanner ("Could not get structure size for '" + s + "'.");
                return false;
            }

            // The measured size is compared with the expected size u; for example a 12-byte
            // structure checked against 16 logs a banner naming s and returns false.
            if ( i != u )
            {
                Log2.LogBanner (String.Format ("Size of '{0}' is {1} not {2}", s, i, u));
                return false;
            }

            return true; // Size confirmed.
        }

        // PB

        public static byte[] SerializeProto<T>(T item, bool x = true) where T : new() // Convert a protobuf.Serializer object to bytes.
        {
            // x only controls whether a null item is logged; exceptions are logged in every case.
            if ( item == null ) // Check.
            {
                if ( x )
                {
                    Log2.LogNoteD (null);
                }

                return null;
            }
            
            // Runs before every protobuf operation so the vector types are in the default model
            // before any type that uses them is processed; after the first call it returns at
            // once.
            RegisterVectorTypes ();

            try
            {
                using ( MemoryStream m = new MemoryStream () )
                {
                    // Serializer uses RuntimeTypeModel.Default, the same model that
                    // RegisterVectorTypes configures.
                    Serializer.Serialize (m, item);
                    return m.ToArray ();
                }
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return null;
            }
        }

        public static T DeserializeProto<T>(byte[] b, bool x = true) where T : new() // Read a protobuf.Serializer object from bytes.
        {
            if ( b == null ) // Check.
            {
                if ( x )
                {
                    Log2.LogNoteD (null);
                }

                // On null input or a read error the result is default(T), which is null for
                // reference types.
                return default (T);
            }
            
            RegisterVectorTypes ();

            try
            {
                using ( MemoryStream m = new MemoryStream (b) )
                {
                    return Serializer.Deserialize <T> (m);
                }
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return default (T);
            }
        }

        public static T TryDeserializeProto<T>(byte[] b, out bool s, bool x = true) where T : new() // Read a protobuf.Serializer object from bytes.
        {
            // s becomes true only after Deserialize returns; null input and exceptions both leave
            // it false.
            s = false;

            if ( b == null ) // Check.
            {
                if ( x )
                {
                    Log2.LogNoteD (null);
                }

                return default (T);
            }
            
            RegisterVectorTypes ();

            try
            {
                using ( MemoryStream m = new MemoryStream (b) )
                {
                    T result = Serializer.Deserialize <T> (m);
                    s = true;
                    return result;
                }
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                s = false;
                return default (T);
            }
        }

        public static T DeserializeProtoRange<T>(byte[] b, int i, int c, bool x = true) where T : new() // Read a protobuf.Serializer object from bytes.
        {
            if ( b == null ) // Check.
            {
                if ( x )
                {
                    Log2.LogNoteD (null);
                }

                return default (T);
            }
            
            RegisterVectorTypes ();

            try
            {
                // The stream covers only the c bytes starting at i, so data outside that window is
                // ignored; a window that falls outside the array throws and is reported as
                // default(T).
                using ( MemoryStream m = new MemoryStream (b, i, c) )
                {
                    return Serializer.Deserialize <T> (m);
                }
            }
            catch ( Exception e )
            {
                Log2.LogException (e, null);
                return default (T);
            }
        }

        public static void RegisterVectorTypes() // Sets defaults.
        {
            if (vectorTypesRegistered) return;

            try
            {
                // The handler is attached before the vector types are added. It runs for each type
                // whose default behaviour the model applies afterwards, marking every field
                // required, replacing lists rather than appending to them on read, and allowing
                // null entries.
                ProtoBuf.Meta.RuntimeTypeModel.Default.AfterApplyDefaultBehaviour += (sender, args) =>
                 { foreach (ProtoBuf.Meta.ValueMember member in args.MetaType.GetFields ()) { member.IsRequired = true; member.OverwriteList = true; member.SupportNull = true; } };
                
                // applyDefaultBehaviour is false, so only the named members are serialized, in the
                // order given: X and Y here, then X, Y, Z and X, Y, Z, W below.
                ProtoBuf.Meta.RuntimeTypeModel.Default.Add
                 (typeof (Microsoft.Xna.Framework.Vector2), false).Add
                 ("X", "Y");
                 
                ProtoBuf.Meta.RuntimeTypeModel.Default.Add
                 (typeof (Microsoft.Xna.Framework.Vector3), false).Add
                 ("X", "Y", "Z");
                 
                ProtoBuf.Meta.RuntimeTypeModel.Default.Add
                 (typeof (Microsoft.Xna.Framework.Vector4), false).Add
                 ("X", "Y", "Z", "W");
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
            }

            // Set even after an exception, so a failed registration is not retried.
            vectorTypesRegistered = true;
        }

        // Fields.

        private static readonly Random random =
         new Random ();
        /// <summary>
        /// System.Random is not thread-safe, so every use of random below takes this lock.
        /// </summary>
        private static readonly object randomLock =
         new object ();

        // Binary

        public static byte[] StringToFixedBytes(string n, int l, bool r) // Get fixed length bytes from string.
        {
            try
            {
                // On success the output is l bytes long; unused bytes stay zero, and
                // FixedBytesToString treats zero as the end marker.
                byte[] out_b = new byte[l];
                
                if (n == null)
                {
                    return out_b;
                }

                // Length is measured in chars. With r the string is cut to its first l chars, so
                // "abcdef" with l 4 gives the bytes of "abcd"; without r the result is null.
                if (n.Length > l) // Check length.
                {
                    if (r)
                    {
                        Log2.LogHint("Name too long: " + n + ". Truncating...");
                        n = n.Substring(0, l);
                    }
                    else
                    {
                        Log2.LogStep("Name too long: " + n);
                        return null;
                    }
                }

                byte[] in_b = Encoding.UTF8
                 .GetBytes(n);

                for (int i = 0; i < in_b.Length; i++)
                {
                    out_b[i] = in_b[i];
                }

                // Leave any remaining with null.

                return out_b;
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }
        }

        public static string FixedBytesToString(byte[] b) // Get string from fixed length bytes.
        {
            if (b == null)
            {
                return null;
            }

            try
            {
                string d = Encoding.UTF8
                 .GetString(b, 0, b.Length);

                if (d == null)
                {
                    return null;
                }

                // The text ends at the first zero character, so the trailing padding from
                // StringToFixedBytes is dropped; if there is no zero, the whole decoded array is
                // returned.
                for (int i = 0; i < d.Length; i++)
                {
                    if (d[i] == '\0')
                    {
                        return d.Substring(0, i);
                    }
                }

                return d;
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }
        }

        // JSON

        public static string ToJson<T>(T o) // Serialise an object.
        {
            try
            {
                // Uses Json.NET default settings; a serialization exception gives null.
                return JsonConvert.SerializeObject (o);
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }
        }

        public static T TryFromJson<T>(string text, out bool s, bool verbose = false, bool x = false) // Deserialise a string.
        {
            try
            {
                // Any Json.NET exception, including one for null text, sets s false and returns
                // default(T), and with verbose the whole input text is logged too. The JSON
                // literal null succeeds with s true and a default result.
                T o = JsonConvert.DeserializeObject<T>(text);
                s = true;
                return o;
            }
            catch (Exception e)
            {
                s = false;

                if (verbose) // Verbose
                {
                    Log2.LogBanner("An exception occurred deserialise the following text:");
                    Log2.LogBanner(text);
                    Log2.LogBanner("Exception is:");
                    Log2.LogException(e, null);
                }
                else
                {
                    Log2.LogStep("Deserialisation failed.");
                }

                return default(T);
            }
        }

        public static T FromJson<T>(string text, bool verbose = false, bool x = false) // Deserialise a string.
         where T : class
        {
            T o;
            bool s;

            // verbose is passed on but x is not. Failure returns null, which is also what the JSON
            // literal null produces.
            o = TryFromJson<T> (text, out s, verbose);

            if (!s)
            {
                return null;
            }

            return o;
        }

        // JSON with bytes

        public static byte[] ToJsonBytes<T>(T o) // Serialise to bytes.
        {
            try
            {
                if (o == null)
                {
                    Log2.LogNoteD(null);
                    return null;
                }

                string s = JsonConvert.SerializeObject(o);

                if (s == null)
                {
                    return null;
                }

                // The result is UTF-8 with no terminator; FromJsonBytes reads this form back.
                return StringToUtf8Bytes (s); // Convert.
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }
        }

        public static byte[] ToJsonBytesPadded<T>(T o, int i) // Serialise to bytes.
        {
            try
            {
                if (o == null)
                {
                    Log2.LogNoteD(null);
                    return null;
                }

                string s = JsonConvert.SerializeObject(o);

                if (s == null)
                {
                    return null;
                }

                // i zero bytes are placed before the JSON, and FromJsonBytesOffset with the same i
                // reads the text back. An i below 1 gives null.
                return StringToUtf8BytesWithOffset (s, i); // Convert.
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }
        }

        public static T FromJsonBytes<T>(byte[] b)  // Deserialise from bytes.
         where T : class
        {
            if (b == null)
            {
                Log2.LogNoteD(null);
                return default(T);
            }

            try // To deserialise.
            {
                // The whole array is decoded, so a trailing zero byte, if there is one, stays in
                // the text passed to Json.NET.
                string s = Utf8BytesToString (b);

                if (s == null)
                {
                    return default(T);
                }

                return JsonConvert.DeserializeObject<T>(s);
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return default(T);
            }
        }

        public static T FromJsonBytesOffset<T>(byte[] b, int i)  // Deserialise from bytes.
         where T : class
        {
            if (b == null)
            {
                Log2.LogNoteD(null);
                return default(T);
            }

            if (i < 0)
            {
                Log2.LogNoteD(null);
                return default(T);
            }

            // An offset of 0 means no prefix and takes the plain path. Otherwise the bytes from i
            // to the end are decoded; for example a 20-byte array with i 4 decodes 16 bytes. An i
            // beyond the array end also ends in default(T).
            if (i == 0)
            {
                return FromJsonBytes<T> (b);
            }

            try // To deserialise.
            {
                string s = Utf8BytesToStringRange (b, i, b.Length - i);

                if (s == null)
                {
                    return default(T);
                }

                return JsonConvert.DeserializeObject<T>(s);
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return default(T);
            }
        }

        public static T TryFromJsonBytes<T>(byte[] b, out bool s)  // Deserialise from bytes.
         where T : struct
        {
            if (b == null)
            {
                Log2.LogNoteD(null);
                s = false;
                return default(T);
            }

            try // To deserialise.
            {
                string ns = Utf8BytesToString(b);

                if (ns == null)
                {
                    s = false;
                    return default(T);
                }

                // s is set true before parsing, but a parse exception resets it to false in the
                // catch, so s ends true only when DeserializeObject returns.
                s = true;

                return JsonConvert.DeserializeObject<T>(ns);
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                s = false;
                return default(T);
            }
        }

        public static T TryFromJsonBytesOffset<T>(byte[] b, int i, out bool s)  // Deserialise from bytes.
         where T : struct
        {
            if (b == null)
            {
                Log2.LogNoteD(null);
                s = false;
                return default(T);
            }

            if (i < 0)
            {
                Log2.LogNoteD(null);
                s = false;
                return default(T);
            }

            // Mirrors FromJsonBytesOffset for value types, with s reporting success in place of a
            // null result.
            if (i == 0)
            {
                return TryFromJsonBytes<T> (b, out s);
            }

            try // To deserialise.
            {
                string ns = Utf8BytesToStringRange(b, i, b.Length - i);

                if (ns == null)
                {
                    s = false;
                    return default(T);
                }

                s = true;

                return JsonConvert.DeserializeObject<T>(ns);
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                s = false;
                return default(T);
            }
        }

        // Base 36.

        public static string ToBase36(ulong i) // Convert a 64-bit integer to text using a character set.
        {
            char[] c = Base36Chars.ToCharArray();
            int n = c.Length;
            StringBuilder builder = new StringBuilder();
            ulong v = i;

            // Digits come out least significant first and are inserted at the front, and the
            // do-while gives at least one digit, so 0 becomes "A". For 36 the remainder 0 gives
            // 'A' and then 1 gives 'B', so the text is "BA".
            do
            {
                ulong r = v % ((ulong)n);
                v /= (ulong)n;
                builder.Insert(0, c[r]);
            } while (v != 0);

            return builder.ToString();
        }

        public static ulong? FromBase36(string n) // Convert a string to a 64-bit integer using a character set.
        {
            if (n == null)
            {
                Log2.LogNoteD(null);
                return null;
            }

            // Empty text counts as 0, the same value as "A".
            if (n.Length == 0)
            {
                return 0;
            }

            ulong t = 0;
            int c = Base36Chars.Length;
            ulong p = 1;

            // Reads right to left with p as the place value 1, 36, 36*36 and so on; "BA" gives 0*1
            // + 1*36 = 36, matching ToBase36.
            for (int i = (n.Length - 1); i >= 0; i--)
            {
                int x = Base36Chars.IndexOf(n[i]);

                if (x < 0)
                {
                    Log2.LogStep(String.Format("Invalid char {0} ({1}) in '{2}'.", 
                        n[i], (int) n[i], n));
                    return null;
                }

                t += (p * ((ulong)x));
                p = p * ((ulong)c);
            }

            return t;
        }

        // BitConverter

        public static byte[] IntToBytes(int i)
        {
            // The result is big-endian on any machine. On little-endian hardware Byte0 is the low
            // byte and goes last; on big-endian hardware it is the high byte and goes first. For
            // example 0x01020304 gives {1, 2, 3, 4}.
            IntBytes b = (IntBytes) i;

            if (BitConverter.IsLittleEndian)
            {
                return new byte[]
                {
                    b.Byte3, b.Byte2,
                    b.Byte1, b.Byte0
                };
            }
            else
            {
                return new byte[]
                {
                    b.Byte0, b.Byte1,
                    b.Byte2, b.Byte3
                };
            }
        }

        public static int BytesToInt(byte[] bytes)
        {
            if (bytes == null)
            {
                Log2.LogNoteD(null);
                return 0;
            }

            // Exactly four bytes are read, most significant first, as the inverse of IntToBytes.
            // Null or a wrong length returns 0, the same result as decoding four zero bytes.
            if (bytes.Length != 4)
            {
                Log2.LogStep("Array length is: " + bytes.Length);
                return 0;
            }

            IntBytes i = (IntBytes) 0;

            if (BitConverter.IsLittleEndian)
            {
                i.Byte3 = bytes[0];
                i.Byte2 = bytes[1];
                i.Byte1 = bytes[2];
                i.Byte0 = bytes[3];
            }
            else
            {
                i.Byte0 = bytes[0];
                i.Byte1 = bytes[1];
                i.Byte2 = bytes[2];
                i.Byte3 = bytes[3];
            }

            return i.Value;
        }

        // Files

        public static bool IsBinaryFile(string s) // Check whether a file is binary.
        {
            try
            {
                // An empty file counts as text, while any failure, such as a missing file, is
                // reported as binary.
                if (new FileInfo(s).Length == 0) // Empty.
                {
                    return false;
                }

                // FileShare.ReadWrite lets the file be checked while another process has it open
                // for writing.
                using (FileStream file = new FileStream
                 (s, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader reader =
                     new StreamReader (file))
                    {
                        long i = 0;
                        int c;

                        // Only the first 1000 decoded characters are examined. StreamReader
                        // decodes as UTF-8 unless a byte-order mark says otherwise, so c is a char
                        // code, not a raw byte.
                        while ((c = reader.Read
                         ()) != (-1) && i < 1000)
                        {
                            if (IsBinaryChar(c))
                            {
                                return true;
                            }

                            i++;
                        }
                    }
                }

                return false; // Not binary.
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return true;
            }
        }

        private static bool IsBinaryChar(int c) // Check a char should be binary.
        {
            // Codes 1 to 7 and 14 to 25 count as binary. Zero, backspace, tab, line feed, vertical
            // tab, form feed, carriage return, 26 and every code from 27 up do not.
            return (c > ControlChars.NullChar && c < ControlChars.Backspace) ||
             (c > ControlChars.CarriageReturn && c < ControlChars.Substitute);
        }

        // Directories

        public static string GetCurrentDirectory() // Get the current directory.
        {
            try
            {
                // The process working directory is passed through FontPathResolver.B before it is
                // returned; SetCurrentDirectory compares against this result.
                return FontPathResolver.B (Directory.GetCurrentDirectory ());
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }
        }

        public static bool SetCurrentDirectory(string d) // Set the current directory.
        {
            // A call for which StringUtil.A(d) holds is rejected before the directory is touched.
            if (StringUtil.A(d)) // Check.
            {
                Log2.LogNoteD(null);
                return false;
            }

            try
            {
                Directory.SetCurrentDirectory(d);

                // After setting, the directory is read back through GetCurrentDirectory and
                // checked against d with StringUtil.A. A mismatch returns false even though the
                // directory may already have changed.
                if (!StringUtil.A(d, GetCurrentDirectory())) // Check.
                {
                    Log2.LogStep("Current directory was not changed.");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return false;
            }
        }

        public static bool IsByteArrayMode(bool verbose) // Check the name of the byte array type (cached).
        {
            // The first call decides the result for the whole process; verbose has an effect only
            // on that first call.
            if (byteArrayCheck != null) return (bool) byteArrayCheck;

            try
            {
                // The result is false when StringUtil.A holds for the name of ByteArrays and the
                // literal "ByteArrays"; it is true otherwise or if the check throws.
                if (StringUtil.A(typeof (ByteArrays).Name, "ByteArrays"))
                {
                    if (verbose) Log2.LogBanner("OBF");
                    byteArrayCheck = false;
                    return false;
                }

                byteArrayCheck = true;
                return true;
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                byteArrayCheck = true;
                return true;
            }
        }

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over this method. The log names the static
        /// type T, because o is null there. For non-nullable value types the check always passes.
        /// </summary>
        [DebuggerStepThrough]
        public static bool RequireNonNull<T>(T o) // Check if not null.
        {
            if (o == null)
            {
                Log2.LogStep(String.Format("Does not exist ({0})."
                 , typeof(T)));
                return false;
            }

            return true;
        }

        // Random

        public static int RandomRange(int l, int h) // Generate a random integer from within a range.
        {
            // h is exclusive, as with Random.Next(min, max), so RandomRange(2, 5) gives 2, 3 or 4.
            // Negative bounds or h <= l are logged and return l without drawing.
            if (l < 0 || h < 0 || h <= l)
            {
                Log2.LogNoteD(null);
                return l;
            }

            lock (randomLock)
            {
                return random.Next(l, h);
            }
        }

        public static int RandomBelow(int u) // Generate a zero or positive integer up to maximum.
        {
            // u itself is excluded, and a u of 0 returns 0 from Random.Next.
            if (u < 0)
            {
                Log2.LogNoteD(null);
                return 0;
            }

            lock (randomLock)
            {
                return random.Next(u);
            }
        }

        public static int RandomNext() // Generate a random zero or positive integer.
        {
            // Returns from 0 up to but not including int.MaxValue.
            lock (randomLock)
            {
                return random.Next();
            }
        }

        public static bool RandomBool() // Generate a random integer and take parity.
        {
            lock (randomLock)
            {
                // Next(2) yields 0 or 1, so true and false are about equally likely.
                return random.Next(2) == 1;
            }
        }

        public static bool RandomChance(int l) // Generate chance from integer.
        {
            if (l < 1)
            {
                return false;
            }

            // Returns true unless the draw is a multiple of l + 1, so about l calls in every l + 1
            // succeed. For example l 3 leaves remainders 0 to 3 and fails only on 0, roughly one
            // call in four. An l below 1 never succeeds.
            if ((RandomNext() % (l + 1)) > 0)
            {
                return true;
            }

            return false;
        }
    }
}
