/*
 * Converts text or raw bytes to Base64 and back. After encoding, it swaps characters using entries
 * from SettingKeys.KeyLookup: entry 0 becomes entry 6, and entry 12 becomes entry 18. Decoding
 * undoes both swaps before parsing. Every method catches any exception, writes its message to the
 * console and returns null, so callers must check for null.
 */
using System;

namespace Base64Utilities
{
    class UrlBase64Codec
    {
        public static String EncodeUrlBase64(String a)
        {
            try
            {
                // The text is turned into UTF-8 bytes and Base64-encoded first, so the two
                // replacements act only on the Base64 output, never on the original text.
                return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(a)).Replace(SettingKeys.KeyLookup.Get(0), SettingKeys.KeyLookup.Get(6)).Replace(SettingKeys.KeyLookup.Get(12), SettingKeys.KeyLookup.Get(18));
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception.Message);
                return null;
            }
        }


        public static String DecodeUrlBase64(String a)
        {
            try
            {
                // The replacements are undone before FromBase64String parses the string. A null or
                // malformed input throws inside the try, so the result is null rather than an
                // exception.
                return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(a.Replace(SettingKeys.KeyLookup.Get(6), SettingKeys.KeyLookup.Get(0)).Replace(SettingKeys.KeyLookup.Get(18), SettingKeys.KeyLookup.Get(12))));
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception.Message);
                return null;
            }
        }


        public static String EncodeBytesUrlBase64(byte[] a)
        {
            try
            {
                return System.Convert.ToBase64String(a).Replace(SettingKeys.KeyLookup.Get(0), SettingKeys.KeyLookup.Get(6)).Replace(SettingKeys.KeyLookup.Get(12), SettingKeys.KeyLookup.Get(18));
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception.Message);
                return null;
            }
        }


        public static byte[] DecodeUrlBase64ToBytes(String a)
        {
            try
            {
                // These are the same reverse replacements as in DecodeUrlBase64, but the decoded
                // bytes are returned without UTF-8 conversion.
                return System.Convert.FromBase64String(a.Replace(SettingKeys.KeyLookup.Get(6), SettingKeys.KeyLookup.Get(0)).Replace(SettingKeys.KeyLookup.Get(18), SettingKeys.KeyLookup.Get(12)));
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception.Message);
                return null;
            }
        }
    }
}
