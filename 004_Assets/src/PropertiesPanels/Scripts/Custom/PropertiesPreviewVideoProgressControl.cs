/*
 * Relays a video progress slider and slides its panel in on hover. Pointer enter and exit set a
 * target top offset of 0 or -130, and each frame Update moves offsetMax.y an eighth of the way
 * toward it. SetProgress raises a lock while it writes the slider, so only user changes reach
 * OnProgressChanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class PropertiesPreviewVideoProgressControl : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    [SerializeField]
    private RectTransform target;
    [SerializeField]
    private Slider progress;
    private bool isLocked;

    int distance = -130;
    public void OnPointerEnter(PointerEventData eventData) {
        distance = 0;
    }

    public void OnPointerExit(PointerEventData eventData) {
        distance = -130;
    }

    void Start() {
        progress.onValueChanged.AddListener(changeProgressValue);
    }

    public void SetProgress(float value) {
        isLocked = true;
        progress.value = value;
        isLocked = false;
    }

    private void changeProgressValue(float arg0) {
        if (!isLocked) {
            OnProgressChanged?.Invoke(arg0);
        }
    }

    private void Update() {
        var offsetMax = target.offsetMax;
        offsetMax.y = Mathf.Lerp(offsetMax.y, distance , 0.125f);
        target.offsetMax = offsetMax;
    }

    public UnityFloatEvent OnProgressChanged = new UnityFloatEvent();
}
