/*
 * Wires a UI button to a method-type property: Start subscribes the click, SetProperty supplies
 * the target and labels, and each click runs its Action.
 */
using CalraRio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 绘制方法的展示
/// </summary>
public class HiePropertyDrawer_Button : PropertyDrawer
{
    private HieProperty_Button reference;
    [SerializeField]
    private Button btn;
    [SerializeField]
    private Text btnText;

    void Start()
    {
        btn.onClick.AddListener(OnButtonCLicked);
    }

    /// <summary>
    /// 当点击的时候
    /// </summary>
    private void OnButtonCLicked()
    {
        reference?.Action();
    }

    /// <summary>
    /// Clicks before this call do nothing because reference is still null.
    /// </summary>
    public override void SetProperty(IProperty property)
    {
        reference = property as HieProperty_Button;
        FieldText.text = reference.FieldName;
        btnText.text = reference.ButtonText;
    }
}
