using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ScreenSpace2PointConnector : MonoBehaviour
{
    public RectTransform from;
    public RectTransform to;

    Image Image;
    private void Awake()
    {
        Image = GetComponent<Image>();
    }



    void Update()
    {
        Sync();
    }

    void Sync()
    {
        Image.rectTransform.anchoredPosition = (from.anchoredPosition + to.anchoredPosition) / 2;
        var delta = to.anchoredPosition - from.anchoredPosition;
        Image.rectTransform.sizeDelta = new Vector2(2, delta.magnitude);
        var radio = Vector2.Angle(Vector2.up, delta);
        // Vector2.Angle is unsigned, so the sign is chosen by which side of up the delta lies on.
        Image.transform.localEulerAngles = Vector3.forward * (delta.x > 0 ? -radio : radio);
    }
}
