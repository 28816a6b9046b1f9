/*
 * View controller with a weight, a control check and a bool-returning Handle per camera.
 */
using UnityEngine;

/// <summary>
/// 视图控制器
/// </summary>
public interface IViewContoller
{
    int Weight { get; }
    bool InCtrl();
    bool Handle(Camera cam);
}
