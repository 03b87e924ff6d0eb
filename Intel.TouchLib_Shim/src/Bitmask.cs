/*
 * Treats a private copy of a byte array as a bit vector, with a separate logical length that the
 * indexer checks against. Bit i lives in byte i/8 at position i%8, least significant bit first.
 * Clone and the constructors each copy the array, so a mask never shares bytes with the array it
 * was built from.
 */
using System;

namespace Intel.TouchLib_Shim
{
    public class Bitmask
    {
        private byte[] data;
        /// <summary>
        /// Setting Length changes only the range check: the byte array is never resized to match
        /// it.
        /// </summary>
        protected int length;	// Vector length of bit mask, i.e., # of bits in array the client cares about

        public int Length
        {
            set { length = value; }
            get { return length; }
        }

        public bool this[int i]
        {
            get
            {
                if (i > length)
                    throw new System.ArgumentException("Attempt access bit out of range in Bitmask");

                // Example: i = 10 reads data[1] masked with 1 << 2 = 0x04.
                return (data[i / 8] & (1 << (i % 8))) != 0 ? true : false;
            }
            set
            {
                if (i > length)
                    throw new System.ArgumentException("Attempt access bit out of range in Bitmask");

                if (value)
                    data[i / 8] |= (byte)(1 << (i % 8));
                else
                    data[i / 8] &= (byte)~(1 << (i % 8));
            }
        }
        /// <summary>
        /// The default length covers every bit of the array, so 3 bytes give a Length of 24.
        /// </summary>
        public Bitmask(byte[] data) : this(data, data.Length * 8)
        {
        }

        public Bitmask(byte[] data, int length)
        {
            // The copy means later writes to the caller's array do not change this mask, and
            // setting bits here does not change the caller's array.
            this.data = new byte[data.Length];
            System.Buffer.BlockCopy(data, 0, this.data, 0, data.Length);
            this.length = length;
        }

        /// <summary>
        /// Counts every set bit in the stored bytes, including bits at or beyond Length.
        /// </summary>
        public int countOnes()
        {
            int nCount = 0;
            for (int j = 0; j < data.Length; j++)
            {
                byte mask = 1;
                for (int i = 0; i < 8; i++)
                {
                    if ((data[j] & mask) != 0)
                        nCount++;
                    mask <<= 1;
                }
            }
            return nCount;
        }

        // Clone the object
        public Bitmask Clone()
        {
            return new Bitmask((byte[])this.data.Clone(), this.length);
        }

        public override string ToString()
        {
            string strResult = "BitMask: ";
            for (int j = 0; j < data.Length; j++)
            {
                // Each byte is written as hex with no padding, so 0x05 becomes "5" and 0xAB
                // becomes "ab".
                strResult += string.Format("{0:x}", data[j]);
                if (j < data.Length - 1)
                    strResult += ", ";
            }
            return strResult;
        }
    }
}
