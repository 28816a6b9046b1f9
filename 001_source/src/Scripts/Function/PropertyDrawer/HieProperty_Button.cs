/*
 * Wraps an Action as a method-type property that a drawer can show as a button and invoke; reading
 * its value is rejected, and writing replaces the callback only with another Action.
 */
using System;
using UnityEngine;

/// <summary>
/// 方法的hie展示
/// </summary>
public class HieProperty_Button : Property<object>
{
    private Action callback;
    public override string PropertyType => "method";

    public string ButtonText { get; set; } = "按钮";

    public HieProperty_Button(Action method)
    {
        callback = method;

        Get = () =>
        {
            Debug.LogError(FieldName + " cannot get， it is an method.") ;
            return null;
        };

        // Non-Action values are logged and ignored, which keeps the old callback.
        Set = (obj) => {
            if (obj is Action)
            {
                callback = obj as Action;
            }
            else
            {
                Debug.LogError(FieldName + " cannot set");
            }
        };
    }



    /// <summary>
    /// 执行方法
    /// </summary>
    public void Action()
    {
        callback?.Invoke();
    }
}
