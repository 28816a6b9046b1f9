/*
 * Cross-fades the chosen Graphic to EnterColor while it is hovered and to ExitColor otherwise.
 * Start applies the exit color at once, and OnDestroy removes every enter and exit listener.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 当鼠标悬停于上时的颜色改变
/// </summary>
public class UserHoveredObjectColor : UserDetectable
{
    public Graphic Graphic;
    [Tooltip("鼠标进入时候的颜色")]
    public Color EnterColor = new Color(0.3764f, 0.5725f, 0.9058f);
    [Tooltip("鼠标离开时候的颜色")]
    public Color ExitColor = Color.white;
    public float FadeTime = 0.15f;
    void Start()
    {
        if (Graphic)
        {
            Graphic.color = Color.white;
        }
        OnMouseEnter.AddListener(moouseEnterGraphic);
        OnMouseExit.AddListener(mouseExitGraphic);
        mouseExitGraphic();
    }
    private void OnDestroy()
    {
        OnMouseEnter.RemoveAllListeners();
        OnMouseExit.RemoveAllListeners();
    }
    void mouseExitGraphic()
    {
        if (Graphic)
        {
            // CrossFadeColor tints on top of the graphic's own color. Start sets that color to
            // white, so the tint shows exactly as given.
            Graphic.CrossFadeColor(ExitColor, FadeTime, true, true);
        }
    }
    void moouseEnterGraphic()
    {
        if (Graphic)
        {
            Graphic.CrossFadeColor(EnterColor, FadeTime, true, true);
        }
    }
}
