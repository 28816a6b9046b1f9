/*
 * Three label components that show a font's display name for the font identifier held by another
 * text component. Each polls in FixedUpdate and acts only when the followed text is non-empty and
 * differs from the last value handled. It then looks up the display name through FontManager and
 * caches the value. FontNameLabel follows a TMP text on the parent and also switches its own font.
 * FontNameLabelDisplay reads the nearest TMP text on itself or a parent into a UGUI Text, changing
 * text only. FontNameLabelUGUI follows a UGUI Text on the parent and writes to TMP.
 */
using System;
using ffmpeg;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using CalraRio.Unity;

[DisallowMultipleComponent]
[RequireComponent(typeof(TMP_Text))]
public class FontNameLabel : MonoBehaviour
{
    [SerializeField]
        TMP_Text txtComponent;

    [SerializeField]
        TMP_Text follow;

    protected TMP_Text m_TextComponent
    {
        get
        {
            // When the field is unassigned, falls back to the TMP text on this object and stores
            // it, so later reads skip the lookup.
            if (!txtComponent)
            {
                return txtComponent = GetComponent<TMP_Text>();
            }
            else
            {
                return txtComponent;
            }
        }
    }

    protected TMP_Text m_Follow
    {
        get
        {
            if (!follow)
            {
                // Follows the parent's TMP text when no target is assigned in the inspector.
                return follow = transform.parent.GetComponent<TMP_Text>();
            }
            else
            {
                return follow;
            }
        }
    }

    protected string fontString
    {
        get
        {
            return m_Follow?.text;
        }
    }

    protected string displayedName = string.Empty;

    void FixedUpdate()
    {
        // Comparing with displayedName makes the update run once per change of the followed text,
        // not on every physics step.
        if (string.IsNullOrEmpty(fontString)||fontString.Equals(displayedName)) return;
        m_TextComponent.text = FontManager.GetDisplayName(fontString);
        // The returned font is cast to TMP_FontAsset so the label is drawn in the font it names.
        m_TextComponent.font = (TMP_FontAsset)FontManager.GetVisionFont(fontString);
        displayedName = fontString;
        Debug.Log(name+"Reset "+displayedName);
    }
}

public class FontNameLabelDisplay : MonoBehaviour
{
    TMP_Text tmpro;
    Text m_TextComponent;
    string fontString
    {
        get
        {
            return tmpro.text;
        }
    }

    string displayedName = string.Empty;

    void Start()
    {
        // GetComponentInParent checks this object first, then its parents, so a TMP text on the
        // same object wins.
        tmpro = GetComponentInParent<TMP_Text>();
        m_TextComponent = GetComponent<Text>();
    }

    void FixedUpdate()
    {
        if (string.IsNullOrEmpty(fontString)||fontString.Equals(displayedName)) return;
        // Only the text changes here; the UGUI label keeps its own font.
        m_TextComponent.text = FontManager.GetDisplayName(fontString);
        displayedName = fontString;
    }
}

[DisallowMultipleComponent]
[RequireComponent(typeof(TMP_Text))]
public class FontNameLabelUGUI : MonoBehaviour
{
    [SerializeField]
    TMP_Text txtComponent;

    [SerializeField]
    Text follow;

    protected TMP_Text m_TextComponent
    {
        get
        {
            if (!txtComponent)
            {
                return txtComponent = GetComponent<TMP_Text>();
            }
            else
            {
                return txtComponent;
            }
        }
    }

    protected Text m_Follow
    {
        get
        {
            if (!follow)
            {
                // Same default as FontNameLabel, but the followed component is a UGUI Text on the
                // parent.
                return follow = transform.parent.GetComponent<Text>();
            }
            else
            {
                return follow;
            }
        }
    }

    protected string fontString
    {
        get
        {
            return m_Follow?.text;
        }
    }

    protected string displayedName = string.Empty;

    void FixedUpdate()
    {
        if (string.IsNullOrEmpty(fontString)||fontString.Equals(displayedName)) return;
        // Display name and font are set together, then the identifier is cached so unchanged text
        // is skipped on later steps.
        m_TextComponent.text = FontManager.GetDisplayName(fontString);
        m_TextComponent.font = (TMP_FontAsset)FontManager.GetVisionFont(fontString);
        displayedName = fontString;
    }
}
