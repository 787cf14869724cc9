/*
 * Wraps PlayerPrefs. Set serializes a value to UTF-8 JSON and stores it as hex text, and Get
 * reverses this or returns the default when the key is absent. When secure is on, the key is
 * replaced by the hex of its SHA-1 and the bytes are AES-CBC encrypted with a key and IV that Init
 * derives once from a constant; both cipher helpers call Init first. JSON covers public fields
 * only and writes engine asset references as asset names, which are restored by searching loaded
 * assets.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

namespace Dordevel
{
    //Настройки поверх PlayerPrefs; secure = ключ хэшируется, значение шифруется
    public static class SavePrefs
    {
        private const string Secret = "Dordevel.SavePrefs";
        /// <summary>
        /// Public fields are included, then FieldsOnly drops every member that is not a field and
        /// maps asset fields to names.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };
        private static byte[] _key;
        private static byte[] _iv;

        public static void Init()
        {
            if (_key != null) return;
            var secret = Encoding.UTF8.GetBytes(Secret);
            // SHA-256 gives 32 bytes, which is an AES-256 key, and MD5 gives 16 bytes, which is
            // one block and serves as the CBC IV.
            _key = SHA256.HashData(secret);
            _iv = MD5.HashData(secret);
        }

        public static bool HasKey(string key, bool secure = false)
        {
            return PlayerPrefs.HasKey(PrefsKey(key, secure));
        }

        public static T Get<T>(string key, T defaultValue, bool secure = false)
        {
            // Secure and plain storage of the same name use different PlayerPrefs keys, so a value
            // must be read with the same secure flag it was written with.
            if (!HasKey(key, secure)) return defaultValue;
            var bytes = ConvertFromHex(PlayerPrefs.GetString(PrefsKey(key, secure)));
            return DeserializeFromBytes<T>(secure ? DecryptByRijndael(bytes) : bytes);
        }

        public static void Set<T>(string key, T value, bool secure = false)
        {
            var bytes = SerializeToBytes(value);
            // Hex text keeps the binary cipher output inside a string preference.
            PlayerPrefs.SetString(PrefsKey(key, secure), ConvertToHex(secure ? EncryptByRijndael(bytes) : bytes));
        }

        public static int GetInt(string key, int defaultValue, bool secure = false)
        {
            return Get<int>(key, defaultValue, secure);
        }

        public static void SetInt(string key, int value, bool secure = false)
        {
            Set<int>(key, value, secure);
        }

        /// <summary>
        /// Reads and writes raw strings without JSON or hex, so Get&lt;T&gt; cannot read these
        /// values, and these methods cannot read values written by Set&lt;T&gt;.
        /// </summary>
        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static string SHA1(string value)
        {
            return ConvertToHex(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(value)));
        }

        public static string ConvertToHex(byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }

        public static byte[] ConvertFromHex(string hex)
        {
            return Convert.FromHexString(hex);
        }

        public static byte[] EncryptByRijndael(byte[] bytes)
        {
            Init();
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                // EncryptCbc pads with PKCS7 by default, so the output is rounded up to a multiple
                // of 16 bytes.
                return aes.EncryptCbc(bytes, _iv);
            }
        }

        public static byte[] DecryptByRijndael(byte[] bytes)
        {
            Init();
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                return aes.DecryptCbc(bytes, _iv);
            }
        }

        public static byte[] SerializeToBytes(object obj)
        {
            // Serializing as object uses the runtime type, so fields of derived classes are also
            // written.
            return JsonSerializer.SerializeToUtf8Bytes<object>(obj, JsonOptions);
        }

        public static T DeserializeFromBytes<T>(byte[] bytes)
        {
            return JsonSerializer.Deserialize<T>(bytes, JsonOptions);
        }

        //Как BinaryFormatter: только поля, объект движка сам не сериализуется; поле-ссылка на ассет хранит имя ассета
        private static void FieldsOnly(JsonTypeInfo info)
        {
            // A value that is itself an engine object is refused with NotSupportedException.
            if (typeof(UnityEngine.Object).IsAssignableFrom(info.Type))
                throw new NotSupportedException(info.Type + " is not serializable");
            if (info.Kind != JsonTypeInfoKind.Object) return;
            // Runs backwards so that RemoveAt does not skip the next member.
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                var field = info.Properties[i].AttributeProvider as FieldInfo;
                if (field == null) info.Properties.RemoveAt(i);
                else if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType)) info.Properties[i] = AssetName(info, field);
            }
        }

        //Ассет восстанавливается по имени из загруженных (иконки из конфига, загруженного до кэша)
        private static JsonPropertyInfo AssetName(JsonTypeInfo info, FieldInfo field)
        {
            var property = info.CreateJsonPropertyInfo(typeof(string), field.Name);
            property.Get = obj => { var asset = (UnityEngine.Object)field.GetValue(obj); return asset != null ? asset.name : null; };
            // Picks the first loaded asset of the field's type with that name, or null when none
            // is loaded; for example, a MoneyIcon sprite comes back only if that sprite is already
            // in memory.
            property.Set = (obj, name) => field.SetValue(obj, Resources.FindObjectsOfTypeAll(field.FieldType).FirstOrDefault(a => a.name == (string)name));
            return property;
        }

        private static string PrefsKey(string key, bool secure)
        {
            // A secure key becomes 40 hex characters; for example, PlayerInfoMoney is stored under
            // its SHA-1 hex.
            return secure ? SHA1(key) : key;
        }
    }
}
