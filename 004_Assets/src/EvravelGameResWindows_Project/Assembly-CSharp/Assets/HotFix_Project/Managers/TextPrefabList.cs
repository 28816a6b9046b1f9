/*
 * Scrolling list of text presets. Awake publishes the list in the static single field that entries
 * read positions from. CreateItemPreview clones the entry template under this transform, and the
 * data comes from the asset manager's text presets. Update redraws and scrolls every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextPrefabList : InfinityScrollDragableListBase<VisionTextPreset>
{
    public static TextPrefabList single;
    public TextPrefab prefab;
    public override bool MouseOn
    {
        get
        {
            Vector2 m = UserInputUtility.MousePositionv2;
            // The mouse counts as over the list only in the rightmost 265 pixels with y between 25
            // and screen height minus 170.
            return m.x > Screen.width - 265 && m.y > 25 && m.y < Screen.height - 170;
        }
    }
    protected override float MouseSensetive { get { return 35; } }

    public override InfinityScrollDragableItem<VisionTextPreset> CreateItemPreview()
    {
        return Instantiate(prefab, transform);
    }

    public override VisionTextPreset[] GetData()
    {
        return (VisionApp.assets.GetTextPresets()).ToArray();
    }

    protected override void Awake()
    {
        single = this;
    }

    // Use this for initialization
    protected override void Start()
    {
        prefab.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        Redisplay();
        MouseScroll();
    }
}
