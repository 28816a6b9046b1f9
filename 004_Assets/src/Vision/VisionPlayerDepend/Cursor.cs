/*
 * Defines cursor states and shapes, plus driver contracts. Each driver gives its name, says
 * whether it is in control and reports the cursor or state it wants.
 */
using UnityEngine;

public enum CursorState
{
	Normal = 0,
	/// <summary>
	/// Band is -1 and Busy is 1, on either side of Normal at 0.
	/// </summary>
	Band = -1,
	Busy = 1
}

public enum CursorType
{
	Normal = 0,
	Straw = 1,
	Hand = 2,
	Hand_Point = 3,
	Rotate = 4,
	Rotate_TopRight = 5,
	Rotate_BottomRight = 6,
	Rotate_TopLeft = 7,
	Rotate_BottomLeft = 8,
	View_Eyes = 9,
	Hand_Stop = 10,
	Move = 11,
	Wait = 12,
	Zoom_TopRight = 13,
	Zoom_TopLeft = 14,
	Zoom_Horizontal = 15,
	Zoom_Vertical = 16,
	TextInput = 17,
	DrawRectangle = 18,
	MoveDeny = 19,
	HierarchyMove = 20,
	Text_Select = 21,
	/// <summary>
	/// None is -1, apart from the shape codes 0 to 21.
	/// </summary>
	None = -1
}

public interface ICursorDescriptionDriver
{
	Vector2Int Size { get; }
	/// <summary>
	/// Size reports an integer width and height.
	/// </summary>
	void onGUI();
}

public interface ICursorDriver
{
	string DriverName { get; }
	bool InControl { get; }
	CursorType GetCursor();
}

public interface ICursorStateDriver
{
	string StateDriverName { get; }
	bool StateInControl { get; }
	CursorState GetState();
}
