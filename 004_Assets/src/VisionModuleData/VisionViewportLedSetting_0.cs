/*
 * Serializable struct holding top and bottom float values.
 */
using System;

[Serializable]
public struct BorderTD
{
	public float top;
	
	public float bottom;
}
