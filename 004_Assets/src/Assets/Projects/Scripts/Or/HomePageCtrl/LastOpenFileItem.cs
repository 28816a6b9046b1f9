/*
 * One pooled row in the recently opened list. SetItem copies an OpenFileRecord into its labels,
 * and the button reopens the project from the path shown in textFilePath. Prepare and Recycle show
 * or hide the row so the pool can reuse it.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class LastOpenFileItem : MonoBehaviour, IRecyclable
{
    [SerializeField] private Text textProjectName;
    [SerializeField] private Text textFilePath;
    [SerializeField] private Text editorVersion;
    [SerializeField] private Text LastOpenTime;
    public Button button;

    void Start()
    {
        button?.onClick.AddListener(OpenThisRecordTemplate);
    }

    void OnDestroy()
    {
        button?.onClick.RemoveListener(OpenThisRecordTemplate);
    }

    public void SetItem(OpenFileRecord ofr)
    {
        textProjectName.text = ofr.templateName;
        textFilePath.text = ofr.filePath;
        editorVersion.text = ofr.editorVersion;
        LastOpenTime.text = GetTimeString(ofr.time);
    }

    private string GetTimeString(DateTime time)
    {
        // Fields are not zero-padded, so 09:05:03 shows as 9:5:3.
        return $"{time.Year}年{time.Month}月{time.Day}日 {time.Hour}:{time.Minute}:{time.Second}";
    }

    private void OpenThisRecordTemplate()
    {
        // The path is read back from the label. If the file no longer exists, a message is shown
        // instead of opening it.
        if (File.Exists(textFilePath.text))
        {
            HomePageOpenTemplate.OpenProject(textFilePath.text);
            return;
        }
        CalraRio.Win32.MessageBox.ShowTopMost("文件已经丢失，无法打开");
    }

    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
    }
}
