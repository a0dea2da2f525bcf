/*
 * Pools instances of a prefab and hands out their T component, reusing hidden ones before creating
 * more. objList holds every instance the pool has made: recycled ones go to the front, and
 * handed-out ones go to the back. GetObj only looks at the front entry. So reuse depends on
 * Recycle or RecycleAll having put an inactive object there.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 物体池
/// </summary>
/// <typeparam name="T"></typeparam>
public class GObjPool<T> where T : Component
{
	public GameObject prefabObj;

	// 最近回收的物体 列表在最前面
	private List<T> objList = new List<T>();

    public GObjPool(GameObject prefabObj)
    {
        this.prefabObj = prefabObj;
    }

    /// <summary>
    /// 获取物体
    /// </summary>
    /// <returns></returns>
    [UnityEngine.Scripting.Preserve]
	public T GetObj()
	{
		if(objList.Count > 0)
		{
			var obj = objList[0];
            // Only index 0 is checked. If the front entry is active, a new instance is made even
            // when an inactive one sits further back.
            if (!obj.gameObject.activeInHierarchy)
            {
                // Moving the reused object to the back keeps the next recycled or inactive object
                // at the front for the following call.
                objList.RemoveAt(0);
                objList.Add(obj);
                obj.gameObject.SetActive(true);
                return obj;
            }
        }

		var goObj = Object.Instantiate(prefabObj);
		// The name is the list size after adding. For example, with 3 pooled objects the new one
		// is named "4".
		goObj.name = (objList.Count + 1).ToString();
		goObj.SetActive(true);
		var t = goObj.GetComponent<T>();
		objList.Add(t);
		return t;
	}

    /// <summary>
    /// 回收物体
    /// </summary>
    /// <param name="obj"></param>
    [UnityEngine.Scripting.Preserve]
    public void Recycle(T obj)
    {
        objList.Remove(obj);
        // Inserting at the front is what lets GetObj find this object on its next call.
        objList.Insert(0, obj);
        obj.gameObject.SetActive(false);
    }

    /// <summary>
    /// 回收所有物体
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public void RecycleAll()
	{
		// The copy is re-added in the same order, each one deactivated, so every entry counts as
		// reusable from the front.
		var list = new List<T>(objList);
        objList.Clear();
        while (list.Count > 0)
        {
            var obj = list[0];
            obj.gameObject.SetActive(false);
            objList.Add(obj);
			list.RemoveAt(0);
        }
    }
}
