/*
 * Moves the item behind the selected hierarchy row one place among its transform siblings. The two
 * buttons are enabled only while a row is selected. One method lowers the sibling index and the
 * other raises it. After a move, the layer panel's UpdateLocations is passed to
 * CoroutineHelper.DoInLater with 0.2. lastState makes FixedUpdate toggle the buttons only when the
 * state changes.
 */
using CalraRio.Unity;
using Vision.Module;
using UnityEngine;
using UnityEngine.UI;

public class HierarchyIndeControlExtent : MonoBehaviour
{
    public UIButton MoveUp;
    public UIButton MoveDown;
    private bool lastState;

    [SerializeField]
    private CanvasLayerPanel canvasLayer;

    // Start is called before the first frame update
    void Start()
    {
        // The MoveDown button calls the method that raises the sibling index, and the MoveUp
        // button calls the one that lowers it.
        MoveDown.OnClick.AddListener(MoveUpMonoVisionItemHierarchyIndex);
        MoveUp.OnClick.AddListener(MoveDownMonoVisionItemHierarchyIndex);
        DisableAll();
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (CanvasLayerItemPreview.currentSelect)
        {
            if(! lastState)
            {
                EnableAll();
            }
        }else
        {
            if(lastState)
            {
                DisableAll();
            }
        }
    }

    private void MoveDownMonoVisionItemHierarchyIndex()
    {
        if (CanvasLayerItemPreview.currentSelect)
        {
            MonoVisionItem target = (CanvasLayerItemPreview.currentSelect.reference);
            if (target)
            {
                var hi = target.transform.GetSiblingIndex();
                hi--;
                // An item already at index 0 stays put: its index becomes -1 and nothing is set.
                if (hi >= 0)
                {
                    target.transform.SetSiblingIndex(hi);
                    // When the panel is not assigned in the inspector, it is looked up once with
                    // FindObjectOfType and reused afterwards.
                    if (!canvasLayer)
                    {
                        canvasLayer = FindObjectOfType<CanvasLayerPanel>();
                    }
                    if (canvasLayer)
                    {
                        CoroutineHelper.DoInLater(canvasLayer.UpdateLocations, 0.2f);
                    }
                }
            }
        }
    }

    private void MoveUpMonoVisionItemHierarchyIndex()
    {
        if(CanvasLayerItemPreview.currentSelect)
        {
            var target = CanvasLayerItemPreview.currentSelect.reference;
            if(target)
            {
                var hi = target.transform.GetSiblingIndex();
                hi++;
                if(hi >=0)
                {
                    target.transform.SetSiblingIndex(hi);
                    if(!canvasLayer)
                    {
                        canvasLayer = FindObjectOfType<CanvasLayerPanel>();
                    }
                    if(canvasLayer)
                    {
                        CoroutineHelper.DoInLater(canvasLayer.UpdateLocations, 0.2f);
                    }
                }
            }
        }
    }

    private void DisableAll()
    {
        lastState = false;
        MoveDown.DisalbeEnable();
        MoveUp.DisalbeEnable();
    }
    private void EnableAll()
    {
        lastState = true;
        MoveDown.Enable();
        MoveUp.Enable();
    }
}
