/*
 * A 2.5D camera mode switched by SwitchBtn. While it is on and the mouse is outside the prefab
 * panel area, Update turns scroll or right-button drag into a horizontal move. CameraView then
 * focuses on a target at the fixed Height with the stored pitch and yaw. Buttons change those
 * angles in clamped steps and scale Height.
 */
using Battlehub.RTHandles;
using System;
using UnityEngine;
using UnityEngine.UI;

public class VisionFake3DEditor : MonoBehaviour
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy.
    /// </summary>
    static internal VisionFake3DEditor singleton;
    
    internal bool IsRuning;

    public Button SwitchBtn;//开启关闭的按钮
    public Text swiText;

    [SerializeField]
    GameObject extPanel;

    [SerializeField]
    Button pullUp;

    [SerializeField]
    Button pullDown;

    [SerializeField]
    Button lookUp;

    [SerializeField]
    Button lookDown;

    [SerializeField]
    Button lookLeft;

    [SerializeField]
    Button lookRight;

    [SerializeField]
    private Camera mainCamera;

    Plane ground = new Plane(Vector3.up, Vector3.zero);

    //摄像机高度为10f
    public float Height = 10;

    //水平视角度数，摄像机朝向，平行xz平面
    private float rotatex = 36f;

    //垂直视角度数，摄像机朝向，平行xz平面
    private float rotatey = 45f;

    float mouseSensertive = 150f;

    void Start()
    {
        singleton = this;
        SubscribeEvent();
        extPanel.SetActive(false);
    }

    bool Runable()
    {
        // With the prefab panel shown, the rightmost 300 pixels are excluded.
        bool mouse_in_2d_view = UserInputUtility.MousePosition.x < Screen.width - (VisionRuntimeEditor.ShowPrefabPanel ? 300 : 0);
        return IsRuning & mouse_in_2d_view;
    }

    void Update()
    {
        if (!Runable()) return;

        // Example: Height 10, scroll 1 and deltaTime 0.02 give 1×10×3×0.02×150 = 90 units along
        // the camera's horizontal forward.
        Vector2 move_delta = Input.mouseScrollDelta * Height * 3;
        
        if(UserInputUtility.Get(1))
        {
            // Replaces the scroll delta and is negated, so the target moves opposite to the mouse
            // motion.
            move_delta = -UserInputUtility.MouseSpeed * Height * .1f;
        }

        move_delta *= Time.deltaTime * mouseSensertive;

        Vector3 pos_forward = mainCamera.transform.forward;
        Vector3 pos_right = mainCamera.transform.right;

        Vector3 drag_speed = move_delta.x * pos_right + pos_forward * move_delta.y;
        // Zeroing y keeps the move in the xz plane even when the camera is tilted.
        drag_speed.y = 0;

        Vector3 virtual_pos = mainCamera.transform.position + drag_speed;
        virtual_pos.y = Height;

        // Focus is requested every running frame, even with no input, which holds the camera at
        // Height and the stored angles.
        CameraView.Singleton.FocusTo(GetVirtualTransform(virtual_pos), 3f);
    }

    void OnDestroy()
    {
        singleton = null;
    }

    VirtualTransform GetVirtualTransform(Vector3 position)
    {
        return new VirtualTransform()
        {
            Position = position,
            Rotation = getvirtualRotation(),
            LocalEulerAngles = new Vector3(rotatex, rotatey, 0)
        };
    }

    void SubscribeEvent()
    {
        SwitchBtn.onClick.AddListener(OnSwitchClicked);
        pullUp.onClick.AddListener(pullUpCamera);
        pullDown.onClick.AddListener(pullDownCamera);
        lookUp.onClick.AddListener(CameraLookUp);
        lookDown.onClick.AddListener(CameraLookDown);
        lookLeft.onClick.AddListener(CameraLookLeft);
        lookRight.onClick.AddListener(CameraLookRight);
    }

    [Obsolete("update auto focus to", true)]
    void FocusTo()
    {
        CameraView.Singleton.FocusTo(GetVirtualTransform(), 2.5f);
    }

    VirtualTransform GetVirtualTransform()
    {
        return new VirtualTransform()
        {
            Position = getVirtualPosition(),
            Rotation = getvirtualRotation(),
            LocalEulerAngles = new Vector3(rotatex, rotatey, 0)
        };
    }

    Vector3 getVirtualPosition()
    {
        return new Vector3(mainCamera.transform.position.x, Height, mainCamera.transform.position.z);
    }

    Quaternion getvirtualRotation()
    {
        // rotatex is used as Euler x (pitch) and rotatey as Euler y (yaw).
        return Quaternion.Euler(rotatex, rotatey, 0);
    }

    void CameraLookRight()
    {
        rotatey += 5;
        // Yaw moves in steps of 5 within 30 to 60.
        rotatey = Mathf.Clamp(rotatey, 30, 60);
    }

    void CameraLookLeft()
    {
        rotatey -= 5;
        rotatey = Mathf.Clamp(rotatey, 30, 60);
    }

    void CameraLookDown()
    {
        // Pitch moves by 5 above 36 and by 2 at or below it, clamped to 15–60; e.g. 36 looks down
        // to 38 then 43, while 38 looks up to 33.
        if (rotatex > 36)
        {
            rotatex += 5;
        }
        else
        {
            rotatex += 2;
        }
        rotatex = Mathf.Clamp(rotatex, 15, 60);
    }

    void CameraLookUp()
    {
        if (rotatex > 36)
        {
            rotatex -= 5;
        }
        else
        {
            rotatex -= 2;
        }

        rotatex = Mathf.Clamp(rotatex, 15, 60);
    }

    void pullDownCamera()
    {
        // Scaled, not clamped: 10 pulled up gives 13.5, then pulled down gives 11.475, not 10.
        Height = Height * .85f;
        Debug.Log("降低");
    }

    void pullUpCamera()
    {
        Debug.Log("拉高");
        Height = Height * 1.35f;
    }

    void OnSwitchClicked()
    {
        IsRuning = !IsRuning;

        this.swiText.text = string.Format("2.5D模式({0})", IsRuning ? "开" : "关");
        extPanel.SetActive(IsRuning);
    }
}
