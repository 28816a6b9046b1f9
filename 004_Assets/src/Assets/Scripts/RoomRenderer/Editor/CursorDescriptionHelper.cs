/*
 * Extension method, so any cursor-hint driver can register itself for drawing under the mouse by
 * calling driver.DrawBlowCursor().
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

internal static class CursorDescriptionHelper
{
	public static void DrawBlowCursor(this ICursorDescriptionDriver driver)
	{
		CursorDescription.Draw(driver);
	}
}
