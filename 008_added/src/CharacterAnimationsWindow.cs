/*
 * A pick list of a character's animations. SetOn destroys the old buttons, clones the hidden
 * prefab once per animation name with a translated label, and shows the window. Clicking a button
 * creates that motion on the main channel, then Close destroys the clones, forgets the target and
 * hides the window. Init hides the prefab and the window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 插入动画的窗口：列出角色的动画，点选一个后插入到该角色动作通道里点击的时间上
/// </summary>
public class CharacterAnimationsWindow : MonoBehaviour
{
    /// <summary>一个动画的按钮（子物体的 Text 显示名称），列表项由它复制</summary>
    [SerializeField]
    private Button prefab;
    private TimelineGUI_Character target;
    private readonly List<Button> items = new List<Button>();

    public void Init()
    {
        prefab.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public void SetOn(TimelineGUI_Character timeline)
    {
        target = timeline;
        Clear();
        foreach (string motion in timeline.Ctrl.GetAnimations())
        {
            Button item = Instantiate(prefab, prefab.transform.parent);
            item.name = motion;
            item.GetComponentInChildren<Text>(true).text = Global.EditorConf.GetTranslateCH(motion);
            // motion is the foreach variable, so each lambda captures its own animation name.
            item.onClick.AddListener(() => Pick(motion));
            item.gameObject.SetActive(true);
            items.Add(item);
        }
        gameObject.SetActive(true);
    }

    private void Pick(string motion)
    {
        target.ChanelMain.CreateMotion(motion);
        Close();
    }

    public void Close()
    {
        Clear();
        target = null;
        gameObject.SetActive(false);
    }

    private void Clear()
    {
        foreach (Button item in items)
            Destroy(item.gameObject);
        items.Clear();
    }
}
