/*
 * Concrete Graphic with no overrides, drawing the base class's default quad.
 */
using UnityEngine;
using UnityEngine.UI;

public class SAMPLE_IMG:Graphic
{

}
