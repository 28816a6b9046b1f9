/*
 * One clip on a time channel, placed by its gap after the prior clip, with start, end and center
 * derived through the Prior chain.
 */
using UnityEngine;

public class TimeChannelClip
{
    public TimeChannelClip Prior;
    public TimeChannelClip Next;

    public float Offset;

    public float Length;

    public float Center => (Start + End) / 2;

    public float End => Start + Length;

    /// <summary>
    /// Recurses back to the first clip, whose Offset is absolute.
    /// </summary>
    public float Start => Prior == null ? Offset : Prior.End + Offset;

    public void SetCenter(float value)
    {
        float offset = value - Center;
        this.Offset += offset;
        if (Next != null)
        {
            // Next.Offset absorbs the shift so Next keeps its start; centering a clip that spans 2
            // to 4 at 4 adds 1 to Offset and takes 1 from Next.
            Next.Offset -= offset;
        }
    }
    public void SetLength(float value)
    {
        this.Length = value;
    }

    public bool InCtrl(float time)
    {
        // Half-open range: includes Start but excludes End.
        return time >= Start && time < End;
    }

    internal float ForceMove(float needsToTrim)
    {
        // Returns the requested amount unchanged.
        return needsToTrim;
    }
    internal float ForceMoveReverse(float v)
    {
        // Takes the shortfall from this gap first, then from earlier clips; offsets change only
        // when the whole amount is covered.
        if (Offset >= v)
        {
            Offset -= v;
            return 0;
        }
        else
        {
            v -= Offset;
            if (Prior != null)
            {
                v = Prior.ForceMoveReverse(v);
            }
            if (v <= 0)
            {
                Offset = 0;
            }
            return v;
        }
    }

    internal virtual bool AcceptLength(float availableSpacing)
    {
        if (availableSpacing > 0)
        {
            Length = availableSpacing;
            return true;
        }
        else
        {
            return false;
        }
    }
}
