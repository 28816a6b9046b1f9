/*
 * Builds one titled block of shape icons. SetData names the block and its title, clones the item
 * template once per shape name, and resizes the block to fit the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class SVGShapeGroup : MonoBehaviour
{
    public Text titleText;
    public SVGShapeItem Prefab;

    private void Start()
    {
        Prefab.gameObject.SetActive(false);
    }
    public void SetData(string titleName, List<string> shapeNames)
    {
        name = titleText.text = titleName;
        DisplayShape(shapeNames);
    }

    private void DisplayShape(List<string> shapeNames)
    {
        for (int i = 0; i < shapeNames.Count; i++)
        {
            GetItem().SetSVG(shapeNames[i]);
        }
        // Five icons per row plus one extra row. For example, 7 shapes give 7/5+1 = 2 rows and a
        // height of 24+2*48 = 120, and exactly 5 shapes also give 2 rows.
        int line = shapeNames.Count / 5 + 1;
        int height = 24 + line * 48;
        (this.transform as RectTransform).sizeDelta = new Vector2(264, height);
    }

    private SVGShapeItem GetItem()
    {
        var result = Instantiate(Prefab, Prefab.transform.parent);
        result.gameObject.SetActive(true);
        return result;
    }
}
