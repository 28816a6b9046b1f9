/*
 * Colors this object's Graphic every frame from a toggle's state: OnColor when on, OffColor when
 * off. Start looks for the toggle in the serialized field, then on this object, then in its
 * parents. If none is found, it removes this component at once.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 点击开关接口颜色变换
/// </summary>
[RequireComponent(typeof(Graphic))]
public class UserToggleColor : MonoBehaviour
{
    [SerializeField]
    private Toggle toggle;
    public Color OnColor = new Color(96 / 255f, 146 / 255f, 231 / 255f);
    public Color OffColor = new Color(96 / 255f, 96 / 255f, 96 / 255f);
    Graphic graphic;
    void Start()
    {
        graphic = GetComponent<Graphic>();
        if (!toggle)
        {
            toggle = GetComponent<Toggle>();
        }
        if (!toggle)
        {
            toggle = GetComponentInParent<Toggle>();
        }
        if (!toggle)
        {
            DestroyImmediate(this);
        }
    }
    private void Update()
    {
        graphic.color = toggle.isOn ? OnColor : OffColor;
    }
    private void Reset()
    {
        toggle = GetComponent<Toggle>();
    }
}
