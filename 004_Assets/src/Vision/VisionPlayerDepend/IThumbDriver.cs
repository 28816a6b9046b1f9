/*
 * Supplies a texture and a position, flags dynamic textures, and reports a bool from OnDrive.
 */
using UnityEngine;

public interface IThumbDriver
{
	bool dynamicTexture { get; }
	Texture getTexture();
	bool OnDrive();
	Vector2 position { get; }
}
