/*
 * Opens the serialized URL in the browser when the watermark button, wired in Start, is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaterMark : MonoBehaviour
{
    [SerializeField] Button waterMark; //用于跳转首页
    [SerializeField] string url= @"http://homepage.example";
    void Start()
    {
        waterMark.onClick.AddListener(ShowHomepage);
    }

    private void ShowHomepage()
    {
        CalraRio.Windows.OpenInBrowser(url);
    }
}
