/*
 * Growable byte buffer with a read cursor, offering AS3-style reads of signed and unsigned
 * integers and UTF-8 strings, plus zlib and raw deflate helpers. mLength marks the bytes in use
 * and can be shorter than mData's capacity; every read checks against it and advances mPosition.
 * Multi-byte integers go through Take, which flips byte order when the endian field differs from
 * the host's. uncompress replaces the whole content with its inflated form and rewinds.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace InterMsg
{
    public class ByteArray
    {
        private byte[] mData;
        private int mLength;
        private int mPosition;

        /// <summary>
        /// Byte order for readShort, readUnsignedShort and readInt.
        /// </summary>
        public Endian endian = Endian.BIG_ENDIAN;

        public ByteArray()
        {
            mData = new byte[0];
        }

        /// <summary>
        /// Wraps the given array without copying it; null becomes an empty array.
        /// </summary>
        public ByteArray(byte[] data)
        {
            mData = data ?? new byte[0];
            mLength = mData.Length;
        }

        public static explicit operator ByteArray(byte[] data)
        {
            return new ByteArray(data);
        }

        public int length
        {
            get { return mLength; }
            // Growing keeps existing bytes. Shrinking zeroes the dropped tail so a later regrow
            // reads zeros, and pulls position back to the new end.
            set
            {
                EnsureCapacity(value);
                if (value < mLength)
                {
                    Array.Clear(mData, value, mLength - value);
                }
                mLength = value;
                if (mPosition > mLength)
                {
                    mPosition = mLength;
                }
            }
        }

        public int position
        {
            get { return mPosition; }
            // Unchecked: past mLength, integer reads throw and readBytes returns an empty array.
            set { mPosition = value; }
        }

        public int bytesAvailable
        {
            get { return Math.Max(0, mLength - mPosition); }
        }

        public byte[] ToArray()
        {
            byte[] copy = new byte[mLength];
            Buffer.BlockCopy(mData, 0, copy, 0, mLength);
            return copy;
        }

        /// <summary>
        /// Grows to at least double the capacity: capacity 8 asked for 9 becomes 16, which keeps
        /// repeated growth cheap.
        /// </summary>
        private void EnsureCapacity(int size)
        {
            if (size > mData.Length)
            {
                byte[] grown = new byte[Math.Max(size, mData.Length * 2)];
                Buffer.BlockCopy(mData, 0, grown, 0, mLength);
                mData = grown;
            }
        }

        /// <summary>
        /// Example: big-endian order on a little-endian host reverses 00 00 01 02 to 02 01 00 00,
        /// so readInt returns 258.
        /// </summary>
        private byte[] Take(int count)
        {
            if (count < 0 || mPosition + count > mLength)
            {
                throw new EndOfStreamException("ByteArray: read past the end");
            }
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(mData, mPosition, bytes, 0, count);
            mPosition += count;
            if (BitConverter.IsLittleEndian != (endian == Endian.LITTLE_ENDIAN))
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        public int readByte()
        {
            // Signed, so 0xFF reads as -1.
            return (sbyte)Take(1)[0];
        }

        public int readShort()
        {
            return BitConverter.ToInt16(Take(2), 0);
        }

        public int readUnsignedShort()
        {
            return BitConverter.ToUInt16(Take(2), 0);
        }

        public int readInt()
        {
            return BitConverter.ToInt32(Take(4), 0);
        }

        public void readBytes(out byte[] bytes, int count)
        {
            // A count that is zero, negative or larger than what remains reads all remaining bytes
            // instead of throwing; no byte-order flip is done here.
            if (count <= 0 || count > bytesAvailable)
            {
                count = bytesAvailable;
            }
            bytes = new byte[count];
            Buffer.BlockCopy(mData, mPosition, bytes, 0, count);
            mPosition += count;
        }

        public void readBytes(out ByteArray bytes, int count)
        {
            byte[] raw;
            readBytes(out raw, count);
            bytes = new ByteArray(raw);
        }

        public string readUTFBytes(int count)
        {
            // Needed because readBytes would treat a zero count as "read everything".
            if (count == 0)
            {
                return string.Empty;
            }
            byte[] raw;
            readBytes(out raw, count);
            return Encoding.UTF8.GetString(raw);
        }

        public string readUTF()
        {
            // Two-byte unsigned length prefix, then that many UTF-8 bytes.
            return readUTFBytes(readUnsignedShort());
        }

        public void uncompress()
        {
            // Inflates the whole content from byte 0, not from position, and expects a zlib
            // header.
            byte[] plain = ZOutput(ToArray(), false);
            mData = plain;
            mLength = plain.Length;
            mPosition = 0;
        }

        /// <summary>
        /// raw selects headerless deflate; otherwise the zlib format with header and checksum is
        /// used.
        /// </summary>
        public static byte[] ZOutput(byte[] data, bool raw)
        {
            using (MemoryStream input = new MemoryStream(data))
            using (Stream inflater = raw ? (Stream)new DeflateStream(input, CompressionMode.Decompress) : new ZLibStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                inflater.CopyTo(output);
                return output.ToArray();
            }
        }

        public static byte[] ZInput(byte[] data, bool raw)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (Stream deflater = raw ? (Stream)new DeflateStream(output, CompressionLevel.Optimal) : new ZLibStream(output, CompressionLevel.Optimal))
                {
                    // The compressor is disposed before output.ToArray so its final block gets
                    // written.
                    deflater.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }
    }
}
