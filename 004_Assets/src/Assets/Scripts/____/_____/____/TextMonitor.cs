/*
 * Copies a source Text, by default the parent's, onto this object's Text every frame. Reset fills
 * both references in the editor, and the copy is skipped while either one is missing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文字信息同步(根据父组件的文字信息同步当前自身的文字)
/// </summary>
[RequireComponent(typeof(Text))]
public class TextMonitor : MonoBehaviour
{

    [SerializeField]
    private Text sizeText;

    [SerializeField]
    private Text displayText;

    private void Reset()
    {
        sizeText = transform.parent.GetComponent<Text>();
        displayText = GetComponent<Text>();
    }

    private void Update()
    {
        if (sizeText && displayText)
        {
            displayText.text = sizeText.text;
        }
    }
}
