/*
 * Window for previewing a character and importing it into the scene. Open stores the character's
 * object and data, fills the preset list, renders a thumbnail and shows the window. Preset rows
 * call SetPrefab and then UpdateThumbnail to switch parts of the stored object on or off by path.
 * Import instantiates the object and attaches and initialises a CharacterBehaviour with the data.
 * It parents the result under the object tagged "3d" if there is one, selects it, hands it to
 * VAEditor, then closes. Close clears the stored object and data, so import and thumbnail need
 * Open first.
 */
using CalraRio.Unity.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using v3dCharacter.Character;
using static VAEditor;

public class CharacterImportWindow : MonoBehaviour
{
    public RawImage CharacterPreview;
    [SerializeField] private Button CloseBtn;
    [SerializeField] private Button Import;
    [SerializeField] private CharacterListPresetContainer CharListContainer;
    CharacterDataObject CharData;
    private GameObject CharPrefab;


    private void Start()
    {
        CloseBtn.onClick.AddListener(Close);
        Import.onClick.AddListener(TryCreateCharacter);
    }

    private void TryCreateCharacter()
    {
        // Copies the stored object in whatever parts state the presets left it, so the import
        // matches the preview.
        var gameObj = Instantiate(CharPrefab);
        gameObj.transform.position = Vector3.zero;
        CharacterBehaviour character = gameObj.AddComponent<CharacterBehaviour>();
        character.init();
        character.SetData(CharData);
        character.DoString();
        // Without an object tagged "3d", the character stays at the scene root at the origin.
        Transform _3dRoot = GameObject.FindGameObjectWithTag("3d")?.transform;
        if (_3dRoot)
        {
            gameObj.transform.SetParent(_3dRoot);
        }

        Editor.Selection.activeGameObject = gameObj;
        VAEditor.CreateCharacter(character);
        Close();
    }

    internal void SetPrefab(CharacterOptions charset)
    {
        // Hidden paths are applied before shown ones, so a path listed in both ends up active.
        foreach (var hide in charset.Hiden)
        {
            tryHide(hide);
        }
        foreach (var show in charset.Shown)
        {
            tryShow(show);
        }
    }

    /// <summary>
    /// Walks the path one name per level below the stored object. For example, "Character/Body/Hat"
    /// skips "Character", then finds Body and then Hat under it. If a middle name is missing, the
    /// next step logs a warning and stops; if only the last name is missing, nothing happens.
    /// </summary>
    private void setPrefab(string path, bool show)
    {
        var indexes = path.Split('/');
        Transform last = CharPrefab?.transform;
        //跳过第一个Character CharacterBehaviour 上的信息
        for (int i = 1; i < indexes.Length; i++)
        {
            if (last)
            {
                last = last.Find(indexes[i]);
            }
            else
            {
                Debug.LogWarning("can not seek " + path);
                return;
            }
        }
        if (last)
        {
            last.gameObject.SetActive(show);
        }
    }

    private void tryHide(string hide)
    {
        setPrefab(hide, false);
    }

    private void tryShow(string show)
    {
        setPrefab(show, true);
    }

    internal void UpdateThumbnail()
    {
        Vector2 size = CharacterPreview.rectTransform.rect.size;
        // Set before each render so the thumbnail is drawn without a background.
        RuntimePreviewGenerator.TransparentBackground = true;
        // The preview is rendered at the RawImage's rect size, truncated to whole pixels.
        CharacterPreview.texture = RuntimePreviewGenerator.GenerateModelPreview(CharPrefab.transform, (int)size.x, (int)size.y, false);
    }

    public void Open(CharacterObject ch)
    {
        this.CharPrefab = ch.Character;
        this.CharData = ch.m_data_obj;
        CharListContainer.DrawData(CharData);
        UpdateThumbnail();
        gameObject.SetActive(true);
    }

    public void Close()
    {
        CharPrefab = null;
        CharData = null;
        gameObject.SetActive(false);
    }
}
