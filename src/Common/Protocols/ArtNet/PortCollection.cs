/*
 * Holds four values of one type, one per Art-Net port slot, reachable by property, by 0-based
 * index or by enumeration in port order. PortCollectionReader does this for bytes: SetAll fills
 * every slot, Read fills slots 0 to 3 from four consecutive reader bytes, and Write emits them
 * through the enumerator in the same order, so a written collection reads back slot for slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// The four port slots of an Art-Net binding, enumerated in port order.
    /// </summary>
    public class PortCollection<T> : IEnumerable<T>
    {
        public T Port1 { get; set; }
        public T Port2 { get; set; }
        public T Port3 { get; set; }
        public T Port4 { get; set; }

        /// <summary>
        /// Index 0 is Port1 and 3 is Port4; any index above 3 throws ArgumentOutOfRangeException,
        /// and being uint it cannot be negative.
        /// </summary>
        public T this[uint index]
        {
            get
            {
                switch (index)
                {
                    case 0: return Port1;
                    case 1: return Port2;
                    case 2: return Port3;
                    case 3: return Port4;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
            set
            {
                switch (index)
                {
                    case 0: Port1 = value; break;
                    case 1: Port2 = value; break;
                    case 2: Port3 = value; break;
                    case 3: Port4 = value; break;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        /// <summary>
        /// Always yields exactly four values, so an unset slot yields default(T), which is 0 for
        /// byte.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            yield return Port1;
            yield return Port2;
            yield return Port3;
            yield return Port4;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Reads and writes a byte collection as its four bytes on the wire.
    /// </summary>
    public static class PortCollectionReader
    {
        public static void SetAll(PortCollection<byte> collection, byte value)
        {
            for (uint i = 0; i < 4; i++)
                collection[i] = value;
        }

        public static void Read(PortCollection<byte> collection, EthernetBinaryReader r)
        {
            for (uint i = 0; i < 4; i++)
                collection[i] = r.ReadByte();
        }

        public static void Write(PortCollection<byte> collection, EthernetBinaryWriter w)
        {
            foreach (byte b in collection)
                w.Write(b);
        }
    }
}
