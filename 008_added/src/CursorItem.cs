using System;
using UnityEngine;

/// <summary>
/// 一种光标样式：CustomCursor 按 CursorType 取用其图像与热点
/// </summary>
[Serializable]
public class CursorItem
{
    public CursorType type;
    public string Name;
    public Texture2D cursor;
    /// <summary>
    /// The point within the cursor texture that acts as the click position.
    /// </summary>
    public Vector2 hotspot;
    public CursorMode cursorMode;
}
