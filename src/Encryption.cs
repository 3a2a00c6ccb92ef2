#nullable enable

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;

namespace Celeste.Mod.TheEnigma;

/// <summary>
/// Every decrypt call sets Key on the one shared AES instance before using it, and always passes
/// the fixed IV.
/// </summary>
public static partial class Encryption {
	public static readonly string[] LineEndings = { "\r\n", "\n" };
    public static readonly List<DynamicMethod> Methods = new();

    /// <summary>
    /// IV hard-coded here.
    /// </summary>
	public static readonly byte[] IV = "9A5DE6D463E4B9C29643FC7DD64D5D1E".ToBytes();

	public static readonly Aes AES = Aes.Create();
	static Encryption() {
		// The IV is hardcoded here...
		// I think this is fine, because the entropy is lowered anyway.
		AES.IV = IV;
	}

    public static readonly Random Random = new();

    /// <summary>
    /// Plaintext layout: the return type name, then one argument type name per line, then a blank
    /// line, then one IL instruction per line. Any exception returns null.
    /// </summary>
    public static DynamicMethod? DecryptMethod(byte[] key, string name, byte[] encryptedCode) {
		try {
			AES.Key = key;
			string[] lines = Encoding.UTF8.GetString(AES.DecryptCbc(encryptedCode, IV, PaddingMode.PKCS7)).Split(LineEndings, StringSplitOptions.None);
            Type returnType = Type.GetType(lines[0])!;
			List<Type> argumentTypes = new();
			int i;
            for (i = 1; lines[i].Length > 0; i++)
            {
                argumentTypes.Add(Type.GetType(lines[i])!);
            }

            var dynamicMethod = new DynamicMethod(
				name,
				System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.Static,
				System.Reflection.CallingConventions.Standard,
				returnType,
				argumentTypes.ToArray(),
				typeof(Methods),
				false
			);
            // Added to the static list before any IL is emitted, so it stays there even if a later
            // instruction throws.
            Methods.Add(dynamicMethod);
			
            ILGenerator il = dynamicMethod.GetILGenerator();
			// Steps over the blank separator line.
			i++;
			for (; i < lines.Length; i++)
            {
                IL.ProcessInstruction(lines[i], il);
			}

			return dynamicMethod;
        } catch {
        }
		return null;
	}

	public static string DecryptText(byte[] ciphertext, float x, float y, int areaID) {
		try {
			// The key packs x, y and areaID in machine byte order, then the XOR of their bit patterns.
			// For example, x = 1f, y = 0, areaID = 0 gives 0x3F800000 as the last word.
			byte[] key = new byte[16];
			BitConverter.GetBytes(x).CopyTo(key, 0);
			BitConverter.GetBytes(y).CopyTo(key, 4);
			BitConverter.GetBytes(areaID).CopyTo(key, 8);
			BitConverter.GetBytes(BitConverter.SingleToInt32Bits(x) ^ BitConverter.SingleToInt32Bits(y) ^ areaID).CopyTo(key, 12);
			AES.Key = key;
			return Encoding.UTF8.GetString(AES.DecryptCbc(ciphertext, IV, PaddingMode.PKCS7));
		} catch {
            // Failure still returns a string. Its length, 10 to 19 bytes, comes from x, y and areaID.
            // Its bytes come from the shared Random.
            Random rnd = new Random(BitConverter.SingleToInt32Bits(x + y) ^ BitConverter.SingleToInt32Bits(x * y) ^ areaID);
			byte[] bytes = new byte[rnd.Next(10,20)];
            Random.NextBytes(bytes);
			return Encoding.UTF8.GetString(bytes);
        }
	}
	public static string DecryptText(string ciphertext, float x, float y, int areaID) => DecryptText(ciphertext.ToBytes(), x, y, areaID);
	// NOTE: No way this is how I'm supposed to do this.
	public static byte[] ToBytes(this string hex)
    {
        // Two hex digits per byte, so "0A1F" becomes {0x0A, 0x1F}. With an odd length, the last
        // Substring(i, 2) throws.
        byte[] raw = new byte[hex.Length / 2];
        for (int i = 0; i < hex.Length; i += 2) {
            raw[i / 2] = byte.Parse(hex.Substring(i, 2), NumberStyles.HexNumber);
        }
        return raw;
    }
}
