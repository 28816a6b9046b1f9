/*
 * Lets the user choose an output resolution with toggles and reports it as pixel sizes. Each
 * toggle is tied to a resolution by the prefix of its parent's name. Start subscribes every toggle
 * to ResolutionChangeCheck and applies the initial state once. When a toggle turns on,
 * TryInvokeResolution sets current only if VisionApp.AccessRight grants the needed level,
 * otherwise it forces the 480p toggle on. GetResolution maps current to a width and height, and
 * for the custom choice it reads and clamps the two input fields, which are shown only while
 * custom is selected.
 */
using CalraRio.Win32;
using System;
using UnityEngine;
using UnityEngine.UI;
public class VideoOutputResolutionConfig : MonoBehaviour {

    [SerializeField]
    resolutionToggleConnecter[] connecters;
    [Serializable]
    class resolutionToggleConnecter {
        public string name;

        public Toggle toggle;
        public resolution resolution;
        /// <summary>
        /// Maps the parent's name prefix to a resolution, e.g. a parent named "1280x720" gives
        /// r_720P; a name with no known prefix falls back to r_480p. name holds the enum text for
        /// the inspector.
        /// </summary>
        public resolutionToggleConnecter(Toggle toggle) {
            this.toggle = toggle;
            var goName = toggle.transform.parent.name;
            if (goName.StartsWith("480")) {
                resolution = resolution.r_480p;
            } else if (goName.StartsWith("1024")) {
                resolution = resolution.r_XGA_HD;
            } else if (goName.StartsWith("1280")) {
                resolution = resolution.r_720P;
            } else if (goName.StartsWith("1920")) {
                resolution = resolution.r_1080P;
            } else if (goName.StartsWith("cust")) {
                resolution = resolution.r_custom;
            } else {
                resolution = resolution.r_480p;
            }
            name = this.resolution.ToString();
        }

    }
    /// <summary>
    /// r_2K, r_4K and r_8K have no name prefix in the connecter constructor, so toggles never map
    /// to them; current can still hold them through serialization.
    /// </summary>
    enum resolution {
        r_480p,
        r_XGA_HD,
        r_720P,
        r_1080P,
        r_2K,
        r_4K,
        r_8K,
        r_custom
    }
    [SerializeField]
    resolution current;

    public bool CustomResolution {
        get => couldCustomResolution;
    }
    bool couldCustomResolution {
        get => current == resolution.r_custom;
    }
    [SerializeField]
    InputField
        widthInput;
    [SerializeField]
    InputField
        heightInput;

    /// <summary>
    /// Runs when the component is reset in the editor and rebuilds connecters from the child
    /// toggles, one connecter per toggle.
    /// </summary>
    void Reset() {
        var toggles = GetComponentsInChildren<Toggle>();
        connecters = new resolutionToggleConnecter[toggles.Length];
        for (int i = 0; i < toggles.Length; i++) {
            connecters[i] = new resolutionToggleConnecter(toggles[i]);
        }

    }
    void Start() {
        for (int i = 0; i < connecters.Length; i++) {
            connecters[i].toggle.onValueChanged.AddListener(ResolutionChangeCheck);
        }
        // Applies the toggles' initial state once, since no onValueChanged event fires at startup.
        ResolutionChangeCheck(true);

    }

    internal Vector2Int GetResolution() {
        // Without the "1,2,3" right the result is always 854x480, whatever current holds.
        if(!VisionApp.AccessRightNowindow("1,2,3")) {
            return new Vector2Int(854, 480);
        }
        switch (current) {
            case resolution.r_480p:
                return new Vector2Int(854, 480);
            case resolution.r_XGA_HD:
                return new Vector2Int(1024, 768);
            case resolution.r_720P:
                return new Vector2Int(1280, 720);
            case resolution.r_1080P:
                return new Vector2Int(1920, 1080);
            case resolution.r_2K:
                return new Vector2Int(2560, 1440);
            case resolution.r_4K:
                return new Vector2Int(3840, 2160);
            case resolution.r_8K:
                return new Vector2Int(7680, 4320);
            case resolution.r_custom:
                if (couldCustomResolution) {
                    return GetCustomResolution();
                } else {
                    MessageBox.ShowTopMost("无法获取正确的分辨率，请将此信息反馈给开发人员：0xx25cr", "发生未知错误");
                    return new Vector2Int(854, 480);
                }
            default:
                return new Vector2Int(854, 480);
        }
    }

    /// <summary>
    /// A non-numeric field falls back to 854 or 480. Numbers are clamped, e.g. a width of 100
    /// becomes 300 and a height of 9000 becomes 8192. The normalized values are written back into
    /// the fields.
    /// </summary>
    private Vector2Int GetCustomResolution() {
        int width = 0, height = 0;
        if (int.TryParse(widthInput.text, out width)) {
            width = Mathf.Clamp(width, 300, 8192);
        } else { width = 854; }
        if (int.TryParse(heightInput.text, out height)) {
            height = Mathf.Clamp(height, 200, 8192);
        } else { height = 480; }

        widthInput.text = width + "";
        heightInput.text = height + "";
        return new Vector2Int(width,height);
    }

    /// <summary>
    /// Ignores toggles turning off. Every toggle that is on is applied in order, so the last one
    /// wins.
    /// </summary>
    private void ResolutionChangeCheck(bool arg0) {
        if (!arg0) {
            return;
        }
        for (int i = 0; i < connecters.Length; i++) {
            if (connecters[i].toggle.isOn) {
                TryInvokeResolution(connecters[i]);
            }
        }
        // The size fields are visible only while current is r_custom.
        widthInput.gameObject.SetActive(couldCustomResolution);
        heightInput.gameObject.SetActive(couldCustomResolution);

    }

    /// <summary>
    /// Required rights are "1,2,3" for XGA, "2,3" for 720p, and "3" for 1080p, 2K, 4K and custom.
    /// Without the right, the 480p toggle is forced on. r_8K and unknown values leave current
    /// unchanged.
    /// </summary>
    private void TryInvokeResolution(resolutionToggleConnecter item) {
        switch (item.resolution) {
            case resolution.r_480p:
                current = resolution.r_480p;
                break;
            case resolution.r_XGA_HD:
                if (VisionApp.AccessRight("1,2,3")) {
                    current = resolution.r_XGA_HD;
                } else {
                    FallBackTo480P();
                }
                break;
            case resolution.r_720P:
                if (VisionApp.AccessRight("2,3")) {
                    current = resolution.r_720P;
                } else {
                    FallBackTo480P();
                }
                break;
            case resolution.r_1080P:
                if (VisionApp.AccessRight("3")) {
                    current = resolution.r_1080P;
                } else {
                    FallBackTo480P();
                }
                break;
            case resolution.r_2K:
                if (VisionApp.AccessRight("3")) {
                    current = resolution.r_2K;
                } else {
                    FallBackTo480P();
                }
                break;
            case resolution.r_4K:
                if (VisionApp.AccessRight("3")) {
                    current = resolution.r_4K;
                } else {
                    FallBackTo480P();
                }
                break;
            case resolution.r_custom:
                if (VisionApp.AccessRight("3")) {
                    current = resolution.r_custom;
                } else {
                    FallBackTo480P();
                }
                break;
            case resolution.r_8K:
            default:
                break;
        }

    }

    /// <summary>
    /// Setting isOn fires onValueChanged when the value changes. That re-enters
    /// ResolutionChangeCheck, which sets current to r_480p.
    /// </summary>
    private void FallBackTo480P() {
        for (int i = 0; i < connecters.Length; i++) {
            if (connecters[i].resolution == resolution.r_480p) {
                connecters[i].toggle.isOn = true;
            }
        }
    }
}
