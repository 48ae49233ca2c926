/*
 * Helpers for strings and types: trimming, case-insensitive comparison, conversion from strings
 * through TypeDescriptor converters with a fallback value, SHA-256 hashing to Base64, generic type
 * names without arity, and array slicing.
 */
using System.ComponentModel;
using System;
using System.Security.Cryptography;
using System.Text;

namespace ActivityTrackingLog.Utils
{
    public static class TypeExtentions
    {
        public static string ToLowerTrimSafe(this string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                return str.ToLower().Trim();
            }
            return str;
        }

        public static bool CompareIgnoreCase(this string str, string strCompareTo)
        {
            if (str == null && strCompareTo == null)
                return true;
            if (str == null || strCompareTo == null)
                return false;
            // Both sides are trimmed first, so " Abc" and "abc " compare equal. Two nulls are
            // equal; one null is not.
            return string.Compare(str.Trim().ToLower(), strCompareTo.Trim().ToLower(), true) == 0;
        }

        public static T Convert<T>(this string input, T defaultValue)
        {
            var converter = TypeDescriptor.GetConverter(typeof(T));
            if (converter != null)
            {
                try
                {
                    // Parse failures surface either as FormatException or, from the numeric
                    // converters, as an Exception wrapping one. Both give defaultValue, so
                    // Convert<int>("abc", 5) returns 5. Any other exception is rethrown.
                    return (T)converter.ConvertFromString(input);
                }
                catch (FormatException)
                {
                }
                catch (Exception ex)
                {
                    if (ex.InnerException != null && ex.InnerException is FormatException)
                    {
                        //Allow empty strings and null object type and return default value
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            return defaultValue;
        }

        public static string ToSha256Base64(this string originalString)
        {
            // ASCII encoding turns each non-ASCII character into '?', so strings that differ only
            // in such characters hash the same.
            var encoder = new ASCIIEncoding();
            var bArr = encoder.GetBytes(originalString);
            using (SHA256 shaM = new SHA256Managed())
            {
                var hashByteArray = shaM.ComputeHash(bArr);
                return System.Convert.ToBase64String(hashByteArray);
            }
        }

        public static string GetTypeName(this Type t)
        {
            if (!t.IsGenericType)
            {
                return t.Name;
            }

            var genericTypeDef = t.GetGenericTypeDefinition();

            // Drops the arity suffix: List<int> has the definition name "List`1" and returns
            // "List".
            return genericTypeDef.Name.Remove(genericTypeDef.Name.IndexOf('`'));
        }

        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            // Array.Copy throws if index plus length runs past the end of the source.
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
