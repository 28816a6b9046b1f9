/*
 * Holds Inspector references to four category toggles and their group.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProprtyTables : MonoBehaviour {
    public Toggle Image;
    public Toggle Shape;
    public Toggle Text;
    public Toggle Skies;
    public CustomToggleGroup group;
}
