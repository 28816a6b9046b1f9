/*
 * A row item that, every frame, takes its anchored position from its INFSParent, shows its data
 * index in a child Text and renames its own object to that index.
 */
using UnityEngine;
using UnityEngine.UI;

public class INFSChild : MonoBehaviour
{
    public int dataIndex;
    public INFSParent p;

    public RectTransform rect { get; protected set; }
    public Vector2 ParentoPosition
    {
        get
        {
            // Gives the position relative to the parent rect; for example, a child at (300,0)
            // under a parent at (100,0) gives (200,0).
            return rect.anchoredPosition - (rect.parent as RectTransform).anchoredPosition;
        }
    }

    public bool Visible
    {
        get
        {
            Vector2 pp = ParentoPosition;
            // Visible when the relative position lies inside the parent's Size, or below zero by
            // less than one ChildSize on either axis.
            return p.Size.x > pp.x && pp.x > -p.ChildSize.x && p.Size.y > pp.y && pp.y > -p.ChildSize.y;
        }
    }

    // Use this for initialization
    void Start()
    {
        // rect is only set here, so Update and Visible depend on Start having run first.
        rect = transform as RectTransform;
    }

    void Update()
    {
        rect.anchoredPosition = p.getOffset(this);
        GetComponentInChildren<UnityEngine.UI.Text>().text = name = dataIndex.ToString();
        print(dataIndex + "\t" + this.ParentoPosition);
    }
}
