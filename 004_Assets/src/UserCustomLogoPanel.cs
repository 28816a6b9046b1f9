/*
 * Drives the logo editing panel. The static Logo is the logo being edited; setting it refreshes
 * the url, anchor and offset fields, and those fields write back into Logo and re-place the
 * selected CustomLogoEdit. Showing the panel loads every .vlf file in .fsv~/ into pooled
 * CustomLogoHierarchy rows, each with its own canvas edit, and hiding the panel clears them.
 * Dragging an edit feeds its offset and a newly chosen anchor back into the fields. Applying
 * flushes each row's canvas position into its logo and writes every logo to its file on background
 * tasks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using CalraRio.Security;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using static VisionFontUtil;
using System.Threading.Tasks;
using CalraRio.Unity;
using System.Linq;

public class UserCustomLogoPanel : SettingPanel<UserCustomLogoPanel>
{
    #region 
    [Serializable]
    private class DsInfo : UIPanelDataStruct<CustomLogoHierarchy>
    {
        /// <summary>
        /// New rows are cloned beside the prefab and prepared, and every row counts as visible.
        /// </summary>
        protected override CustomLogoHierarchy instantiate()
        {
            CustomLogoHierarchy clModel = Instantiate(prefab, prefab.transform.parent);
            clModel.Prepare();
            return clModel;
        }

        protected override Func<CustomLogoHierarchy, bool> checkInVisibleMethod
        {
            get
            {
                return
                    (go) =>
                    {
                        return true;
                    };
            }
        }
    }

    #endregion

    #region 字段

    private static CustomLogo m_Logo;

    private RectTransform panel;

    private bool hasUpdateLogoSetting;

    #endregion
    #region 属性
    /// <summary>
    /// The setter assumes a panel instance exists and has it enable or disable its fields and
    /// refill them.
    /// </summary>
    public static CustomLogo Logo { get => m_Logo;
        set
        {
            m_Logo = value;
            EditorPanel<UserCustomLogoPanel>.instance.OnSetLogoInstance(value);
        }
    } 
    #endregion


    public Button Close;
    public Button Cancel;
    public Button Apply;
    [SerializeField]
    private Text titleText;

    [SerializeField]
    private DsInfo Ds;


    [SerializeField]
    private CustomLogoEdit prefab;
    

    [SerializeField]
    private InputField urlInputField;

    [SerializeField]
    private Dropdown AnchorDropDownSet;

    [SerializeField]
    private Button Delete;

    [SerializeField]
    private NumberBox offsetX;

    [SerializeField]
    private NumberBox offsetY;
    
    
    [SerializeField]
    private Button Add;
    private List<CustomLogo> logos = new List<CustomLogo>();
    private AutoSizePanel hierarchyContainer;

    void Start()
    {
        hierarchyContainer = GetComponentInChildren<AutoSizePanel>();
        RegisterEvent();

        Ds.freeToUse = new Stack<CustomLogoHierarchy>();
        Ds.prefab.gameObject.SetActive(false);

        // The parent of the edit prefab is the canvas area that holds every edit and that
        // TryUpdateAnchor divides into a three by three grid.
        panel = prefab.transform.parent as RectTransform;
        prefab.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (CanDelete())
            DeleteCurrentSelectItem();
    }

    /// <summary>
    /// While the url field has focus, Backspace edits its text instead of deleting the selected
    /// logo.
    /// </summary>
    private bool CanDelete()
    {
        if (urlInputField.isFocused)
            return false;
        return UserInputUtility.GetDown(KeyCode.Backspace) || UserInputUtility.GetDown(KeyCode.Delete);
    }

    protected override void FixedUpdate()
    {

        base.FixedUpdate();

        Delete.interactable = Logo != null;
    }
    /// <summary>
    /// Shows the rect's anchoredPosition in the offset fields and, when asked, chooses the anchor
    /// again from the rect's place.
    /// </summary>
    internal void UpdatePanel(RectTransform rect, bool updateAnhor)
    {
        if (rect == null)
            return;
        var anchor = rect.anchoredPosition;
        offsetX.SetValue(anchor.x, true);
        offsetY.SetValue(anchor.y, true);

        if (updateAnhor)
            TryUpdateAnchor(rect);

    }

    private void TryUpdateAnchor(RectTransform rect)
    {
        // Example: a 600 by 300 canvas gives a threshold of 100 by 50; a logo offset by (150, -20)
        // from the canvas lies outside the center box and falls in row 1, column 2, so k is 5,
        // which is MiddleRight.
        Vector2 threthod = panel.rect.size / 6f;

        Vector2 relative = rect.position - panel.position;
        int k = 0;
        if (Mathf.Abs(relative.x) < threthod.x
            && Mathf.Abs(relative.y) < threthod.y)
            k = 4;
        else
        {
            /*
            0 1 2
            3 4 5
            6 7 8
            */
            int rowoffset = relative.y > 0 ? ( relative.y > threthod.y ? 0 : 1) : ( relative.y < -threthod.y ? 2 : 1);
            int coloffset = relative.x > 0 ? ( relative.x > threthod.x ? 2 : 1) : ( relative.x < -threthod.x ? 0 : 1 );
            k = coloffset + rowoffset * 3;
        }
        // The cell numbers follow TextAnchor's order, from UpperLeft at 0 to LowerRight at 8.
        TextAnchor anchor = (TextAnchor)k;

        if (Logo == null)
        {
            return;
        }
        // Only a changed anchor re-anchors the selected edit and updates the dropdown, and setting
        // the dropdown value fires its own change listeners.
        if (Logo.Anchor != anchor)
        {
            Logo.Anchor = anchor;
            CustomLogoEdit.selected?.SetAnchorDirty();
            AnchorDropDownSet.value = (int)Logo.Anchor;
        }
    }


    /// <summary>
    /// Null disables the fields and shows placeholder text with zero offsets; any other logo
    /// enables them and loads its url, anchor and offsets.
    /// </summary>
    private void OnSetLogoInstance(CustomLogo value)
    {
        if (value == null)
        {
            AnchorDropDownSet.interactable = false;
            urlInputField.interactable = false;
            offsetX.interactable = false;
            offsetY.interactable = false;
            urlInputField.text = "请先选择个Logo";
            offsetX.SetValue(0, true);
            offsetY.SetValue(0, true);
            return;
        }
        offsetX.interactable = true;
        urlInputField.interactable = true;
        offsetY.interactable = true;
        AnchorDropDownSet.interactable = true;

        urlInputField.text = Logo.url;
        AnchorDropDownSet.value = (int)value.Anchor;
        offsetX.SetValue(value.x, false);
        offsetY.SetValue(value.y, false);
    }

    public void Ev_Deselect()
    {
        CustomLogoEdit.selected?.Deselect();
    }

    internal CustomLogoEdit CreateNewEdit(CustomLogoHierarchy customLogoHierarchy)
    {
        var go = Instantiate(prefab, prefab.transform.parent);
        go.gameObject.SetActive(true);
        go.SetBind(customLogoHierarchy);

        return go;
    }
    private void RegisterEvent()
    {
        Close.onClick.AddListener(CloseSettingPanel);
        Cancel.onClick.AddListener(CloseSettingPanel);
        Apply.onClick.AddListener(SaveAndExit);
        Add.onClick.AddListener(AddLogoItem);
        Delete.onClick.AddListener(DeleteCurrentSelectItem);

        urlInputField.onValueChanged.AddListener(SetLogoUrl);

        // Listeners run in the order they were added, so ChangeOffsetX, ChangeOffsetY and
        // ChangeAnchor update Logo before SetSelectDirty re-places the selected edit from it.
        offsetX.OnValueChanged.AddListener(ChangeOffsetX);
        offsetY.OnValueChanged.AddListener(ChangeOffsetY);
        AnchorDropDownSet.onValueChanged.AddListener(ChangeAnchor);

        offsetX.OnValueChanged.AddListener(SetSelectDirty);
        offsetY.OnValueChanged.AddListener(SetSelectDirty);
        AnchorDropDownSet.onValueChanged.AddListener(SetSelectDirty);

        OnVisibleChanged.AddListener(PanelVisibleChanged);
    }

    /// <summary>
    /// Removes the first selected row: it goes back to the pool, its .vlf file is deleted when one
    /// exists, and the panel's Logo is cleared.
    /// </summary>
    private void DeleteCurrentSelectItem()
    {
        CustomLogoHierarchy selected = null;
        foreach (var clh in Ds.alreadyDisplay)
        {
            if (clh.isSelected)
            {
                selected = clh;
                break;
            }
        }
        if (selected != null)
        {
            Ds.alreadyDisplay.Remove(selected);
            Ds.freeToUse.Push(selected);
            string toDelete = selected.FileName;
            // Rows for logos never saved have an empty FileName, so no file is touched.
            if (File.Exists(toDelete))
            {
                File.Delete(toDelete);
            }
            selected.Recycle();
            Logo = null;
        }
        hierarchyContainer.SetDirty();
    }

    private void SetLogoUrl(string arg0)
    {
        if (Logo != null)
            Logo.url = arg0;

    }

    private void SetSelectDirty(float arg0)
    {
        CustomLogoEdit.selected?.SetAnchorPositionDirty();
    }
    /// <summary>
    /// Bound to the dropdown's int event: re-anchors the selected edit while keeping its screen
    /// position, then shows the recomputed offsets in the fields.
    /// </summary>
    private void SetSelectDirty(int arg0 = 0)
    {
        CustomLogoEdit.selected?.SetAnchorDirty();
        // With nothing selected the rect is null and UpdatePanel returns at once.
        UpdatePanel(CustomLogoEdit.selected?.Rect, false);
    }

    private void ChangeAnchor(int arg0)
    {
        if (Logo == null)
            return;
        Logo.Anchor = (TextAnchor)arg0;
    }

    private void ChangeOffsetX(float arg0)
    {
        if (Logo == null)
            return;
        Logo.x = (int)arg0;
    }
    private void ChangeOffsetY(float arg0)
    {
        if (Logo == null)
            return;
        Logo.y = (int)arg0;
    }

    /// <summary>
    /// A picked image becomes a new logo and a row with no file, so ApplyConfig later gives it a
    /// new .vlf name.
    /// </summary>
    private void AddLogoItem()
    {
        Debug.Log("try open file.");
        FileBrowser.OpenFileAsync("Logo文件|*.png", (fileName) =>
        {
            var cl = new CustomLogo(fileName);
            logos.Add(cl);
            GenLogoItem(cl);
        });
    }

    private void PanelVisibleChanged(bool arg0)
    {
        if (arg0)
        {
            OnDisplayPanel();
        }
        else
        {
            OnClosePanel();
        }
    }

    private void OnDisplayPanel()
    {
        var logoFiles = GetCurrentLogoFiles();
        RegisterLogoFiles(logoFiles);

        // The indexes match because RegisterLogoFiles rebuilds logos in the same order as the file
        // array.
        for (int i = 0; i < logos.Count; i++)
        {
            GenLogoItem(logos[i], logoFiles[i]);
        }
    }

    public FileInfo[] GetCurrentLogoFiles()
    {
        var logoDir = new DirectoryInfo(@".fsv~/");
        return logoDir.GetFiles("*.vlf", SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Adds a single trailing asterisk: "Logo" becomes "Logo*" and stays that way on later calls.
    /// </summary>
    private void RefreshTitle()
    {
        if (!titleText.text.EndsWith("*"))
            titleText.text += "*";
    }

    /// <summary>
    /// The row comes from Ds.GetT; only rows loaded from disk get a file name here.
    /// </summary>
    private void GenLogoItem(CustomLogo item, FileInfo fileInfo = null)
    {
        CustomLogoHierarchy cl = Ds.GetT();
        cl.SetItem(item);
        if (fileInfo != null)
            cl.SetReferenceFile(fileInfo.FullName);
        Ds.alreadyDisplay.Add(cl);
    }

    private void RegisterLogoFiles(FileInfo[] tmpFiles)
    {
        ClearLogoItems();
        if (tmpFiles == null)
            return;
        logos.Clear();
        for (int i = 0; i < tmpFiles.Length; i++)
        {
            logos.Add(CustomLogo.FromFile(tmpFiles[i].FullName));
        }
        Debug.LogFormat("从本地读取了{0}个Logo文件",logos.Count);
    }

    private void ClearLogoItems()
    {
        Ds.ClearAlreadyDisplay();
    }
    internal static void Flush()
    {
        EditorPanel<UserCustomLogoPanel>.instance?.flush();
    }

    /// <summary>
    /// Copies the dropdown and number box values into Logo, truncating the offsets to integers.
    /// </summary>
    private void flush()
    {
        if (Logo != null)
        {
            Logo.Anchor = (TextAnchor)AnchorDropDownSet.value;
            Logo.x = (int)offsetX.Value;
            Logo.y = (int)offsetY.Value;
        }

    }

    private void OnClosePanel()
    {
        ClearLogoItems();
    }

    private void SaveAndExit()
    {

        ApplyConfig();

        SetOff(true);
    }

    private void CloseSettingPanel()
    {
        // The message box is shown only when hasUpdateLogoSetting is set, and a Yes answer saves
        // before closing.
        if (hasUpdateLogoSetting && CalraRio.Win32.MessageBox.ShowTopMost("") == CalraRio.Win32.DialogResult.Yes)
        {
            ApplyConfig();
        }

        SetOff(true);
    }

    /// <summary>
    /// Clears the unsaved flag first, then saves every row on display.
    /// </summary>
    internal override void ApplyConfig()
    {
        hasUpdateLogoSetting = false;

        var items = Ds.alreadyDisplay;
        for (int i = 0; i < items.Count; i++)
        {
            var host = items[i];
            // Flush runs here on the calling thread because it reads the edit's RectTransform;
            // only serializing and writing the file go to the task.
            host.Flush();
            var item = host.reference;
            // host and item are declared inside the loop, so each task writes its own row's logo.
            Task.Run(() => {
                Stream stream = item.ToStream();
                string id = UidGenerator.GetShortId();
                id = $@".fsv~/{id}.vlf";
                // Rows loaded from disk overwrite their own file, while new rows get a short id
                // under .fsv~/.
                if (!string.IsNullOrEmpty(host.FileName))
                    id = host.FileName;
                // The stream is rewound and copied whole into a buffer before the file is written.
                byte[] buffer = new byte[stream.Length];
                stream.Position = 0;
                stream.Read(buffer, 0, buffer.Length);
                File.WriteAllBytes(id, buffer);
                stream.Dispose();
            });
        }
    }
}
