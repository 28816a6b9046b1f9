/*
 * Implements a playback sequence as a doubly linked list of BandNode steps, each holding its
 * callbacks in a BandNodeMethod. Band appends steps at the tail and keeps a Current cursor that
 * moves one node at a time or jumps to either end. Every move runs the callbacks of the node it
 * lands on, even when a step cannot go further and stays on the same node. Node indices are not
 * stored; they are recomputed by walking prev links back to the head. Precentage, IsEnd, IsStart
 * and ToString report the cursor's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 播放队列
/// </summary>
public class Band
{
    protected BandNode First;
    protected BandNode Current;
    protected BandNode Last;

    public int LastIndex
    {
        // Requires at least one step, because Last stays null until AddStep runs.
        get { return Last.Index; }
    }

    public int CurrentIndex
    {
        get { return Current.Index; }
    }

    internal void AddStep(Action p)
    {
        // The first step becomes head, tail and cursor at once; later steps link after the old
        // tail and leave Current where it is.
        if (Last == null)
        {
            Last = new BandNode(null, p);
            First = Current = Last;
        }
        else
        {
            Last = new BandNode(Last, p);
        }
    }

    internal void ZoomIndex(int index)
    {
        // Targets out of range clamp to an end: below 0 jumps to First and above the last index
        // jumps to Last, each running that node once.
        if (index < 0)
        {
            FlashFirst();
            return;
        }
        if (index > Last.Index)
        {
            FlashLast();
            return;
        }

        // The cursor walks one node at a time, so every step passed runs its callbacks; for
        // example, going from 1 to 4 runs steps 2, 3 and 4 in order.
        while (index < Current.Index)
        {
            StepBackward();
        }
        while (index > Current.Index)
        {
            StepForward();
        }
    }

    internal void FlashFirst()
    {
        Current = First;
        Current?.execute();
    }

    internal void StepForward()
    {
        if (Current.next != null)
        {
            Current = Current.next;
        }
        Current.execute();
    }

    internal void StepBackward()
    {
        if (Current.prev != null)
        {
            Current = Current.prev;
        }
        Current.execute();
    }

    internal void FlashLast()
    {
        Current = Last;
        Current?.execute();
    }

    #region norm

    public float Precentage
    {
        get
        {
            // For example, Current index 2 with last index 4 gives 3 / 5.0 = 0.6; the 1.0f forces
            // float division.
            return Current == null ? 0f : (Current.Index + 1) / (Last.Index + 1.0f);
        }
    }

    /// <summary>
    /// 是否已经结束
    /// </summary>
    public bool IsEnd
    {
        get
        {
            return Current == null || Current.Index == Last.Index;
        }
    }

    public bool IsStart
    {
        get
        {
            return Current == null || Current.Index == First.Index;
        }
    }
    #endregion

    public override string ToString()
    {
        if(Current == null || Last == null)
        {
            return "nal/nal";
        }

        return string.Format("{0}/{1}", Current.Index + 1, Last.Index + 1);
    }
}

public class BandNode
{
    private BandNodeMethod m_Methods;

    public BandNode prev { get; set; }

    public BandNode next { get; set; }

    public int Index
    {
        get
        {
            if (prev == null)
            {
                return 0;
            }
            return prev.Index + 1;
        }
    }

    public BandNode(BandNode prev = null, params Action[] actions)
    {
        // Passing prev splices this node between prev and prev's old next, so a node can be
        // inserted in the middle of the list as well as appended.
        m_Methods = new BandNodeMethod(actions);


        // Without prev, the node stands alone with no links.
        if (prev != null)
        {
            if (prev.next != null)
            {
                prev.next.prev = this;
            }

            this.next = prev.next;
            prev.next = this;
            this.prev = prev;
        }
    }

    /// <summary>
    /// Uses the same splice as above, but stores callbacks that receive the object array passed to
    /// execute.
    /// </summary>
    public BandNode(BandNode prev = null, params Action<object[]>[] actions)
    {
        m_Methods = new BandNodeMethod(actions);


        if (prev != null)
        {
            if (prev.next != null)
            {
                prev.next.prev = this;
            }

            this.next = prev.next;
            prev.next = this;
            this.prev = prev;
        }
    }

    public void execute(Action onfinished = null, params object[] objs)
    {
        // Runs all node callbacks first and then onfinished, synchronously and in that order.
        m_Methods.invoke(objs);
        onfinished?.Invoke();
    }
}

public class BandNodeMethod
{
    List<Action> actions = new List<Action>();
    List<Action<object[]>> methods = new List<Action<object[]>>();
    public BandNodeMethod(params Action[] actions)
    {
        this.actions.AddRange(actions);
    }

    public BandNodeMethod(params Action<object[]>[] methods)
    {
        this.methods.AddRange(methods);
    }

    public void invoke(params object[] gos)
    {
        // All plain actions run before any array-taking method, and null entries are skipped.
        for (int i = 0; i < actions.Count; i++)
        {
            actions[i]?.Invoke();
        }
        for (int i = 0; i < methods.Count; i++)
        {
            methods[i]?.Invoke(gos);
        }
    }
}
