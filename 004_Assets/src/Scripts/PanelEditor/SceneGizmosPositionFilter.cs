/*
 * Each frame ties the SceneGizmo's horizontal offset to this rect's anchored x.
 */
using Battlehub.RTHandles;
using UnityEngine;

public class SceneGizmosPositionFilter : MonoBehaviour
{
    private RectTransform rect;
    public SceneGizmo gizmo;

    void Start()
    {
        rect = transform as RectTransform;
    }

    void Update()
    {
        if(!gizmo)
        {
            gizmo = FindObjectOfType<SceneGizmo>();
        }

        // E.g. anchored x 100 gives Offset (-33, 0); x 133 gives zero.
        gizmo.Offset = Vector2.left * (133 - rect.anchoredPosition.x);
    }
}
