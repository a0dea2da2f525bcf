using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// How a Saveable is stored. ByFields: one PlayerPrefs key per [SaveField].
/// </summary>
public enum SaveType
{
    ByFields
}

/// <summary>
/// Marks a static field of a Saveable that Save writes and Load reads back. DefaultValue is
/// used when the save holds no value for the field.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SaveField : Attribute
{
    public object DefaultValue;
}

/// <summary>
/// Saves the [SaveField] static fields of T in PlayerPrefs, as JSON, AES-encrypted when
/// GameSettings.SaveEncrypt is on.
/// </summary>
public class Saveable<T>
{
    private static readonly FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
        .Where(f => f.IsDefined(typeof(SaveField))).ToArray();
    // The fields' first values, for a field that a save doesn't hold.
    private static readonly Dictionary<string, string> initialValues = fields.ToDictionary(f => f.Name, f => JsonConvert.SerializeObject(f.GetValue(null)));
    private static Dictionary<string, string> lastSaved = new Dictionary<string, string>();

    private static string GetKey(FieldInfo field)
    {
        return typeof(T).Name + "." + field.Name;
    }

    /// <summary>
    /// Reads every field back; a field the save doesn't hold gets its DefaultValue, else its
    /// first value. False when no save exists.
    /// </summary>
    public static bool Load()
    {
        bool hasSave = false;
        lastSaved = new Dictionary<string, string>();
        foreach (FieldInfo field in fields)
        {
            string key = GetKey(field);
            if (PlayerPrefs.HasKey(key))
            {
                hasSave = true;
                string json = Decrypt(PlayerPrefs.GetString(key));
                field.SetValue(null, JsonConvert.DeserializeObject(json, field.FieldType));
                lastSaved[key] = json;
                continue;
            }
            SaveField saveField = field.GetCustomAttribute<SaveField>();
            if (saveField.DefaultValue != null)
            {
                field.SetValue(null, Convert.ChangeType(saveField.DefaultValue, field.FieldType));
            }
            else
            {
                field.SetValue(null, JsonConvert.DeserializeObject(initialValues[field.Name], field.FieldType));
            }
        }
        return hasSave;
    }

    /// <summary>
    /// Writes the fields that changed since the last save, or all of them when force is set.
    /// </summary>
    public static void Save(bool force = false)
    {
        foreach (FieldInfo field in fields)
        {
            string key = GetKey(field);
            string json = JsonConvert.SerializeObject(field.GetValue(null));
            if (!force && lastSaved.TryGetValue(key, out string saved) && saved == json)
            {
                continue;
            }
            PlayerPrefs.SetString(key, Encrypt(json));
            lastSaved[key] = json;
        }
        PlayerPrefs.Save();
    }

    private static string Encrypt(string text)
    {
        if (!ScriptableSingleton<GameSettings>.Instance.SaveEncrypt)
        {
            return text;
        }
        using (Aes aes = CreateAes())
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
        }
    }

    private static string Decrypt(string text)
    {
        if (!ScriptableSingleton<GameSettings>.Instance.SaveEncrypt)
        {
            return text;
        }
        using (Aes aes = CreateAes())
        {
            byte[] bytes = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
        }
    }

    private static Aes CreateAes()
    {
        Aes aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes(ScriptableSingleton<GameSettings>.Instance.SavePassword.PadRight(32, '0').Substring(0, 32));
        aes.Mode = CipherMode.ECB;
        aes.Padding = PaddingMode.PKCS7;
        return aes;
    }
}
