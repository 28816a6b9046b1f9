/*
 * Hover item that shows a line while the pointer is over it and opens a fixed web link through
 * Application.OpenURL when pressed in that state.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoinQQGroupChatItem : UserHoveredObject
{
    [SerializeField] private GameObject line;

    protected override void Start()
    {
        base.Start();
        line?.gameObject.SetActive(false);
        OnStatesChanged.AddListener(OnHoverStateChanged);
    }

    private void OnHoverStateChanged(bool arg0)
    {
        line?.gameObject.SetActive( arg0);
    }

    void Update()
    {
        // The line's active state acts as the hover flag, so a press counts only while hovered and
        // only if line is assigned.
        if(line && line.activeInHierarchy && UserInputUtility.GetDown(0))
        {
            JoinQQGroupChat();
        }
    }

    private void JoinQQGroupChat()
    {
        Application.OpenURL("https://jq.qq.com/?_wv=1027&k=GROUP_KEY_PLACEHOLDER");
    }
}
