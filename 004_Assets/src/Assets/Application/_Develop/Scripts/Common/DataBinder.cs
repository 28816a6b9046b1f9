/*
 * Generic MonoBehaviour base that holds one data value, assigned through SetData.
 */
using UnityEngine;

public abstract class DataBinder<T> : MonoBehaviour {

    public T data { get; set; }

    protected abstract void OnBindData();

    public void SetData(T dat)
    {
        data = dat;
    }
}
