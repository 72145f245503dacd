/*
 * Converts a MIDI note number into a text label of pitch name and octave. The label comes from one
 * case per value, so no arithmetic runs, yet the cases follow a fixed pattern. The pitch comes
 * from the number modulo 12 and the octave from the number divided by 12, minus one. Sharps are
 * used for C#, F# and G#, and flats for Eb and Bb.
 */
namespace Midi
{
    /// <summary>
    /// Holds only a static method, so it needs no instance.
    /// </summary>
    public class MidiFuncs
    {
        /// <summary>
        /// Maps 0 to 127 onto labels where 60 is "C 4". For example, 69 gives 69 / 12 = 5, so the
        /// octave is 5 - 1 = 4, and 69 % 12 = 9, the tenth name A, giving "A 4". 128 gives "-" and
        /// any other value gives an empty string.
        /// </summary>
        public static string GetMidiNote(int midiNo)
        {
            switch (midiNo)
            {
                // Octave -1 labels are all four characters long, with a space after a
                // single-letter name so that "C -1" and "C#-1" line up.
                case 0: return "C -1";
                case 1: return "C#-1";
                case 2: return "D -1";
                case 3: return "Eb-1";
                case 4: return "E -1";
                case 5: return "F -1";
                case 6: return "F#-1";
                case 7: return "G -1";
                case 8: return "G#-1";
                case 9: return "A -1";
                case 10: return "Bb-1";
                case 11: return "B -1";
                // From octave 0 on, a space sits between name and octave. Single-letter names give
                // three characters, as in "C 0", and two-letter names give four, as in "C# 0".
                case 12: return "C 0";
                case 13: return "C# 0";
                case 14: return "D 0";
                case 15: return "Eb 0";
                case 16: return "E 0";
                case 17: return "F 0";
                case 18: return "F# 0";
                case 19: return "G 0";
                case 20: return "G# 0";
                case 21: return "A 0";
                case 22: return "Bb 0";
                case 23: return "B 0";
                case 24: return "C 1";
                case 25: return "C# 1";
                case 26: return "D 1";
                case 27: return "Eb 1";
                case 28: return "E 1";
                case 29: return "F 1";
                case 30: return "F# 1";
                case 31: return "G 1";
                case 32: return "G# 1";
                case 33: return "A 1";
                case 34: return "Bb 1";
                case 35: return "B 1";
                case 36: return "C 2";
                case 37: return "C# 2";
                case 38: return "D 2";
                case 39: return "Eb 2";
                case 40: return "E 2";
                case 41: return "F 2";
                case 42: return "F# 2";
                case 43: return "G 2";
                case 44: return "G# 2";
                case 45: return "A 2";
                case 46: return "Bb 2";
                case 47: return "B 2";
                case 48: return "C 3";
                case 49: return "C# 3";
                case 50: return "D 3";
                case 51: return "Eb 3";
                case 52: return "E 3";
                case 53: return "F 3";
                case 54: return "F# 3";
                case 55: return "G 3";
                case 56: return "G# 3";
                case 57: return "A 3";
                case 58: return "Bb 3";
                case 59: return "B 3";
                case 60: return "C 4";
                case 61: return "C# 4";
                case 62: return "D 4";
                case 63: return "Eb 4";
                case 64: return "E 4";
                case 65: return "F 4";
                case 66: return "F# 4";
                case 67: return "G 4";
                case 68: return "G# 4";
                case 69: return "A 4";
                case 70: return "Bb 4";
                case 71: return "B 4";
                case 72: return "C 5";
                case 73: return "C# 5";
                case 74: return "D 5";
                case 75: return "Eb 5";
                case 76: return "E 5";
                case 77: return "F 5";
                case 78: return "F# 5";
                case 79: return "G 5";
                case 80: return "G# 5";
                case 81: return "A 5";
                case 82: return "Bb 5";
                case 83: return "B 5";
                case 84: return "C 6";
                case 85: return "C# 6";
                case 86: return "D 6";
                case 87: return "Eb 6";
                case 88: return "E 6";
                case 89: return "F 6";
                case 90: return "F# 6";
                case 91: return "G 6";
                case 92: return "G# 6";
                case 93: return "A 6";
                case 94: return "Bb 6";
                case 95: return "B 6";
                case 96: return "C 7";
                case 97: return "C# 7";
                case 98: return "D 7";
                case 99: return "Eb 7";
                case 100: return "E 7";
                case 101: return "F 7";
                case 102: return "F# 7";
                case 103: return "G 7";
                case 104: return "G# 7";
                case 105: return "A 7";
                case 106: return "Bb 7";
                case 107: return "B 7";
                case 108: return "C 8";
                case 109: return "C# 8";
                case 110: return "D 8";
                case 111: return "Eb 8";
                case 112: return "E 8";
                case 113: return "F 8";
                case 114: return "F# 8";
                case 115: return "G 8";
                case 116: return "G# 8";
                case 117: return "A 8";
                case 118: return "Bb 8";
                case 119: return "B 8";
                case 120: return "C 9";
                case 121: return "C# 9";
                case 122: return "D 9";
                case 123: return "Eb 9";
                case 124: return "E 9";
                case 125: return "F 9";
                case 126: return "F# 9";
                // 127 is the highest case with a note, and octave 9 stops at G, so A 9 and B 9
                // never occur.
                case 127: return "G 9";
                // 128 is one past the highest note and gets a dash instead of a name.
                case 128: return "-";
                // Negative values and values above 128 fall here, so callers get an empty string
                // and never null.
                default: return "";
            }
        }
    }
}
