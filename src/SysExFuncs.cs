/*
 * Wraps payload bytes in MIDI System Exclusive framing, either plain or with two extra bytes after
 * the start byte. Neither method checks the payload, and null input throws.
 */
using System;
using UsbLibrary;

namespace DradeTia
{
    class SysExFuncs
    {
        /// <summary>
        /// Example: {1, 2} becomes {0xF0, 1, 2, 0xF7}.
        /// </summary>
        public static byte[] DataToMidiData(byte[] data)
        {
            byte[] outData = new byte[data.Length + 2];

            //Byte 1: 0xF0 CMD Start Byte
            outData[0] = 0xF0;

            outData[outData.Length - 1] = 0xF7;

            for (int i = 0; i < data.Length; i++)
            {
                outData[i + 1] = data[i];
            }

            return outData;
        }


        /// <summary>
        /// Same framing with 42 twice after 240 (0xF0) and 247 (0xF7) closing, e.g. {5} becomes
        /// {240, 42, 42, 5, 247}.
        /// </summary>
        public static byte[] DataToAspMidiData(byte[] data)
        {
            byte[] outData = new byte[data.Length + 4];

            //Byte 1: 0xF0 CMD Start Byte
            outData[0] = 240;

            outData[1] = 42;

            outData[2] = 42;

            outData[outData.Length - 1] = 247;

            for (int i = 0; i < data.Length; i++)
            {
                outData[i + 3] = data[i];
            }

            return outData;
        }


    }
}
