using System;
using System.Buffers.Binary;
using System.IO;

namespace EvtaTia.Extensions
{
    /// <summary>
    /// Span, DateTime and string helpers used by the cluster cache.
    /// </summary>
    public static class BinaryExtensions
    {
        #region Span reads (offset advances past the value read)

        public static int ReadInt32LittleEndian(this ReadOnlySpan<byte> buffer, ref int offset)
        {
            var value = BinaryPrimitives.ReadInt32LittleEndian(buffer.Slice(offset));
            offset += sizeof(int);
            return value;
        }

        public static long ReadInt64LittleEndian(this ReadOnlySpan<byte> buffer, ref int offset)
        {
            var value = BinaryPrimitives.ReadInt64LittleEndian(buffer.Slice(offset));
            offset += sizeof(long);
            return value;
        }

        public static double ReadDoubleLittleEndian(this ReadOnlySpan<byte> buffer, ref int offset)
        {
            var value = BinaryPrimitives.ReadDoubleLittleEndian(buffer.Slice(offset));
            offset += sizeof(double);
            return value;
        }

        /// <summary>Reads a key written by <see cref="TicksAsBinary"/>.</summary>
        public static DateTime GetDateTime(this ReadOnlySpan<byte> buffer, bool bigEndian)
            => new DateTime(bigEndian ? BinaryPrimitives.ReadInt64BigEndian(buffer) : BinaryPrimitives.ReadInt64LittleEndian(buffer));

        #endregion

        #region DateTime

        /// <summary>
        /// The ticks as 8 bytes; big-endian keys compare byte by byte in time order.
        /// </summary>
        public static byte[] TicksAsBinary(this DateTime time, bool bigEndian)
        {
            var bytes = new byte[sizeof(long)];
            if (bigEndian)
                BinaryPrimitives.WriteInt64BigEndian(bytes, time.Ticks);
            else
                BinaryPrimitives.WriteInt64LittleEndian(bytes, time.Ticks);
            return bytes;
        }

        /// <summary>The start of the timeframe of the given minutes that holds this time.</summary>
        public static DateTime GetTimeFrameStart(this DateTime time, int minutes)
            => new DateTime(time.Ticks - time.Ticks % TimeSpan.FromMinutes(minutes).Ticks, time.Kind);

        #endregion

        public static string ReplaceInvalidFileNameChars(this string value, char replacement = '_')
            => string.Join(replacement, value.Split(Path.GetInvalidFileNameChars()));
    }
}
