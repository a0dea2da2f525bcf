/*
 * Shows floating text on a UI canvas, one prefab per type index. While enabled, it listens for the
 * ShowNumberText and ShowStringText messages. Each message takes a pooled UIText for that type, or
 * instantiates the prefab if the pool is empty. It places the text at the given world point under
 * this transform, jitters it sideways and tweens its anchored position by animatorOffset. When the
 * tween ends, the text is blanked, scaled to zero and pushed back onto its type's queue, so Awake
 * must run before any message arrives.
 */
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数值飘字 2D
/// </summary>
public class TextShow2D : MonoBehaviour
{
    /// <summary>
    /// Pairs a prefab with a type index; typeIndex is overwritten with the entry's array position
    /// each time that entry is used.
    /// </summary>
    [System.Serializable]
    public class PrefabText
    {
        public UIText prefabText;
        public int typeIndex;
    }

    public Vector3 animatorOffset = Vector3.up * 128; //位移补偿
    public float animatorTime = 0.6f; //动画播放时间
    public Ease easeType = Ease.Linear; //动画类型
    public float randomX = 128; //随机 X 偏移范围 补偿
    public float animatorScaleTime = 0.3f;

    public bool isAnimatorScale = false;
    public PrefabText[] prefabTexts = new PrefabText[1]; //不同类型的预制体

    /// <summary>
    /// Entry i holds finished texts of type i waiting for reuse; the list is grown on demand by
    /// ShowStringText.
    /// </summary>
    private List<Queue<UIText>> queueTextList; //字符串队列数组

    Queue<StringBuilder> stringBuilders = new Queue<StringBuilder>();

    private void Awake()
    {
        queueTextList = new List<Queue<UIText>>();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    void OnEnable()
    {
        Messenger.AddListener<Vector3, double, int>(nameof(ShowNumberText), ShowNumberText);
        Messenger.AddListener<Vector3, string, int>(nameof(ShowStringText), ShowStringText);
    }

    void OnDisable()
    {
        Messenger.RemoveListener<Vector3, double, int>(nameof(ShowNumberText), ShowNumberText);
        Messenger.RemoveListener<Vector3, string, int>(nameof(ShowStringText), ShowStringText);
    }

    /// <summary>
    /// 数值
    /// </summary>
    /// <param name="point">世界坐标</param>
    /// <param name="value">数值</param>
    /// <param name="typeIndex">类型索引</param>
    void ShowNumberText(Vector3 point, double value, int typeIndex)
    {
        // Positive values get a plus sign and all values use one decimal: 12.345 gives "+12.3", -5
        // gives "-5.0" and 0 gives "0.0" with no sign.
        if (value > 0)
        {
            StringBuilder stringBuilder = GetSB();
            stringBuilder.Clear();
            stringBuilder.Append("+").Append(value.ToString("0.0"));
            ShowStringText(point, stringBuilder.ToString(), typeIndex);
            // The builder can go back to the pool here because its content was already copied out
            // by ToString.
            stringBuilders.Enqueue(stringBuilder);
        }
        else
        {
            ShowStringText(point, value.ToString("0.0"), typeIndex);
        }
    }

    /// <summary>
    /// 字符串
    /// </summary>
    /// <param name="point">目标位置</param>
    /// <param name="value">字符串</param>
    /// <param name="typeIndex">类型索引</param>
    void ShowStringText(Vector3 point, string value, int typeIndex)
    {
        // Pads the list so index typeIndex exists: with an empty list and typeIndex 2, three
        // queues are added. A negative index adds nothing and is then rejected by the range check,
        // while an index past prefabTexts still adds queues but shows nothing.
        while (queueTextList.Count < typeIndex + 1)
        {
            queueTextList.Add(new Queue<UIText>());
        }

        if (typeIndex >= 0 && typeIndex < prefabTexts.Length)
        {
            Queue<UIText> queueText = queueTextList[typeIndex];
            PrefabText prefabText = prefabTexts[typeIndex];
            prefabText.typeIndex = typeIndex;
            UIText textCpt = queueText.Count > 0 ? queueText.Dequeue() : CreateNewText(prefabText.prefabText);
            // Parenting with worldPositionStays false keeps the prefab's local layout; the world
            // position is then set directly to the requested point.
            textCpt.transform.SetParent(this.transform, false);
            textCpt.transform.SetAsLastSibling(); //调整到最后 避免被遮挡
            textCpt.transform.position = point;
            textCpt.SetText(value);
            // Reset needed because texts come back from the pool at zero scale.
            textCpt.transform.localScale = Vector3.one;
            if (isAnimatorScale)
            {
                textCpt.transform.localScale = Vector3.zero;
                textCpt.transform.DOScale(prefabText.prefabText.transform.localScale, animatorScaleTime);
            }

            // Random.value lies in [0, 1], so the shift is within ±randomX/2; the default 128
            // gives ±64 units.
            textCpt.rectTransform.anchoredPosition3D += (Random.value - 0.5f) * Vector3.right * randomX;
            //这之后计算显示偏移
            Vector3 target = textCpt.rectTransform.anchoredPosition3D + animatorOffset;
            //创建动画
            textCpt.rectTransform.DOAnchorPos3D(target, this.animatorTime).SetEase(easeType)
                .OnComplete(() =>
                {
                    // Pooled texts stay active and are hidden only by empty text and zero scale;
                    // the lambda returns each text to the queue it was taken from.
                    textCpt.text = "";
                    textCpt.transform.localScale = Vector3.zero;
                    queueText.Enqueue(textCpt);
                });
        }
    }

    StringBuilder GetSB()
    {
        if (stringBuilders.Count > 0)
        {
            return stringBuilders.Dequeue();
        }

        return new StringBuilder();
    }

    UIText CreateNewText(UIText prefabText)
    {
        var newText = Object.Instantiate(prefabText);
        // Activating the clone lets an inactive prefab still produce a visible text.
        newText.gameObject.SetActive(true);
        return newText;
    }
}
