/*
 * Holds a button label and a click action, which MenuGroup.Create turns into one MenuChild.
 */
using System;

public class MenuCreateInfo
{
    public string buttonName { get; set; }
    public Action OnClick { get; set; }
}
