/*
 * Keeps a static reference to the latest awakened instance and points its TMP_InputField at a
 * given MonoVisionText's text component and rect. OnDestroy clears the reference only if it still
 * names this instance.
 */
using TMPro;
using UnityEngine;

public class MonoVisionInputField : MonoBehaviour
{
    public static MonoVisionInputField singleton;

    [SerializeField]
    private TMP_InputField inputField;

    private void Awake()
    {
        singleton = this;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void LateUpdate()
    {
    }

    private void OnDestroy()
    {
        if (singleton.Equals(this))
        {
            singleton = null;
        }
    }

    public void EnableInputField(MonoVisionText mvt)
    {
        inputField.textComponent = mvt.txtComponent;
        inputField.textViewport = mvt.Rect;
    }
}
