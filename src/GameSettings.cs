using UnityEngine;
using UnityEngine.U2D;

[CreateAssetMenu(fileName = "GameSettings", menuName = "ScriptableObject/GameSettings")]
public class GameSettings : ScriptableSingleton<GameSettings>
{
  //启用存档加密
  //使用方法：string ciphertext = ScriptableSingletonGameSettings.Instance.SaveEncrypt ? AESUtility.AESEncode(rawtext) : rawtext;
  public bool SaveEncrypt;

  //启用配置加密
  //使用情况：建议转表导出的第一行不留空，然后用excel打开csv文件，在第一行随意输入一些内容再删掉，再另存为csv，这样就可以让表格文件自动变换编码格式
  //使用方法：go to GameFramework->TableGeneratorWindow->Encrypt as you need
  public bool ConfigIsEncrypt;

  //模式
  //施工期：方便开发
  //测试期：可以看log，可以见到测试面板
  //正式期：方便玩家
  public RuntimeMode Mode;

  //默认语言
  //用于：QFramework.LanguageKit中的代码样例以及ScriptableSingletonGameSettings.LanguageResource
  public LocalizationLanguage DefaultLanguage;

  //配置国际化语言文件
  public TextAsset LanguageResource;

  //语音文件引用表位置
  public string AudioFilePath;

  //预设引用表位置
  public string PrefabPath;

  //默认字体
  public Font DefaultFont;

  //默认按钮声音
  public AudioClip DefaultButtonSound;

  [HideInInspector]
  public bool AllowPlayerClick = true;

  /// <summary>
  /// Encryption passwords are held in this serialized asset.
  /// </summary>
  public string SavePassword = "SAVE_PASSWORD_PLACEHOLDER"; //用于加解密的密码
  public SaveType SaveType = SaveType.ByFields; //存储方式（先取消，存档量小不必要）

  public string ConfigPassword = "CONFIG_PASSWORD_PLACEHOLDER"; //用于加解密的密码

  //项目ScriptObject单例配置文件夹的路径（用于代码生成）
  //If you put assets folders under the path "Assets/BundleRes", you can fill this string as AssetPathName(file path) "BundleRes".
  //If you put assets folders under the path "Assets", you can leave this string empty.
  public string projectConfigFolderPath;
  /// <summary>
  /// The reference resolution that the UI is designed against, in portrait orientation.
  /// </summary>
  public Vector2 DesignResolution = new Vector2(750, 1334);

  public SpriteAtlas SA_MapAndHero;
  public SpriteAtlas SA_BattleSkill_Icons;
  public SpriteAtlas SA_Equip;

  [SerializeField]
  [TextArea]
  internal string gm_contactInfo;
  [SerializeField]
  [TextArea]
  internal string gm_contactInfo_urlStr;
}
