/*
 * Shared UI types: button states, color channels, number box formats and SVG stroke joins. Also
 * contracts for a color collection and window control and placement, and popup menu entries
 * supplied by providers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum ButtonStates
{
	Normal = 0,
	HightLighted = 1,
	Pressed = 2,
	Disabled = 3
}

/// <summary>
/// Starts at 1, unlike ButtonStates, so the two enums' values do not line up and
/// default(UIButtonState) matches no member.
/// </summary>
public enum UIButtonState
{
	Normal = 1,
	Hovered = 2,
	Disabled = 3
}

public enum ColorValues
{
	/// <summary>
	/// RGBA channels take 0 to 3, then hue, saturation and value take 4 to 6.
	/// </summary>
	R = 0,
	G = 1,
	B = 2,
	A = 3,
	Hue = 4,
	Saturation = 5,
	Value = 6
}

/// <summary>
/// Implements IDisposable, so owners should dispose it when done.
/// </summary>
public interface IColorCollection : IDisposable
{
	int Count { get; }
	Color[] GetColors();
	Color GetColor(int index);
	bool AddColor(Color color);
	/// <summary>
	/// The params form lets callers pass single colors or an array.
	/// </summary>
	bool AddColors(params Color[] colors);
}

public enum NumberBoxType
{
	Integer = 0,
	Decimal = 1,
	Decimal_F = 2,
	Decimal_F2 = 3,
	Percentage = 4,
	Degree = 5,
	Radian = 6,
	Pixel = 7,
	Pixel_Int = 8,
	Pixel_F = 9,
	Pixel_F2 = 10,
	CHY_ = 11,
	USD_ = 12
}

public interface IControlBox
{
	bool MaxSizeWindow { get; }
	void Minimum();
	void Maximum();
	void Windowed();
	void Close();
	void HandleMinimize();
	void HandleMaximize();
	void HandleClose();
}

public interface IProgramWindow
{
	float Window_Width { get; set; }
	float Window_Height { get; set; }
	int Window_Top { get; set; }
	int Window_Left { get; set; }
	void MoveWindow();
}

public struct popupmenudata
{
	public int sortIndex;
	public Sprite sprite;
	public string txt;
	public Action action;
}

public interface IMenuDataProvider
{
	IEnumerable<popupmenudata> GetMenu();
}

public enum SvgStrokeLineJoin
{
	/// <summary>
	/// Starts at 1, so default(SvgStrokeLineJoin) is 0 and matches no named member.
	/// </summary>
	miter = 1,
	round = 2,
	bevel = 3,
	inherit = 4
}
