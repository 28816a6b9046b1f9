/*
 * Declares AnimateClipContainer as a class with no members.
 */
using System;
using UnityEngine;


using ItemKey = System.String;
public class AnimateClipContainer
{

}
