/*
 * UI graphic that feeds a grid-line shader. At Start and on every rect size change it makes sure a
 * material exists, creating one from the LineGridShader when none is set. It then writes color,
 * fill color, threshold and line count to it, and writes nothing if the shader cannot be found.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Ruler Image")]
public class EulerImage : Graphic
{
    [SerializeField][Range(1, 100)] float pixels = 1f;
    [SerializeField] [Range(0, 1)] float m_Size = 0.95f;
    [SerializeField] bool m_AutoSize = true;
    [SerializeField] float m_LineCount = 10;
    [SerializeField] bool m_AutoCountBySize = true;
    [SerializeField] Color m_FillColor = new Color(1, 1, 1, 0);


    protected override void Start()
    {
        Redraw();
    }
    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        Redraw();
    }

    private void Redraw()
    {
        if (testMaterial())
        {
            //自适应
            if (m_AutoSize)
            {
                var rect = base.rectTransform.rect;
                Vector2 size = rect.size;
                // Threshold = pixels × line count / rect width, e.g. 2 × 10 / 400 = 0.05, clamped
                // to 0..1.
                float size1 = pixels * m_LineCount / size.x;
                m_Size = Mathf.Clamp01(size1);
            }

            material.SetColor("_Color", base.color);
            material.SetColor("_Fill", m_FillColor);
            material.SetFloat("_threshold", m_Size);
            material.SetFloat("_lineCount", m_LineCount);
        }
    }

    internal void SetLineCont(float lines)
    {
        m_LineCount = lines;
        Redraw();
    }

    private bool testMaterial()
    {
        if (!m_Material)
        {
            var shader = Shader.Find("vision/LineGridShader");
            if (shader)
            {
                material = new Material(shader);
                return true;
            }
        }
        return m_Material;
    }
}
