using System;
using System.Collections.Generic;

namespace QuataNex.Common.Protocols.E120
{
    public class RdmUid : IComparable<RdmUid>
    {
        static Random rnd = new Random();
        byte[] UID;
        /// <summary>
        /// This is null until the first MoveDownTree. After that, it is shared with the other
        /// boundary of the same search.
        /// </summary>
        RdmSearchTreeRoute PreviousValues;

        #region Class Methods
        #region Public

        /// <summary>
        /// true if the device part of the UID is the broadcast value 0xffffffff, false otherwise
        /// </summary>
        public bool IsBroadcast
        {
            get
            {
                // Only the device part is checked, so any manufacturer code can be broadcast.
                return UID[2] == 0xff && UID[3] == 0xff && UID[4] == 0xff && UID[5] == 0xff;
            }
        }

        /// <summary>
        /// true if the UID is empty 0x000:0x00000000, false otherwise
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // The whole 48-bit value must be zero. A dynamic UID with a zero device part is
                // not empty.
                return GetValue() == 0;
            } 
        }

        /// <summary>
        /// True if the UID is a dynamic UID (contained in a Device Info Response), false otherwise
        /// </summary>
        public bool IsDynamic
        {
            get
            {
                // The dynamic flag is the top bit of byte 0.
                return (UID[0] & 0x80) == 0x80;
            }
        }

        /// <summary>
        /// True if the UID is valid for a dynamic UID assignment request, false otherwise
        /// </summary>
        public bool IsDynamicRequest
        {
            get
            {
                return (UID[0] & 0x80) == 0x80 && UID[2] == 0 && UID[3] == 0 && UID[4] == 0 && UID[5] == 0;
            }
        }

        /// <summary>
        /// The manufactuere code with all the bits as-is
        /// </summary>
        public ushort RawManufacturerCode
        {
            get
            {
                return (ushort)((UID[0] << 8) + UID[1]);
            }
        }

        /// <summary>
        /// The Manufacture code with the top bit removed as specified in e120
        /// </summary>
        public ushort ManufacturerCode
        {
            get
            {
                // The top bit is cleared. For example, a raw code of 0x9002 gives 0x1002.
                return  (ushort)(((UID[0] << 8) + UID[1]) & 0x7fff);
            }
        }
        #endregion
        #region Constructors / Destructors (+ Related Internal Methods)

        /// <summary>
        /// Treated as an empty UID. 0x0000:0x000000000
        /// </summary>
        public RdmUid()
        {
            SetValue(0);
        }

        /// <summary>
        /// Constructs the UID from values contained within an IBuffer
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        public RdmUid(IBuffer buffer, uint offset)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException();
            }

            if (offset + 6 > buffer.Length)
            {
                throw new IndexOutOfRangeException();
            }

            // The bytes are copied, so later changes to the buffer do not affect this UID.
            UID = new byte[6];

            for (byte i = 0; i < 6; ++i)
            {
                UID[i] = buffer[offset + i];
            }
        }

        /// <summary>
        /// Constructs the UID with an array of bytes in network order where:
        /// 
        /// E120 UID
        /// aaaa:bbbbbbbb
        /// 
        /// aaaa     = buffer[0]  <<8  | buffer[1]
        /// bbbbbbbb = buffer[2]  <<24 | buffer[3] << 16 | buffer[4] << 8 | buffer[5]
        /// </summary>
        /// <param name="buffer">Array of bytes to copy into the UID</param>
        public RdmUid(params byte[] buffer)
        {
            if (buffer == null)
            {
                SetValue(0);
                return;
            }

            if (buffer.Length != 6)
            {
                throw new ArgumentNullException();
            }

            // The caller's array is kept, not copied. Later writes to it change this UID.
            this.UID = buffer;
        }

        /// <summary>
        /// Constructor that creates a UID with a random device id
        /// </summary>
        /// <param name="manufacturerId">16bit unsigned int for a manufacturer</param>
        /// <param name="dynamic">true to mark the UID as dynamic</param>
        public RdmUid(ushort manufacturerId, bool dynamic = true)
        {
            UID = new byte[6];
            rnd.NextBytes(UID);

            // All six bytes are drawn again until the last one is neither 0x00 nor 0xFF. As a
            // result, the device part is never all zeros or the broadcast value.
            while (UID[5] == 0 || UID[5] == 255)
            {
                rnd.NextBytes(UID);
            }

            if (dynamic)
            {
                UID[0] = (byte)((manufacturerId >> 8) | 0x80);
            }
            else
            {
                // A manufacturerId that already has its top bit set still yields a dynamic UID
                // here.
                UID[0] = (byte)((manufacturerId >> 8));
            }
            UID[1] = (byte)(manufacturerId & 0xff);
        }

        /// <summary>
        /// RdmUid constructor for a UID with a given 32bit device id
        /// </summary>
        /// <param name="manufacturerId">16bit unsigned int for a manufacturer</param>
        /// <param name="deviceID">32bit unsigned int the device id of the device. (The last 4 bytes of the UID)</param>
        public RdmUid(ushort manufacturerId, uint deviceID)
        {
            // The manufacturer bytes are used as given, and the dynamic bit is neither set nor
            // cleared.
            UID = new byte[6]{
                (byte)(manufacturerId >> 8),
                (byte)(manufacturerId & 0xff),
                (byte)((deviceID & 0xff000000) >> 24),
                (byte)((deviceID & 0x00ff0000) >> 16),
                (byte)((deviceID & 0x0000ff00) >> 8),
                (byte)(deviceID & 0x000000ff)
            };
        }

        /// <summary>
        /// RdmUid constructor from a numeric value
        /// </summary>
        /// <param name="uid">UInt64 value of the UID</param>
        public RdmUid(UInt64 uid)
        {
            SetValue(uid);
        }
        #endregion
        #region Operators

        /// <summary>
        /// Compares the UIDs to see if they are the same.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            RdmUid uid = obj as RdmUid;
            if (uid != null)
            {
                // All six bytes are compared, including the dynamic bit. For example,
                // 9002:00000001 and 1002:00000001 are not equal.
                for (byte i = 0; i < 6; ++i)
                {
                    if (uid[i] != this[i])
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// GetHashCode implementation. Returns the hash of the UID's numeric value.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // This matches Equals, because the 48-bit value maps one-to-one to the six bytes.
            return GetValue().GetHashCode();
        }

        /// <summary>
        /// Returns the string of this RDM UID: MMMM:AAAAAAAA
        /// <example>
        /// 1002:12321071 == 1002:12321071
        /// </example>
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each byte is written as two upper-case hex digits, so the result is always 13
            // characters.
            return String.Format("{0:X2}{1:X2}:{2:X2}{3:X2}{4:X2}{5:X2}", UID[0], UID[1], UID[2], UID[3], UID[4], UID[5]);
        }

        /// <summary>
        /// Returns a string usable for display purposes: MMMM:AAAAAAAA
        /// <example>
        /// 1002:12321071 = 1002:12321071
        /// </example>
        /// </summary>
        /// <returns></returns>
        public string DisplayString
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// Returns a string that is only numbers and letters, suitabel for saving as a JSON Key: MMMMAAAAAAAA
        /// <example>
        /// 1002:12321071 == 100212321071
        /// </example>
        /// </summary>
        /// <returns></returns>
        public string SafeString
        {
            get
            {
                return String.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}", UID[0], UID[1], UID[2], UID[3], UID[4], UID[5]);
            }
        }

        /// <summary>
        /// Returns the specific index of the byte array of the UID. 
        /// 
        /// Bytes 0 & 1: Manufacturer ID
        /// Bytes 2 - 5: Device ID
        /// <example>1002:12321071 
        /// In this example: 
        /// Byte 0 = 0x10 or 16
        /// Byte 1 = 0x02 or 2
        /// Byte 2 = 0x12 or 18
        /// Byte 3 = 0x32 or 50
        /// Byte 4 = 0x10 or 16
        /// Byte 5 = 0x71 or 113
        /// </example>
        /// </summary>
        /// <param name="i">Byte to return</param>
        /// <returns></returns>
        public byte this[byte i]
        {
            get
            {
                return UID[i];
            }
        }

        /// <summary>
        /// Returns the byte array representing the UID.
        /// </summary>
        /// <returns></returns>
        public byte[] ToByteArray()
        {
            // The instance's own storage is returned. Writing to it changes this UID, its hash and
            // its ordering.
            return UID;
        }
        #endregion
        #endregion

        #region Classwide Factories

        /// <summary>
        /// Returns the maximum UID, the same as MaximumRdmDiscoveryUid.
        /// </summary>
        public static RdmUid MaximumUid
        {
            get
            {
                // This is FFFF:FFFFFFFE, not FFFF:FFFFFFFF.
                return MaximumRdmDiscoveryUid;
            }
        }

        /// <summary>
        /// Returns the 0x0000:00000000 uid
        /// </summary>
        public static RdmUid MinimumUid
        {
            get
            {
                // Every factory property builds a new instance on each get. This matters because
                // the tree methods change the values and history of the instances they receive.
                return new RdmUid(buffer: new byte[6]);
            }
        }

        /// <summary>
        /// Returns the 0xffff:fffffffe UID. 
        /// 
        /// NOTE: The 0xffff:fffffffe UID MUST ONLY be used for UID Discovery for E1.20 Section 3.2.2
        /// The 0xffff:fffffffd UID is the actual max UID that should be use for nromal RDM Operations.
        /// </summary>
        public static RdmUid MaximumRdmDiscoveryUid
        {
            get
            {
                return new RdmUid(buffer: new byte[6]{ 0xff, 0xff, 0xff, 0xff, 0xff, 0xfe });
            }
        }

        /// <summary>
        /// Returns a Dynamic UID with a random device id and this Software's Manufacturer Code
        /// </summary>
        public static RdmUid DefatultDymanicUid
        {
            get
            {
                return new RdmUid(manufacturerId: Setup.DefaultEataManufacturer, dynamic: true);
            }
        }

        /// <summary>
        /// Returns the Dynamic UID Assignment Request UID for the User Specified Manufacturer (TREE_ATTACH, TREE_DETACH)
        /// </summary>
        public static RdmUid DymanicUidRequest
        {
            get
            {
                // Setting the top bit and a zero device part makes IsDynamicRequest true for this
                // UID.
                return new RdmUid(manufacturerId: (ushort)(Setup.DefaultEataManufacturer | 0x8000), deviceID: 0x000000);
            }
        }

        /// <summary>
        /// Returns an empty UID 0x0000:0x00000000
        /// </summary>
        public static RdmUid Empty
        {
            get
            {
                return new RdmUid(uid: 0);
            }
        }
        #endregion
        #region E120 Search Algorithm Helper Methods

        /// <summary>
        /// Stores the ranges of a search as a last-in, first-out stack. Each step up undoes the
        /// most recent step down.
        /// </summary>
        class RdmSearchTreeRoute
        {
            Stack<Tuple<UInt64,UInt64,bool>> History; // Lower Bound, Upper Bound, Direction

            public RdmSearchTreeRoute()
            {
                History = new Stack<Tuple<UInt64,UInt64,bool>>();
            }

            public void PushNewValues(UInt64 lower, UInt64 upper, bool direction)
            {
                History.Push(new Tuple<UInt64,UInt64,bool>(lower, upper, direction));
            }

            /// <summary>
            /// When the stack is empty, this returns false and sets all outputs to zero.
            /// </summary>
            public bool RetreieveLastLower(out UInt64 lower, out UInt64 upper, out bool directon)
            {
                if (History.Count > 0)
                { 
                    Tuple<UInt64,UInt64, bool> retVal = History.Pop();
                    lower = retVal.Item1;
                    upper = retVal.Item2;
                    directon = retVal.Item3;
                    return true;
                }

                lower = 0;
                upper = 0;
                directon = false;
                return false;
            }
        }
        
        /// <summary>
        /// Moves down the tree from an upper and lower boundary by changing the upper and lower boundary closer to each other.
        /// </summary>
        /// <param name="lowerBoundary">Lower boundary param. May be swapped with upperBoundary if the current value is greater than upperBoundary</param>
        /// <param name="upperBoundary">Upper boundary param. May be swapped with lowerBoundary if the current value is less than lowerBoundary</param>
        /// <returns>True if the Tree can still be moved down by either LowerBoundary or UpperBoundary, false if the tree cannot be moved down anymore</returns>
        /// <param name="Right">Optional Parameter, if false (default) this indicates that we are searching the left side of the tree, if true we are 
        /// searching the Right side of the tree.</param>
        public static bool MoveDownTree(RdmUid lowerBoundary, RdmUid upperBoundary, bool Right = false)
        {
            UInt64 lower  = lowerBoundary.GetValue();
            UInt64 upper = upperBoundary.GetValue();

            // Equal boundaries return false without creating or pushing any history.
            if (lower == upper) //No tree! Just a single UID.
            { 
                return false;
            }

            // Only the local references are swapped. The instance passed first may be the one
            // whose value changes if it holds the larger value.
            if (lower > upper) //Swap!
            {
                RdmUid temp = upperBoundary;
                upperBoundary = lowerBoundary; 
                lowerBoundary = temp;

                UInt64 temporaryvalue = upper;
                upper = lower;
                lower = temporaryvalue;
            }

            //Micro History Optimization, check to see if we have pushed the history!
            if (lowerBoundary.PreviousValues != upperBoundary.PreviousValues)
            {
                throw new Exception("These two UIDs have been used in different trees");
            }

            if (lowerBoundary.PreviousValues == upperBoundary.PreviousValues) //Either null or equal (need to initialize / push new lower values)
            {
                //Push the lower values on the stack if we are moving 'left'
                if (lowerBoundary.PreviousValues == null)
                {
                    lowerBoundary.PreviousValues = new RdmSearchTreeRoute();
                    upperBoundary.PreviousValues = lowerBoundary.PreviousValues; //Since these are "linked" we don't ned to move the values down!
                }

                // The range is pushed before it is narrowed, so MoveUpTree can later pop and
                // restore exactly this range and direction.
                lowerBoundary.PreviousValues.PushNewValues(lower, upper, Right);
            }

            if (Right)
            {
                //Set the uids: (Higher Float)
                lowerBoundary.SetValue(lower + ((upper - lower) / 2) + 1);
            }
            else
            {
                //Set the uids: (Lower Flip)
                upperBoundary.SetValue(lower + ((upper - lower) / 2));
            }
            return true;
        }        

        /// <summary>
        /// Moves up the tree from a lower and upper boundary by changing the upper and lower boundary further apart
        /// </summary>
        /// <param name="lowerBoundary">Lower boundary param. May be swapped with upperBoundary if the current value is greater than upperBoundary</param>
        /// <param name="upperBoundary">Upper boundary param. May be swapped with lowerBoundary if the current value is less than lowerBoundary</param>
        /// <returns>True if the Tree can still move up by either LowerBoundary or UpperBoundary, false if the tree cannot be moved up anymore</returns>
        public static bool MoveUpTree(RdmUid lowerBoundary, RdmUid upperBoundary)
        {
            bool direction;
            return MoveUpTree(lowerBoundary, upperBoundary, out direction);
        }

        /// <summary>
        /// Moves up the tree from a lower and upper boundary by changing the upper and lower boundary further apart
        /// </summary>
        /// <param name="lowerBoundary">Lower boundary param. May be swapped with upperBoundary if the current value is greater than upperBoundary</param>
        /// <param name="upperBoundary">Upper boundary param. May be swapped with lowerBoundary if the current value is less than lowerBoundary</param>
        /// <param name="direction">The direction the search tree was going before going up.</param>
        /// <returns>True if the Tree can still move up by either LowerBoundary or UpperBoundary, false if the tree cannot be moved up anymore</returns>
        public static bool MoveUpTree(RdmUid lowerBoundary, RdmUid upperBoundary, out bool direction)
        {
            //Move up the search tree for the next search which is based on binary search
            UInt64 lower = lowerBoundary.GetValue(); ;
            UInt64 upper = upperBoundary.GetValue();
            // This stays false whenever no history entry is popped.
            direction = false;

            if (lower > upper)
            {
                RdmUid temp = upperBoundary;
                upperBoundary = lowerBoundary;
                lowerBoundary = temp;

                UInt64 temporaryvalue = upper;
                upper = lower;
                lower = temporaryvalue;
            }

            // 281474976710655 is 0xFFFFFFFFFFFF, so the full 48-bit range returns false without
            // popping anything.
            if (lower == (UInt64)0 && upper == (UInt64)281474976710655L) //Range of the TRUE values
            { 
                return false;
            }

            if (lowerBoundary.PreviousValues != upperBoundary.PreviousValues)
            {
                throw new Exception("These two UIDs have been used in different trees");
            }

            if (lowerBoundary.PreviousValues == upperBoundary.PreviousValues) //Either null or equal (need to initialize / push new lower values)
            {
                // A pair that never went down the tree has no route, so there is nothing to
                // restore.
                if (lowerBoundary.PreviousValues == null)
                { 
                    return false; 
                }
                else if (lowerBoundary.PreviousValues.RetreieveLastLower(out lower, out upper, out direction))
                {   
                    lowerBoundary.SetValue(lower); 
                    upperBoundary.SetValue(upper);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Utility Methods
        
        /// <summary>
        /// Returns the UID of the instance as a UInt64 value.
        /// </summary>
        /// <returns></returns>
        internal UInt64 GetValue()
        {
            // Byte 0 is the most significant. For example, 1002:12321071 gives 0x100212321071, and
            // the top 16 bits of the result are always zero.
            UInt64 value = 0;

            for (byte i = 0; i < 6; ++i)
            {
                value <<= 8;
                value += this[i];
            }

            return value;
        }

        /// <summary>
        /// Sets the bytes of the UID given a UInt64 value (E1.20-2010 Figure D-2 Page 136) from a LSB UInt64
        /// </summary>
        /// <param name="value">the UInt64 LSB Value. Values greater than 0xffffffffffff are truncated.</param>
        internal void SetValue(UInt64 value)
        {
            // Values are cut to 48 bits. For example, 0x1000000000001 becomes 0000:00000001.
            value = value & 0xffffffffffff;
            // A new array is always assigned. Arrays passed to the byte constructor or returned by
            // ToByteArray before this call no longer follow this instance.
            UID = new byte[6]{
                (byte)((value & 0xffff00000000) >> 40),
                (byte)((value & 0x00ff00000000) >> 32),
                (byte)((value & 0x00000000ff000000) >> 24),
                (byte)((value & 0x000000000000ff0000) >> 16),
                (byte)((value & 0x00000000000000ff00) >> 8),
                (byte)(value & 0x0000000000000000ff)
            };
        }
        #endregion
        #region Comparison Ops -- RDM UIDs can be compared to eachother using standard comparisons ( <, >, ==, !=, <=, >= ) This is to simulate a number

        public int CompareTo(RdmUid other)
        {
            // This orders by the 48-bit value. A null other throws.
            return GetValue().CompareTo(other.GetValue());
        }
        
        /// <summary>
        /// returns true if the 2 numbers are exactly the same, false otherwise
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool operator ==(RdmUid lhs, RdmUid rhs)
        {
            // The cast to Object compares references. Using == on RdmUid here would call this
            // operator again.
            if (lhs as Object == null)
            {
                if (rhs as Object == null)
                {
                    return true;
                }
                return false;
            }
            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Returns true is the 2 numbers are not the same, false if they are
        /// </summary>
        /// <param name="lhs"></param>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public static bool operator !=(RdmUid lhs, RdmUid rhs)
        {
            //No overload for UID != NULL is necessary because this calls teh == operator above
            return !(lhs == rhs);
        }

        /// <summary>
        /// Returns true if the left hand side is less than the right hand side
        /// 
        /// Comparison is simple and done via the "64 bit unsigned number"
        /// </summary>
        /// <param name="lhs">Left side</param>
        /// <param name="rhs">Right side</param>
        /// <returns>True if lhs &lt; rhs | false otherwise</returns>
        public static bool operator <(RdmUid lhs, RdmUid rhs)
        {
            if (lhs == rhs)
            { 
                return false; 
            }
            // When both sides are null, the check above has already returned. A null left side is
            // never less than anything.
            if (lhs == null) 
            {
                return false;
            }
            // A null right side with a non-null left side throws here.
            return (lhs.GetValue() < rhs.GetValue());
        }

        /// <summary>
        /// Returns true if the left hand side is greater than the right hand side.
        /// 
        /// Comparison is simple and done via the "64 bit unsigned number"
        /// </summary>
        /// <param name="lhs">Left side</param>
        /// <param name="rhs">Right side</param>
        /// <returns>true if lhs > rhs | false otherwise</returns>
        public static bool operator >(RdmUid lhs, RdmUid rhs)
        {
            if (lhs == rhs)
            {
                return false;
            }
            if (lhs == null)
            {
                return false;
            }
            return (lhs.GetValue() > rhs.GetValue());
        }

        /// <summary>
        /// Returns true if the left hand side is less than of equal to the right hand side.
        /// 
        /// Comparison is simple and done via the "64 bit unsigned number"
        /// </summary>
        /// <param name="lhs">Left side</param>
        /// <param name="rhs">Right side</param>
        /// <returns>true if lhs &lt;= rhs | false otherwise</returns>
        public static bool operator <=(RdmUid lhs, RdmUid rhs)
        {
            if (lhs == rhs)
            {
                return true;
            }
            // A null left side with a non-null right side is false.
            if (lhs == null)
            {
                return false;
            }
            return (lhs.GetValue() <= rhs.GetValue());
        }

        /// <summary>
        /// Returns true if the left hand side is greater than or equal to the right hand side.
        /// 
        /// Comparison is simple and done via the "64 bit unsigned number"
        /// </summary>
        /// <param name="lhs">Left side</param>
        /// <param name="rhs">Right side</param>
        /// <returns>true if lhs >= rhs | false otherwise</returns>
        public static bool operator >=(RdmUid lhs, RdmUid rhs)
        {
            if (lhs == rhs)
            {
                return true;
            }
            if (lhs == null)
            {
                return false;
            }
            return (lhs.GetValue() >= rhs.GetValue());
        }
        #endregion
    }
}
