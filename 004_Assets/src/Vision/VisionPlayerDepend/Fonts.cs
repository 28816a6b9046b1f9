/*
 * Contracts for TextMesh Pro font details and font sources. Also a font creation result carrying
 * fail names and items, and a shader property key.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public interface IFontDetailsProvider
{
	bool isFontCN_Support();
	string GetFontName();
	string GetFontDisplayName();
	TMP_FontAsset GetFont();
	Texture GetPreviewImage();
	string Source { get; }
}

public interface IFontSorceInfoProvider
{
	Font GetFont();
}

public struct SystemWindowsFontCreateDetailsResult
{
	public int quit;
	public List<string> fails;
	public List<SystemWindowsFontDetailsString> items;
}

public enum TMPro_ShaderPropertyType
{
	Float = 0,
	Color = 1,
	Texture = 2
}

/// <summary>
/// Pairs a shader property name with its kind: float, color or texture.
/// </summary>
public struct TMPro_ShaderPropertyKey
{
	public string Name;
	public TMPro_ShaderPropertyType Type;
}
