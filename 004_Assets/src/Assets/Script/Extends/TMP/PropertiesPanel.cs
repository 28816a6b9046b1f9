/*
 * Adds no members of its own to PropertiesPanelContainer.
 */
using CalraRio.Unity.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PropertiesPanel : PropertiesPanelContainer
{
}
