/*
 * Creates subtitle UI by cloning a hidden template under a root. CreateSubTitle is static and uses
 * the instance stored in Start, so the manager's Start must have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubtitleManager : MonoBehaviour
{
	[SerializeField]
	private RectTransform root;
	[SerializeField]
	private SubtitleSRT prefab_srt;

	private static SubtitleManager singleton;

	void Start()
	{
		prefab_srt.gameObject.SetActive(false);
		singleton = this;
	}

	private void OnDestroy()
	{
		singleton = null;
	}

	public static Subtitle CreateSubTitle()
	{
		SubtitleSRT srt = Instantiate(singleton.prefab_srt, singleton.root);
		srt.gameObject.SetActive(true);
		return new Subtitle { subtitle = srt };
	}
}
