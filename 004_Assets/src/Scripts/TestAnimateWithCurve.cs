/*
 * Loads animation curves from the JSON file Managed/AnimateData. For the first ten seconds of
 * play, it drives a RectTransform's position, scale and rotation and a CanvasGroup's alpha from
 * them on a one-second loop.
 */
using System.IO;
using UnityEngine;

public class TestAnimateWithCurve : MonoBehaviour
{
    AnimationCurve[] curves;
    public CurvePair[] Curves;
    public CanvasGroup alpha;

    public RectTransform Rect;
    string[] parms = new string[] { "liner", "sWave_1", "sWave_2", "sWave_3" };

    private void Start()
    {
        var content = File.ReadAllText("Managed/AnimateData");
        Curves = LitJson.JsonMapper.ToObject<CurvePair[]>(content);
        // Update indexes curves 0 to 2, so the file must hold at least three entries.
        curves = new AnimationCurve[Curves.Length];
        for (int i = 0; i < Curves.Length; i++)
        {
            curves[i] = Curves[i].Curve;
        }
    }

    private void Update()
    {
        if(Time.time > 10)
        {
            return;
        }
        float flashtime = 1;         
        // t is the phase within each one-second cycle: at Time.time 3.4, t is 0.4.
        float t = Time.time % flashtime;
        t /= flashtime;
        //curves[0].Evaluate(1 - t) 控制的坐标， curves[0].Evaluate(t) 缩放量
        var rect = new Vector2(-600 * curves[0].Evaluate(1 - t), 100 * curves[1].Evaluate(t));
        Rect.anchoredPosition = rect;
        // Curve 0 serves as position (read backwards), scale times 1000, and alpha.
        Vector3 scale = Vector3.one * curves[0].Evaluate(t) * 1000;
        Rect.localScale = scale;
        var euler = new Vector3(0,0, 360 * curves[2].Evaluate(t));
        Rect.localEulerAngles = euler;
        alpha.alpha = curves[0].Evaluate(t);
    }
}
