/*
 * Spawns one preview copy of a prefab under a fixed root and gives the render camera a new
 * temporary render texture, which is returned so it can be shown in UI. Calling SetOn again
 * destroys the previous copy first.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisionRuntimePreview : MonoBehaviour
{
	[SerializeField]
	private Transform prefabRoot;
	[SerializeField]
	private Camera renderCamera;

	private GameObject preview;

	public Texture SetOn(GameObject prefab, int width, int height,ref GameObject creation)
	{
		if (preview)
		{
			Destroy(preview.gameObject);
		}
		creation = preview  = Instantiate(prefab, prefabRoot);
		preview.transform.localPosition = Vector3.zero;
		preview.transform.localRotation = Quaternion.identity;
		preview.transform.localScale = Vector3.one * 5;
		preview.gameObject.SetActive(true);
		// Layer 10 is set on the root and on every child that has a renderer, so all rendered
		// parts share one layer.
		preview.layer = 10;
		foreach (var render in preview.GetComponentsInChildren<Renderer>())
		{
			render.gameObject.layer = 10;
		}
		// A new temporary texture is taken on each call, with 24-bit depth, 2x MSAA and linear
		// colour.
		RenderTexture rt = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear, 2, RenderTextureMemoryless.MSAA, VRTextureUsage.None, false);
		renderCamera.targetTexture = rt;

		return rt;
	}
}
