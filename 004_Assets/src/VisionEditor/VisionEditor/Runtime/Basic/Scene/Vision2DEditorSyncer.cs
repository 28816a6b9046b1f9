/*
 * Mirrors every MonoVisionCanvas under D2_Root with a RawImage under this object. Each FixedUpdate
 * compares the canvases found against the dictionary, destroys images whose canvas is gone, and
 * creates images for new canvases. It then copies each canvas's position, rotation, background
 * color and alpha onto its image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vision.Editor;

public class Vision2DEditorSyncer:MonoBehaviour
{
    public Transform D2_Root;
    private Dictionary<MonoVisionCanvas, RawImage> datas = new Dictionary<MonoVisionCanvas, RawImage>();

	void FixedUpdate ()
	{
        var m_Canvass = D2_Root.GetComponentsInChildren<MonoVisionCanvas>();
        // Canvases that already have an image; the other canvases found this pass are the new
        // ones.
        List<MonoVisionCanvas> InterruptAndExist = new List<MonoVisionCanvas>();
        List<MonoVisionCanvas> InterruptButNotExist = new List<MonoVisionCanvas>();

        foreach (var src in datas)
        {
            foreach (var tar in m_Canvass)
            {
                if (tar.Equals(src.Key))
                {
                    InterruptAndExist.Add(tar);
                    break;
                }
            }
        }
        foreach (var src in datas)
        {
            if(!InterruptAndExist.Contains(src.Key))
            {
                InterruptButNotExist.Add(src.Key);
            }
        }

        // Stale keys are gathered first and removed here, because a dictionary cannot be changed
        // while it is being enumerated.
        foreach (var Skey in InterruptButNotExist)
        {
            var val = datas[Skey];
            datas[Skey] = null;
            Destroy(val);
            datas.Remove(Skey);
        }

        foreach (var no_registed_Canvas in m_Canvass)
        {
            
            if(!InterruptAndExist.Contains(no_registed_Canvas))
            {
                var newOb = new GameObject().AddComponent<RawImage>();
                newOb.transform.SetParent(transform);
                newOb.transform.localScale = Vector3.one;
                newOb.color = VisionHelper.ToColor(0x3385ff);
                newOb.CrossFadeAlpha(0.25f, 0.1f, true);
                // The size is set only at creation, so later size changes of a canvas are not
                // carried over.
                newOb.rectTransform.sizeDelta = no_registed_Canvas.RectSize;
                datas.Add(no_registed_Canvas, newOb);
            }

        }

        foreach (var data in datas)
        {
                data.Value.transform.position = data.Key.transform.position;
                data.Value.transform.eulerAngles = data.Key.transform.eulerAngles;
                var image = (Graphic)data.Value;
                image.color = data.Key.canvas.BackgroundColor;
                // Color and alpha are reapplied every pass from the canvas settings, replacing the
                // initial color. The alpha fades over 0.1 seconds, ignoring time scale.
                image.CrossFadeAlpha(data.Key.canvas.BackgroundAlpha, 0.1f, true);
            }

    }
}
