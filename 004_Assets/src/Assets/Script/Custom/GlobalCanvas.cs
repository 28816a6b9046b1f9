/*
 * Keeps one canvas alive across scene loads. The first instance to wake sets a static flag and
 * calls DontDestroyOnLoad, while later ones destroy themselves in Awake, so their Start never
 * runs. When VisionApp has no Player, Start instantiates the login, register and account panels
 * under this canvas and exposes them through the static properties.
 */
using UnityEngine;

public class GlobalCanvas : MonoBehaviour
{
	[SerializeField]
	private GameObject _LoginPanel;
	[SerializeField]
	private GameObject _RegisterPanel;
	[SerializeField]
	private GameObject _AccountStatus;

	public static GameObject LoginPanel { get; set; }
	public static GameObject RegisterPanel { get; set; }
	public static GameObject AccountPanel { get; set; }

	private static bool hasGlocalCanvas = false;

	private void Awake() {
		if (hasGlocalCanvas) {
			DestroyImmediate(gameObject);
			return;
		}
		hasGlocalCanvas = true;
		DontDestroyOnLoad(gameObject);
	}

	private void Start() {
		if (!VisionApp.Player) {
			LoginPanel = Instantiate(_LoginPanel, transform);
			RegisterPanel = Instantiate(_RegisterPanel, transform);
			AccountPanel = Instantiate(_AccountStatus, transform);
		}
	}
}
