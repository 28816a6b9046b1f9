/*
 * Pools the UI rows of a panel: alreadyDisplay holds rows in use and freeToUse holds recycled
 * ones. GetT pops a pooled row or clones the prefab under the prefab's parent, then calls Prepare;
 * callers add the row to alreadyDisplay themselves. Refresh asks the subclass's visibility test
 * about each row in use, recycles and pools the ones that fail, and returns the ones that pass.
 * ClearAlreadyDisplay recycles all rows in use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class UIPanelDataStruct<T> where T: MonoBehaviour, IRecyclable
{
    public T prefab;
    protected abstract Func<T, bool> checkInVisibleMethod { get; }
    public Stack<T> freeToUse = new Stack<T>();
    public List<T> alreadyDisplay = new List<T>();


    public UIPanelDataStruct(T @ref)
    {
        prefab = @ref;
        freeToUse = new Stack<T>();
        alreadyDisplay=new List<T>();
    }
    public UIPanelDataStruct()
    {
        freeToUse = new Stack<T>();
        alreadyDisplay = new List<T>();
    }

    public List<T> Refresh()
    {
        List<T> noNeedToDisplay = new List<T>();
        List<T> notes = new List<T>();
        foreach (var item in alreadyDisplay)
        {
            if (checkInVisibleMethod(item) == false)
            {
                noNeedToDisplay.Add(item);
            }
            else
            {
                notes.Add(item);
            }
        }

        // Removal happens in this second loop because removing from alreadyDisplay while the
        // foreach walks it would throw.
        for (int i = 0; i < noNeedToDisplay.Count; i++)
        {
            noNeedToDisplay[i].Recycle();
            freeToUse.Push(noNeedToDisplay[i]);
            alreadyDisplay.Remove(noNeedToDisplay[i]);
        }
        return notes;
    }

    public virtual T GetT()
    {
        if(freeToUse == null)
        {
            freeToUse = new Stack<T>();
        }

        T ccpv;
        if (freeToUse.Count > 0)
        {
            ccpv = freeToUse.Pop();
        }
        else
        {
            ccpv = instantiate();
        }
        ccpv.Prepare();

        return ccpv;
    }

    public void ClearAlreadyDisplay()
    {
        for (int i = 0; i < alreadyDisplay.Count; i++)
        {
            alreadyDisplay[i].Recycle();
            freeToUse.Push(alreadyDisplay[i]);
        }
        alreadyDisplay.Clear();
    }

    protected virtual T instantiate()
    {
        return GameObject.Instantiate(prefab, prefab.transform.parent) as T;
    }

}
