using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Monocle;

namespace Celeste.Mod.TheEnigma;
public enum PrologueStage {
	Nothing = 0,
	First = 1,
	Second = 2,
	Third = 3,
	End = 4,
}

// Why not UInt64s? I hate reading code that looks like binary files.
// Could I make this an XOR byte[16]? Yeah... but why?
// Hex is way more readable than binary.
// About reading hex: just use https://www.rapidtables.com/convert/number/hex-to-decimal.html
[StructLayout(LayoutKind.Explicit)]
internal struct Stringer {
    /// <summary>
    /// C1..C8 and D1..D4 share the same 16 bytes, so each D holds two chars, the lower offset first
    /// on little-endian. D1 = 0x00620061 reads as "ab", and XOR on a D field changes chars in
    /// pairs.
    /// </summary>
    [FieldOffset(0)]
    public char C1;
    [FieldOffset(2)]
    public char C2;
    [FieldOffset(4)]
    public char C3;
    [FieldOffset(6)]
    public char C4;
    [FieldOffset(8)]
    public char C5;
    [FieldOffset(10)]
    public char C6;
    [FieldOffset(12)]
    public char C7;
    [FieldOffset(14)]
    public char C8;

    [FieldOffset(0)]
    public uint D1;
    [FieldOffset(4)]
    public uint D2;
    [FieldOffset(8)]
    public uint D3;
    [FieldOffset(12)]
    public uint D4;

    /// <summary>
    /// Needs at least 8 chars. Extra chars are ignored, and a shorter string throws.
    /// </summary>
    public void SetString(string str) {
        C1 = str[0];
        C2 = str[1];
        C3 = str[2];
        C4 = str[3];
        C5 = str[4];
        C6 = str[5];
        C7 = str[6];
        C8 = str[7];
    }

    public string ReadString() {
        string str = "";
        str += C1;
        str += C2;
        str += C3;
        str += C4;
        str += C5;
        str += C6;
        str += C7;
        str += C8;
        return str;
    }
    public override string ToString() {
        // Thanks C#; I hate it.
        return $"{D1} {D2} {D3} {D4}";
    }
    /// <summary>
    /// Expects four space-separated decimal uints. Anything after the fourth is ignored.
    /// </summary>
    public void FromString(string str) {
        var parts = str.Split(' ');
        D1 = uint.Parse(parts[0]);
        D2 = uint.Parse(parts[1]);
        D3 = uint.Parse(parts[2]);
        D4 = uint.Parse(parts[3]);
    }
}
[StructLayout(LayoutKind.Explicit)]
internal struct Data {
    /// <summary>
    /// X, Y and ID overlay D1..D3, so the D fields give raw bit patterns. For example, X = 1f gives
    /// D1 = 0x3F800000.
    /// </summary>
    [FieldOffset(0)]
	public float X;
	[FieldOffset(4)]
	public float Y;
    [FieldOffset(8)]
	public int ID;

    [FieldOffset(0)]
    public uint D1;
    [FieldOffset(4)]
    public uint D2;
    [FieldOffset(8)]
    public uint D3;
}
