/*
 * Loads every config table into static properties. Text assets from the configured resources
 * folder are optionally swapped for editable test copies in debug mode, decrypted when encryption
 * is on, and stored under their capitalized asset name. Each public property is then matched by
 * its element type's name to one of those texts and parsed as a JSON array: dictionaries are keyed
 * by their ConfigKey field, and other properties take the array's first element. LanguageMag reads
 * the Desc table, so it works only after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Configs;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ConfigManager
{
    [ConfigKey(Key = "giftId")]
    public static Dictionary<int, Configs.Cdkey> Cdkeys { get; private set; }
    [ConfigKey(Key = "skillId")]
    public static Dictionary<int, Configs.Skill> Skills { get; private set; }
    [ConfigKey(Key = "conditionId")]
    public static Dictionary<int, Configs.SkillCondition> SkillConditions { get; private set; }
    [ConfigKey(Key = "skillLv")]
    public static Dictionary<int, Configs.SkillLv> SkillLvs { get; private set; }
    [ConfigKey(Key = "ComposeId")]
    public static Dictionary<int, ComposeSkill> ComposeSkills { get;  private set; }
    [ConfigKey(Key = "mapId")]
    public static Dictionary<int, Configs.Map> Maps { get;  private set; }
    /// <summary>
    /// Has no ConfigKey and is not a collection, so it is filled from the first element of the
    /// array in the text named TestMap2_.
    /// </summary>
    public static TestMap2_ TestMap2_ { get; private set; }
    [ConfigKey(Key = "taskId")]
    public static Dictionary<int, Configs.Task> Tasks { get; private set; }
    [ConfigKey(Key = "Id")]
    public static Dictionary<string, Desc> Descs { get; private set; }
    [ConfigKey(Key = "monsterId")]
    public static Dictionary<int, Monster> Monsters { get; private set; }
    [ConfigKey(Key = "bossId")]
    public static Dictionary<int, Boss> Bosss { get; private set; }
    [ConfigKey(Key = "shopItemId")]
    public static Dictionary<int, Configs.Shop> Shops { get; private set; }
    [ConfigKey(Key = "combineId")]
    public static Dictionary<int, CombineAward> CombineAwards { get; private set; }
    [ConfigKey(Key = "equipQualityLv")]
    public static Dictionary<int, EquipQuality> EquipQualitys { get; private set; }
    [ConfigKey(Key = "equipStarLv")]
    public static Dictionary<int, EquipStar> EquipStars { get; private set; }
    [ConfigKey(Key = "equipId")]
    public static Dictionary<int, Equip> Equips { get; private set; }
    [ConfigKey(Key = "heroQualityLv")]
    public static Dictionary<int, HeroQuality> HeroQualitys { get; private set; }
    [ConfigKey(Key = "heroId")]
    public static Dictionary<int, Hero> Heros { get; private set; }
    [ConfigKey(Key = "heroLv")]
    public static Dictionary<int, HeroLv> HeroLvs { get; private set; }
    [ConfigKey(Key = "skillLv")]
    public static Dictionary<int, HeroSkillLv> HeroSkillLvs { get; private set; }
    [ConfigKey(Key = "attributeId")]
    public static Dictionary<int, Configs.Attribute> Attributes { get; private set; }
    [ConfigKey(Key = "statusId")]
    public static Dictionary<int, Status> Statuss { get; private set; }
    [ConfigKey(Key = "itemId")]
    public static Dictionary<int, Configs.Item> Items { get; private set; }
    /// <summary>
    /// Must run before any property below is read. A property with no matching text, or a
    /// dictionary without ConfigKey, keeps its earlier value, which is null before the first load;
    /// each call rebuilds every matched dictionary from scratch.
    /// </summary>
    public static void InitLoadAllConfig()
    {
        #region 内部解密方法
        // Base64-decodes the text, decrypts it as AES in ECB mode with PKCS7 padding and a key
        // from GetKeyBytes, and reads the bytes as UTF-8; null or empty text is returned as is.
        // Malformed Base64 throws, which aborts the whole load.
        string Decrypt(string str, string configPassword)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            AesCryptoServiceProvider AES = new AesCryptoServiceProvider();
            AES.Key = GetKeyBytes(configPassword);     // 解密需要和加密相同 秘钥比对
            AES.Mode = CipherMode.ECB; // 和加密的保持严格一致（ECB、CBC、.... 等等）
            AES.Padding = PaddingMode.PKCS7; // 和加密的保持严格一致（Pkcs7、Zeros、....等等）
            ICryptoTransform transform = AES.CreateDecryptor();
            byte[] strByteArray = Convert.FromBase64String(str);
            byte[] decryResult = transform.TransformFinalBlock(strByteArray, 0, strByteArray.Length);
            AES.Clear();
            AES.Dispose();
            return Encoding.UTF8.GetString(decryResult);
        }
        // Forces the password to exactly 32 characters: shorter ones are right-padded with '0'
        // ("abc" becomes "abc" followed by 29 zeros), longer ones are cut. An ASCII password gives
        // 32 bytes, an AES-256 key; each non-ASCII character takes more than one UTF-8 byte and
        // lengthens the key.
        byte[] GetKeyBytes(string configPassword)
        {
            string str = configPassword;
            if (str.Length < 32)
            {
                str = str.PadRight(32, '0');
            }
            if (str.Length > 32)
            {
                str = str.Substring(0, 32);
            }
            return Encoding.UTF8.GetBytes(str);
        }
        #endregion
        
        // Maps capitalized asset name to final plain text; the reflection pass below looks
        // properties up here.
        var textDict = new Dictionary<string, string>();

        //读取资源文件，格式化字符
        var textAssets = Resources.LoadAll<TextAsset>(ScriptableSingleton<GameSettings>.Instance.projectConfigFolderPath);
        foreach (var item in textAssets)
        {
            // Capitalizes only the first letter, so asset "skill" is stored as "Skill", the same
            // form built from type names below; assets "skill" and "Skill" would collide and Add
            // below would throw.
            var name = item.name.First().ToString().ToUpper() + item.name.Substring(1);
            var text = item.text;
            
            //游戏在编辑器下会帮助写入测试文件，进而读取
            if (ScriptableSingleton<GameSettings>.Instance.Mode == RuntimeMode.Debug)
            {
                //方便测试配置，读取测试文件内的配置
                text = TestCanChangeConfig.GetOrWrite_TestConfig(item.name, text);
            }
            
            // Runs after the test-file swap, so a test copy holds the same still-encrypted text
            // the asset had and must be edited in that form when encryption is on.
            if (ScriptableSingleton<GameSettings>.Instance.ConfigIsEncrypt)
            {
                text = Decrypt(text, ScriptableSingleton<GameSettings>.Instance.ConfigPassword);
            }

            textDict.Add(name, text);
        }
        
        //如果不是测试模式，删除可能存在的测试配置文件
        if (ScriptableSingleton<GameSettings>.Instance.Mode != RuntimeMode.Debug)
        {
            // Afterwards a later debug run finds no copies and rewrites them from the current
            // assets.
            TestCanChangeConfig.ClearDeleteTestConfigFiles();
        }
        
        //逐个反射解析
        var propertyInfos = typeof(ConfigManager).GetProperties();
        foreach (var item in propertyInfos)
        {
            var genericType = item.PropertyType;

            var isDictionary = false;
            
            //如果是集合类型，分析具体类型
            if (typeof(ICollection).IsAssignableFrom(item.PropertyType))
            {
                //If the type is a dictionary (only dictionaries can contain values)
                isDictionary =  typeof(IDictionary).IsAssignableFrom(item.PropertyType);
                //Gets the generic type of the ICollection OR the Value type if type is a dictionary.
                //sample: `int[]` has a single generic type of `int`.
                //Sample: `Dictionary<int, string>` has 2 generics. int and string.
                //The genericIndex is the index of the generic type we want. Since we want the dictionary value, we want the 1st index.
                var genericIndex = isDictionary ? 1 : 0;
                genericType = item.PropertyType.GenericTypeArguments[genericIndex];
            }
            
            //如果获取类型失败，显示错误
            if (genericType == null)
            {
                Debug.LogWarning("cannot find config genericType = " + genericType);
                continue;
            }
            
            // Built like the asset names, so Dictionary<int, Configs.Skill> looks for text
            // "Skill"; the value type, not the property name, picks the asset.
            var name = genericType.Name.First().ToString().ToUpper() + genericType.Name.Substring(1);
            
            //如果配置数据不存在，显示错误
            if (textDict.TryGetValue(name, out var value) == false)
            {
                Debug.LogWarning("cannot find config name = " + name);
                continue;
            }
            
            if (isDictionary)
            {
                //如果获取的是字典类型，需要处理Key
                var attributes = item.GetCustomAttributes(typeof(ConfigKey), true);

                if (attributes.Length == 0)
                {
                    Debug.Log("dictionary field must has attribute ConfigKey");
                    continue;
                }

                // The JSON field read from each row as its key, e.g. "skillId" for Skills.
                var key = (attributes[0] as ConfigKey).Key;

                // A fresh empty dictionary of the property's exact type, so reloading replaces
                // rather than merges.
                var obj = Activator.CreateInstance(item.PropertyType);
                var dictionary = (IDictionary)obj;

                var keyType = item.PropertyType.GenericTypeArguments[0];

                // Dictionary texts must be a JSON array of row objects, or JArray.Parse throws.
                var arrayData = JArray.Parse(value);

                foreach (var jToken in arrayData)
                {
                    // For Skills, a row {"skillId": 3, ...} gives key 3 as int and the whole row
                    // converted to Configs.Skill as value; a row lacking the key field makes
                    // jToken[key] null, so this line throws.
                    var tempKey = jToken[key].ToObject(keyType);                //属性
                    var tempValue = jToken.ToObject(genericType);               //值
                    
                    try
                    {
                        // A duplicate key makes Add throw; the error is logged and the later row
                        // dropped, so the first row with a given key wins.
                        dictionary.Add(tempKey, tempValue);
                    }
                    catch (System.Exception e)
                    {
                       UnityEngine.Debug.LogError("加载配置错误：" + e.Message);
                        continue;
                    }
                }

                item.SetValue(null, dictionary);
            }
            else
            {
                //如果不是字典，正常解析
                var arrayData = JArray.Parse(value);
                // An empty array leaves the property unassigned; rows after the first are ignored.
                if (arrayData.Count >= 1)
                {
                    var result = arrayData[0].ToObject(item.PropertyType);
                    item.SetValue(null, result);
                }
            }
        }
    }
    public class LanguageMag
    {
        /// <summary>
        /// Returns the cn field for simplified Chinese and english for English; an empty string
        /// when the key is missing or the language is any other.
        /// </summary>
        public static string Get(string key)
        {
            // Descs is null until InitLoadAllConfig has loaded the Desc table, and this call then
            // throws.
            ConfigManager.Descs.TryGetValue(key, out Desc desc);
            if (desc != null)
            {
                if (ScriptableSingleton<GameSettings>.Instance.DefaultLanguage == LocalizationLanguage.ChineseSimplified)
                {
                    return desc.cn;
                }
                else if (ScriptableSingleton<GameSettings>.Instance.DefaultLanguage == LocalizationLanguage.English)
                {
                    return desc.english;
                }
            }
            return "";
        }
    }
}
