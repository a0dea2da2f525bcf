/*
 * Loads all configs on start, then logs map 1's name and builds a role from hero 1's initial
 * attributes.
 */
using UnityEngine;

public class TestConfig : MonoBehaviour
{
    void Start()
    {
        ConfigManager.InitLoadAllConfig();
        Debug.Log(ConfigManager.Maps[1].mapName);
        var role = new BaseRoleData();
        role.SetData(ConfigManager.Heros[1].initAttributes);
        Debug.Log(role?.ToString() ?? "");
    }

    void Update()
    {
        
    }
}
