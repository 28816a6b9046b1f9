/*
 * Editor panel with one button. The button opens a file picker limited to .mp4 files and passes
 * the chosen path to MultiMediaInsertOption.InsertVideoFile.
 */
using UnityEngine;
using UnityEngine.UI;

public class MutiMediaInsertPannel : EditorPanel<MutiMediaInsertPannel>
{
    [SerializeField]
    Button insertVideoButton;
    void Start()
    {
        RegisterEvent();
    }

    private void RegisterEvent()
    {
        insertVideoButton.onClick.AddListener(InsertVideoButtonClicked);
    }

    private void InsertVideoButtonClicked()
    {
        FileBrowser.OpenFileAsync("mp4文件|*.mp4",
                (url) => {
                    MultiMediaInsertOption.InsertVideoFile(url);
                }
                );
    }
}
