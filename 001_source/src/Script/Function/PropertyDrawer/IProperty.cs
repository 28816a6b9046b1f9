using System;
using UnityEngine;

/// <summary>
/// 属性的接口
/// </summary>
public interface IProperty<T> : IProperty
{
    T value { get; set; }

    /// <summary>
    /// Listener for value updates announced through SetValue.
    /// </summary>
    Action<T> OnValueChanged { get; set; }
    /// <summary>
    /// value修改以后, 通过这个方法告知数组值更新了
    /// </summary>
    void SetValue(T value);
}
