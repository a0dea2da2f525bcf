/*
 * Shows floating integer numbers as world-space UI Text, with a separate prefab and pool per type
 * index, driven by the ShowNumberText message while enabled. A message reuses a queued Text or
 * instantiates one, places it at the point, activates it and jitters it sideways. It then moves it
 * locally by animatorOffset. On every tween update the text turns to face the main camera, and on
 * completion it is cleared, deactivated and queued again for that type.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数值飘字
/// </summary>
public class TextShow3D : MonoBehaviour
{
    [System.Serializable]
    public class PrefabText
    {
        public Text prefabText;
        public int typeIndex;
    }

    public Vector3 animatorOffset = Vector3.up * 6; //位移补偿
    public float animatorTime = 0.6f; //动画播放时间
    public Vector3 lookAtDir = Vector3.up; //看向摄像机 方向
    public Ease easeType = Ease.Linear; //动画类型
    public float randomX = 3; //随机 X 偏移范围 补偿
    public float animatorScaleTime = 0.3f;

    public bool isAnimatorScale = false;
    public PrefabText[] prefabTexts = new PrefabText[1]; //不同类型的预制体

    /// <summary>
    /// Entry i holds inactive texts of type i; grown on demand so queueTextList[typeIndex] is
    /// valid.
    /// </summary>
    private List<Queue<Text>> queueTextList; //字符串队列数组

    private void Awake()
    {
        queueTextList = new List<Queue<Text>>();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    void OnEnable()
    {
        Messenger.AddListener<Vector3, int, int>(nameof(ShowNumberText), ShowNumberText);
    }

    void OnDisable()
    {
        Messenger.RemoveListener<Vector3, int, int>(nameof(ShowNumberText), ShowNumberText);
    }

    void ShowNumberText(Vector3 point, int value, int typeIndex)
    {
        // Same padding as the 2D version: a negative index adds nothing, and an index past
        // prefabTexts adds queues without showing anything.
        while (queueTextList.Count < typeIndex + 1)
        {
            queueTextList.Add(new Queue<Text>());
        }

        if (typeIndex >= 0 && typeIndex < prefabTexts.Length)
        {
            Queue<Text> queueText = queueTextList[typeIndex];
            PrefabText prefabText = prefabTexts[typeIndex];
            prefabText.typeIndex = typeIndex;
            Text textCpt = queueText.Count > 0 ? queueText.Dequeue() : CreateNewText(prefabText.prefabText);
            textCpt.transform.SetParent(this.transform, false);
            textCpt.transform.position = point;
            textCpt.text = value.ToString();
            // Needed because finished texts are deactivated before being queued and fresh clones
            // keep the prefab's active state.
            textCpt.gameObject.SetActive(true);
            // Without scale animation the scale is left as the pooled or cloned object has it.
            if (isAnimatorScale)
            {
                textCpt.transform.localScale = Vector3.zero;
                textCpt.transform.DOScale(prefabText.prefabText.transform.localScale, animatorScaleTime);
            }

            // Local shift within ±randomX/2, so the default 3 gives up to 1.5 units either side.
            textCpt.transform.localPosition += (Random.value - 0.5f) * Vector3.right * randomX;
            //这之后计算显示偏移
            Vector3 target = textCpt.transform.localPosition + animatorOffset;
            //创建动画
            textCpt.transform.DOLocalMove(target, this.animatorTime).SetEase(easeType)
                .OnUpdate(() => { textCpt.transform.LookAt(Camera.main.transform, lookAtDir); })
                .OnComplete(() =>
                {
                    textCpt.text = "";
                    textCpt.gameObject.SetActive(false);
                    queueText.Enqueue(textCpt);
                });
        }
    }

    Text CreateNewText(Text prefabText)
    {
        return Instantiate(prefabText);
    }
}
