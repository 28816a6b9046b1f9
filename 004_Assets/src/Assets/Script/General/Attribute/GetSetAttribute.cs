/*
 * Property attribute that stores a readonly name given at construction and a mutable dirty flag
 * that starts false.
 */
using UnityEngine;

/// <summary>
/// 允许在外部通过非自动的Set方式设置属性值，让Inspector 自动获取相应的值
/// </summary>
public sealed class GetSetAttribute : PropertyAttribute
{
    public readonly string name;
    public bool dirty = false;
    public GetSetAttribute(string name)
    {
        this.name = name;
    }
}
