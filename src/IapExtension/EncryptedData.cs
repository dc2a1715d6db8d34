using System;
using System.Globalization;
using System.Text;

namespace IapExtension
{
    /// <summary>
    /// Keeps a value in PlayerPrefs in an obscured form, so that a player can't simply edit it: the
    /// value's invariant text, its bytes XORed with a key, in Base64. An empty stored string gives
    /// default(T).
    /// </summary>
    public class EncryptedData<T>
    {
        private static readonly byte[] KEY = Encoding.UTF8.GetBytes("IapExtension.EncryptedData");

        public T Value { get; set; }

        public string EncryptedValue {
            get { return Encrypt(ToText(Value)); }
            set { Value = FromText(Decrypt(value)); }
        }

        public EncryptedData()
        {
        }

        public EncryptedData(T value)
        {
            Value = value;
        }

        /// <summary>
        /// The bool only tells this constructor from the value one when T is string.
        /// </summary>
        public EncryptedData(string encryptedValue, bool unused)
        {
            EncryptedValue = encryptedValue;
        }

        private static string ToText(T value)
        {
            if (value is DateTime)
            {
                return ((DateTime)(object)value).ToString("o", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static T FromText(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return default(T);
            }
            if (typeof(T) == typeof(DateTime))
            {
                return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        private static string Encrypt(string text)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text ?? string.Empty)));
        }

        private static string Decrypt(string encrypted)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(encrypted ?? string.Empty)));
        }

        private static byte[] Xor(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= KEY[i % KEY.Length];
            }
            return bytes;
        }
    }
}
