/*
 * Computes a one-character message checksum: digit-range characters after the first add to a
 * running count, and that count modulo 32 picks a byte from a fixed table.
 */
using System;

namespace RalmeTro
{
    public static class Checksum
    {
        private static Byte[] _mMessageChecksumTable = new byte[] { 0x41, 0x45, 0x49, 0x4d, 0x51, 0x55, 0x59, 0x5d, 0x43, 0x47, 0x4b, 0x4f, 0x53, 0x57, 0x5b, 0x5f, 0x61, 0x65, 0x69, 0x6d, 0x71, 0x75, 0x79, 0x7d, 0x63, 0x67, 0x6b, 0x6f, 0x73, 0x77, 0x7b, 0x7f };
        public static String GetMessageChecksum(String data)
        {
            int count = 1;

            // Sum the checksum, starting from position 1 until the end of the string.
            for (int i = 1; i < data.Length; i++)
            {
                byte character = Convert.ToByte(data[i]);
                if ((character >= 0x30) && (character <= 0x3F))
                {
                    // Example: for "x5", count is 1 + (0x35 - 0x30) * 16 = 81, and 81 % 32 = 17
                    // selects table entry 17; characters outside 0x30–0x3F add nothing.
                    int nr = (character - 0x30) * 0x10;

                    count += nr;
                }
            }

            // Generate
            byte generate = _mMessageChecksumTable[count % 0x20];

            // Convert result
            return Convert.ToChar(generate).ToString();
        }
    }
}
