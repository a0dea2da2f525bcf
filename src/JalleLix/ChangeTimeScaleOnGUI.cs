/*
 * Draws a draggable IMGUI window that sets Time.timeScale from a fixed list of speeds. OnEnable
 * restores the window position and the expanded flag from PlayerPrefs and builds the grid labels
 * from runSpeedAry. Each OnGUI runs GuiWindow through GUILayout.Window, and GuiWindow switches
 * between a single toggle button and the full speed grid. OnDisable puts the speed back to 1 and
 * saves the window state, and OnDestroy saves it again.
 */
using System.Linq;
using UnityEngine;

namespace JalleLix
{
    /// <summary>
    /// 游戏加速
    /// 对游戏速度进行加速。
    /// </summary>
    public class ChangeTimeScaleOnGUI : MonoBehaviour
    {
        /// <summary>
        /// GUILayout.Window identifies windows by this ID, so another window drawn with the same ID
        /// in the same frame clashes with this one.
        /// </summary>
        [Tooltip("如果GUI没显示，尝试修改这个值：")]
        public int windowID = 11;

        public Rect windowRect;
        [Range(14, 32)]
        public int fontSize = 24; 
        private string[] selectionGridTexts;

        private int indexCache;
        /// <summary>
        /// Index 4 is the entry 1 in runSpeedAry, which is normal speed, so ResetIndex and the
        /// default both mean "unchanged".
        /// </summary>
        public int selectedIndex = 4;
        public float[] runSpeedAry = new float[]
        {
        0.01f,
        0.25f,
        0.5f,
        0.75f,
        1,
        2,
        3,
        4,
        5,
        6,
        7,
        8,
        };

        /// <summary>
        /// The stored value has the form "x_y_flag", for example "120_40_1" for an expanded window
        /// at (120, 40).
        /// </summary>
        const string KEY_ChangeTimeScale_Position = "ChangeTimeScale_Position";
        void Start()
        {

        }
        void OnEnable()
        {
            ReadPosition();
            selectionGridTexts = runSpeedAry.Select(item => item.ToString()).ToArray();
        }

        void OnDisable()
        {
            ResetIndex();
            // Leaves the game at normal speed once the control is switched off.
            ChangeRunSpeed(1);
            SavePosition();
        }

        void OnDestroy()
        {
            SavePosition();
        }

        void SavePosition()
        {
            string result = windowRect.x.ToString()+"_"+windowRect.y.ToString()+"_"+(isShowMore?"1":"0");
            PlayerPrefs.SetString(KEY_ChangeTimeScale_Position, result);
        }
        void ReadPosition()
        {
            // The default "32_32" has only two parts, so on first run isShowMore keeps its field
            // value, false.
            string str = PlayerPrefs.GetString(KEY_ChangeTimeScale_Position, "32_32");
            string[] ary = str.Split('_');

            // Only the position is restored; the width and height keep their serialized values.
            windowRect.position = new Vector2(float.Parse(ary[0]), float.Parse(ary[1]));
            if (ary.Length >= 3)
            {
                isShowMore = ary[2]=="1";
            }
        }


        void OnGUI()
        {
            // GUILayout.Window returns the rect after any drag, so storing it back keeps the
            // window where the user moved it.
            windowRect = GUILayout.Window(windowID, windowRect, GuiWindow, "Time Scale");
        }

        bool isSetFontSize;
        bool isShowMore;

        float runSpeed;
        string btnContent = "";

        void GuiWindow(int id)
        {
            // This writes to the shared GUI.skin once, so it also changes other IMGUI labels and
            // buttons, and later edits to fontSize are not applied.
            if (!isSetFontSize)
            {
                GUI.skin.label.fontSize = fontSize;
                GUI.skin.button.fontSize = fontSize;
                isSetFontSize = true;
            }

            btnContent = isShowMore ? "设置TimeScale-●" : "设置TimeScale-○";
            if (GUILayout.Button(btnContent))
            {
                isShowMore = !isShowMore;
                if (!isShowMore)
                {
                    // The stored height is shrunk so the collapsed window does not keep the
                    // expanded grid's height.
                    windowRect.height = 32;
                }
                else
                {
                    // Rebuilding the labels on expand picks up any Inspector edits to runSpeedAry.
                    selectionGridTexts = runSpeedAry.Select(item => item.ToString()).ToArray();
                }
            }

            windowRect.x = Mathf.Clamp(windowRect.x, 0, Screen.width - windowRect.width);
            windowRect.y = Mathf.Clamp(windowRect.y, 0, Screen.height - windowRect.height);
            // Only the top 40 pixels act as the drag handle, which covers the toggle button.
            GUI.DragWindow(new Rect(0, 0, windowRect.width, 40));


            // A collapsed window stops here, after clamping and drag setup, so it shows only the
            // toggle button.
            if (isShowMore == false)
                return;

            GUILayout.Label("<b>加速TimeScale :" + Time.timeScale.ToString() + "</b>");
            GUILayout.Space(4);

            if (GUILayout.Button("Reset=>1"))
            {
                ResetIndex();
                ChangeRunSpeed(1);
            }
            GUILayout.Space(4);


            // Comparing against the previous index means timeScale is written only on a click, not
            // every frame.
            indexCache = selectedIndex;
            // With 4 columns the 12 default speeds form 3 rows.
            selectedIndex = GUILayout.SelectionGrid(selectedIndex, selectionGridTexts, 4);
            if (indexCache != selectedIndex)
            {
                Debug.Log("Time.TimeScale=" + runSpeed.ToString() + "Index=>" + selectedIndex.ToString());
                runSpeed = runSpeedAry[selectedIndex];
                ChangeRunSpeed(runSpeed);
            }
        }

        void ResetIndex()
        {
            selectedIndex = 4;//默认是Index==4的那个
        }

        void ChangeRunSpeed(float runSpeed)
        {
            Time.timeScale = runSpeed;
        }
    }
}
