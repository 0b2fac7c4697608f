/*
 * Encrypt and Decrypt undo each other: UTF-8 bytes are XORed with the repeating key, then
 * Base64-encoded; Decrypt throws FormatException on input that is not Base64.
 */
using System;
using System.Text;

public static class StringEncryption
{
    private const string KEY = "QuameVio";

    public static string Encrypt(string text)
    {
        return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
    }

    public static string Decrypt(string text)
    {
        return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text)));
    }

    private static byte[] Xor(byte[] data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            // Byte i uses key character i mod 8, so the ninth byte reuses the first; the array is
            // changed in place.
            data[i] ^= (byte)KEY[i % KEY.Length];
        }
        return data;
    }
}
