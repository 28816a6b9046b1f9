/*
 * Draws a small IMGUI panel that follows the mouse, centred horizontally on the cursor. The
 * panel's contents come from whichever ICursorDescriptionDriver was last passed to the static
 * Draw. Start installs a built-in placeholder driver and registers the component as the static
 * instance, so Draw has no effect before then. Passing null hides the panel, because OnGUI returns
 * early when there is no driver.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorDescription:MonoBehaviour
{
	private class DefaultIDD:ICursorDescriptionDriver
	{
		public Vector2Int Size
		{
			get { return new Vector2Int(320, 30); }
		}
		void ICursorDescriptionDriver.onGUI()
		{
			GUIStyle curStyle = new GUIStyle()
			{
				normal = {textColor = Color.white},
				alignment = TextAnchor.LowerCenter
			};
			GUILayout.Label("This is an default text. Create with an private class", curStyle);
		}
	}

	#region Singleton

	static CursorDescription singleton;

	#endregion

	private ICursorDescriptionDriver driver;
	private int guiTime = 0;

	void Start()
	{
		driver = new DefaultIDD();
		singleton = this;
	}

	private void OnDestroy()
	{
		singleton = null;
	}

	private void OnGUI()
	{
		if (driver == null)
		{
			return;
		}
		Vector2 pos = UserInputUtility.MousePositionv2;
		// The y value is flipped for the top-down GUI space, then the area is moved left by half
		// its width and down by half its height; e.g. a 320x30 driver with the mouse at (500,100)
		// on a 1080-high screen starts at (340, 995).
		Vector2 postion = new Vector2(pos.x, Screen.height - pos.y);
		Vector2Int offset = new Vector2Int(driver.Size.x / 2, driver.Size.y / 2);
		postion.x -= offset.x;
		postion.y += offset.y;
		GUILayout.BeginArea(new Rect(postion, driver.Size));
		driver.onGUI();
		GUILayout.EndArea();
	}

	public static void Draw(ICursorDescriptionDriver driver)
	{
		if (singleton)
		{
			singleton.driver = driver;
		}
	}
}
