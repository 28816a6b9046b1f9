/*
 * Pooled list row. Prepare and Recycle switch its object on and off. SetOptions stores a preset,
 * shows its description as both the label and the object name, and hooks the button. A click
 * applies the preset to the import window and refreshes its thumbnail.
 */
using CalraRio.Unity.UI;
using UnityEngine;
using UnityEngine.UI;
using v3dCharacter.Character;

public class CharacterListPresetLi : MonoBehaviour, IRecyclable
{
    [SerializeField] Text txt;
    [SerializeField] Button btn;
    CharacterOptions reference;
    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
    }

    internal void SetOptions(CharacterOptions charset, string v)
    {
        this.reference = charset;
        name = txt.text=v;
        // Adds a listener on every SetOptions call; the click handler reads the stored reference,
        // so it always applies the latest preset.
        btn.onClick.AddListener(OnSetCharPresetClick);
    }

    private void OnSetCharPresetClick()
    {
        // FindObjectOfType returns only an active window, so presets apply while the import window
        // is open.
        var window = FindObjectOfType<CharacterImportWindow>();
        window.SetPrefab(reference);
        window.UpdateThumbnail();
    }
}
