/*
 * Timeline key marking a camera position on the camera channel, either a move node or a flash node
 * depending on Flag.isFlash. SetData places the key at the click's x position and snapshots
 * Camera.main's transform. Label and color are refreshed in Update through a dirty flag. A popup
 * menu toggles the node type, deletes the key through the channel or re-snapshots the camera.
 * Prepare and Recycle activate and deactivate the object for reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TimelineGUI_Camera_ChanelKey_Flag : TimelineChannelKey<TimelineGUI_Camera_ChanelKey_Flag.flagData>, IRecyclable,IMenuDataProvider
{
    public class flagData : TimeChannelClip
    {
    }
    TimelineGUI_Camera_Chanel Manager;
    bool isDirty;

    public TimelineGUI_Camera_Chanel.CameraLocationFlag Flag { get; private set; }


    /// <summary>
    /// Converts the key's x position to a time through VAEditor.
    /// </summary>
    public float RepresentTime => VAEditor.GetTimespanByWidth(Rect.anchoredPosition.x);

    protected void Start()
    {
        isDirty = true;
    }
    private void Update()
    {
        if (isDirty)
        {
            ClearDirty();
        }
    }

    UnityEngine.UI.Graphic flagImg;

    [SerializeField]
    Text txt;

    /// <summary>
    /// isFlash false means a move node.
    /// </summary>
    bool IsMoveNode => !Flag.isFlash;
    public void Ev__DrawMenu()
    {
        VisionPopupMenu.DrawMenu(this);
    }
    void ClearDirty()
    {
        isDirty = false;
        // Move nodes get cyan and one label, flash nodes yellow and the other.
        txt.text = IsMoveNode ? "运镜" : "闪现";

        if (!flagImg)
        {
            flagImg = GetComponent<MaskableGraphic>();
        }
        if (flagImg)
        {
            flagImg.color = IsMoveNode ? Color.cyan : Color.yellow;
        }
    }

    /// <summary>
    /// 设置此节点需要依附的时间节点
    /// </summary>
    /// <param name="v">move(true)/flash(false)</param>
    public void SetData(TimelineGUI_Camera_Chanel manager, bool v,float clickPosition)
    {
        Manager = manager;
        var r = Rect.anchoredPosition;
        r.x = clickPosition;
        Rect.anchoredPosition = r;
        // The Flag is created only on first use; later calls keep it and refresh only the snapshot
        // and the type.
        if (Flag == null)
        {
            Flag = new TimelineGUI_Camera_Chanel.CameraLocationFlag()
            {
                isFlash = !v,
                MoveType = 0
            };
        }
        Flag.TransformSnapshot = new TransformSnapshot(Camera.main.transform);
        // v true means move, so isFlash is its inverse.
        this.Flag.isFlash = !v;
        isDirty = true;
    }

    public IEnumerable<popupmenudata> GetMenu()
    {
        return new popupmenudata[]{
            new popupmenudata(){txt=GetChangeNodeTxt(),
                action=ChangeNodeType,
                sortIndex=0
            },
            new popupmenudata(){
                txt="删除改节点",
                 action=DeleteThisNode,
                 sortIndex=1
            },
            new popupmenudata(){
                txt="设置为当前相机位置",
                 action=resetAsCurrentCameraPosition,
                 sortIndex=255
            }
        };
    }

    void resetAsCurrentCameraPosition()
    {
        Flag.TransformSnapshot = new TransformSnapshot(Camera.main.transform);
    }

    internal void lockKey()
    {
        LockDragMove = true;
        // GetComponentsInChildren includes this object's own graphics, so the key becomes
        // invisible as well as fixed in place.
        var g = GetComponentsInChildren<Graphic>();
        foreach (var item in g)
        {
            item.enabled = false;
        }
    }

    private void DeleteThisNode()
    {
        Manager?.Delete(this);
        // Cleared so a second delete does nothing.
        Manager = null;
    }

    protected override void UpdateOperate(PointerEventData pointer)
    {
        // Every pointer action is treated as a move.
        Operation = KeyOperate.Move;
    }

    private void ChangeNodeType()
    {
        // Assigning the current move state flips isFlash.
        Flag.isFlash = IsMoveNode;
        isDirty = true;
    }

    protected override void OnValidateChannel()
    {
    }


    string GetChangeNodeTxt()
    {
        if (!IsMoveNode)
        {
            return "转换为运镜节点";
        }
        else
        {
            return "转换为闪现节点";
        }
    }

    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
    }

    internal void SetData(TimelineGUI_Camera_Chanel.CameraLocationFlag cameraLocationFlag)
    {
        Flag = cameraLocationFlag;
        isDirty = true;
    }

    /// <summary>
    /// Needs Flag to exist already, from one of the other SetData overloads.
    /// </summary>
    internal void SetData(TransformSnapshot transformSnapshot)
    {
        Flag.TransformSnapshot = transformSnapshot;
    }
}
