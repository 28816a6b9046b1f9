/*
 * RectTransform property keyed "recttransform_base"; Set swaps the held reference rather than
 * changing the RectTransform itself.
 */
using UnityEngine;

public class HieProperty_RectTransform : Property<RectTransform>
{
    RectTransform rectTransform;

    public override string PropertyType { get; } = "recttransform_base";

    public HieProperty_RectTransform(RectTransform reference)
    {
        this.rectTransform = reference;

        Get = () => rectTransform;
        Set = (RectTransform val) => { rectTransform = val; };
    }
}
