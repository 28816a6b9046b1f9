/*
 * At start, hides the group template and clones one SVGShapeGroup per entry of the static shape
 * table, passing the category name and its shape list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SVGShapePanel : EditorPanel<SVGShapePanel>
{
    public static readonly Dictionary<string, List<string>> Shapes = ShapeEnum.GetShapes();
    public SVGShapeGroup prefab;

    private void Start()
    {
        prefab.gameObject.SetActive(false);
        foreach (var pair in Shapes)
        {
            var group = Instantiate(prefab, prefab.transform.parent);
            group.gameObject.SetActive(true);
            group.SetData(pair.Key, pair.Value);
        }
    }
}
