/*
 * Keeps editable copies of config texts as .txt files in a folder under the persistent data path,
 * named after the product. The first request for a name writes the packaged text to its copy;
 * later requests return the copy's content instead, so edits take effect on the next load. The
 * folder path is created lazily and cached, and clearing deletes the files and folder and resets
 * the cache.
 */
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 方便开发时修改内部静态配置的工具类
/// </summary>
public class TestCanChangeConfig
{
    static string m_folderPath;

    public static string FolderPath
    {
        get
        {
            // The cache is reset to null by ClearDeleteTestConfigFiles, so the next access
            // recreates the folder.
            if (string.IsNullOrEmpty(m_folderPath))
            {
                m_folderPath = GetOrCreateTestConfigFolder();
            }

            return m_folderPath;
        }
        private set
        {
            m_folderPath = value;
        }
    }
    
    public static string GetOrWrite_TestConfig(string name, string txtContent)
    {
        var filePath = GetConfigPath(name);
        if (File.Exists(filePath))
        {
            var fileContent = File.ReadAllText(filePath);
            var lines = File.ReadAllLines(filePath);
            // The log shows the file's second line when it has more than one, otherwise the whole
            // content.
            Debug.Log($"<color=yellow>【{name}】这个是读取的测试配置内容:</color> \n{filePath}\n\n{(lines.Length > 1 ? lines[1] : fileContent)}");
            return fileContent;
        }
		//暂时使用不带BOM的写入方式，unity解析文件时不需要BOM
		var utf8WithoutBOM = new UTF8Encoding(false);
        File.WriteAllText(filePath, "", utf8WithoutBOM);
        File.WriteAllText(filePath, txtContent, utf8WithoutBOM);
        Debug.Log($"【{name}】这个是读取的包内配置，并且写入了测试配置 路径=>\n{filePath}");
        return txtContent;
    }

    // 获取指定配置文件的路径
    static string GetConfigPath(string name)
    {
        return FolderPath + "/" + name + ".txt";
    }

    // 获取或创建TestConfig文件夹路径
    static string GetOrCreateTestConfigFolder()
    {
        var folderPath = Application.persistentDataPath + "/" + Application.productName + "_TestConfig";
        // 检查TestConfig文件夹是否已存在
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        return folderPath;
    }

    /// <summary>
    /// 清除可能存在的文件
    /// </summary>
    public static void ClearDeleteTestConfigFiles()
    {
        // Reading FolderPath creates the folder if missing, so here it exists even when no copies
        // were written.
        string[] files = Directory.GetFiles(FolderPath, "*.txt", SearchOption.AllDirectories);
        foreach (string file in files)
        {
            File.Delete(file);
        }

        if (Directory.Exists(m_folderPath))
        {
            Directory.Delete(m_folderPath);
            m_folderPath = null;
        }
    }
}
