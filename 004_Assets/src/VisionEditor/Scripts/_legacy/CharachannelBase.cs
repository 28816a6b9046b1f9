/*
 * Holds one channel's clips in time order, both in a list and as a doubly linked chain through
 * Prior and Next. A clip stores only its gap after the end of its prior clip. Because of this,
 * each insert or removal adjusts the following clip's Offset so that clip keeps its absolute
 * start. The timed AddClip finds the neighbours at the target time and inserts directly when the
 * gap allows; otherwise it applies an override option. It returns false when the clip is not
 * placed.
 */
using System;
using System.Collections.Generic;

public class TimeChannel
{
    public int Count => m_clips.Count;

    protected List<TimeChannelClip> m_clips;

    public TimeChannel()
    {
        m_clips = new List<TimeChannelClip>();
    }

    /// <summary>
    /// Appends after the current last clip; the clip's Offset is kept as its gap after that clip.
    /// </summary>
    public void AddClip(TimeChannelClip clip)
    {
        if (m_clips.Count > 0)
        {
            m_clips[m_clips.Count - 1].Next = clip;
            clip.Prior = m_clips[m_clips.Count - 1];
        }
        m_clips.Add(clip);
    }

    /// <summary>
    /// 基础时间轴添加插入动画的方法
    /// </summary>
    public bool AddClip(TimeChannelClip clip, float time, TimeChannelClipOverrideOptions option = TimeChannelClipOverrideOptions.None)
    {
        TimeChannelClip Prior = null;
        TimeChannelClip Next = null;
        int index = 0;
        // Absolute target time; any Offset the clip already has is added to time.
        float needsToInsert = clip.Offset + time;

        //检索时间点，查找需要前置有效角标
        for (int i = 0; i < m_clips.Count; i++)
        {
            if (m_clips[i].End >= needsToInsert)
            {
                break;
            }
            Prior = m_clips[i];
        }

        //第0号位要空无一人
        if (Prior == null)
        {
            for (int i = 0; i < m_clips.Count; i++)
            {
                if (m_clips[i].End >= needsToInsert)
                {
                    Next = m_clips[i];
                    break;
                }
            }
            clip.Offset = needsToInsert;

            //无人后置
            if (Next == null)
            {
                m_clips.Add(clip);
                return true;
            }

            index = m_clips.IndexOf(Next);
            //do insert
            //如果插入当前动画不会撞到后一动画
            if (clip.End < Next.Start)
            {
                m_clips.Insert(index, clip);
                clip.Next = Next;
                Next.Prior = clip;
                Next.Offset -= clip.End;
                return true;
            }
            else if (Next.Offset >= clip.Length)//如果插入当前动画会撞到后一动画，但这个动画有足够的空间
            {
                // The clip slides back to end exactly at Next's start; a gap of 5 and a length of
                // 3 give Offset 2 and then Next.Offset 0.
                clip.Offset = Next.Offset - clip.Length;
                m_clips.Insert(index, clip);
                clip.Next = Next;
                Next.Prior = clip;
                Next.Offset -= clip.End;
                return true;
            }
            else
            {
                switch (option)
                {
                    case TimeChannelClipOverrideOptions.None:
                    case TimeChannelClipOverrideOptions.Free:
                    case TimeChannelClipOverrideOptions.NextFirst:
                    case TimeChannelClipOverrideOptions.BothNextPriorKeepSafe:
                        {
                            return false;
                        }
                    case TimeChannelClipOverrideOptions.CurrentFirst:
                    case TimeChannelClipOverrideOptions.PriorFirst:
                    case TimeChannelClipOverrideOptions.ForceAndKeepSize:
                        {
                            // ForceMove returns the amount unchanged, and this branch is reached
                            // only when Next.Offset is smaller than the clip's length. So
                            // needsToTrim stays positive and these options return false.
                            clip.Offset = 0;
                            //其余情况会采用更改附加时间
                            float needsToTrim = (clip.Length - Next.Offset);
                            //前动画没有足够的空间移位容纳时，则不安插此动画
                            needsToTrim = Next.ForceMove(needsToTrim);
                            if (needsToTrim>0)
                            {
                                return false;
                            }

                            //此处再执行插入
                            Next.Offset = 0;
                            clip.Offset = 0;
                            m_clips.Insert(index, clip);
                            clip.Next = Next;
                            Next.Prior = clip;
                            return true;
                        }
                    // Any other option value shows a top-most message box and returns false.
                    default: CalraRio.Win32.MessageBox.ShowTopMost("插入位置空间不足,插入内容失败"); return false;
                }
            }
        }
        else//插入的动作不需要移位处理，只检查插入是否对后动作产生偏差
        {
            // A clip ends before the target, so the new clip's Offset is its gap after Prior,
            // measured from time rather than needsToInsert.
            Next = Prior.Next;
            clip.Offset = time - Prior.End;
            if (Next == null)//如果do-lock.prior时最末位动画时，无需担心撞到后续动画，改动作必为无人后置
            {
                clip.Offset = time - Prior.End;

                clip.Prior = Prior;
                Prior.Next = clip;

                // Prior is the last clip here, so the plain AddClip appends the clip and links it
                // after Prior again.
                AddClip(clip);

                return true;
            }


            index = m_clips.IndexOf(Next);
            // With the clip not yet linked, clip.End plus Prior.End is its absolute end. With
            // Prior ending at 4, a 2 s clip at time 5 gives 3 + 4 = 7, which is before Next at 10.
            if ((clip.End + Prior.End) < Next.Start)
            {
                m_clips.Insert(index, clip);

                clip.Prior = Prior;
                Prior.Next = clip;

                clip.Next = Next;
                Next.Prior = clip;
                // clip.End now counts from Prior, so Next.Offset drops by the clip's gap plus
                // length: 6 - 3 = 3, keeping Next at 10.
                Next.Offset -= clip.End - Prior.End;
                return true;
            }
            else if (Next.Offset >= clip.Length)//如果插入当前动画会撞到后一动画，但这个动画有足够的空间
            {
                // Ends the clip right at Next's start, which leaves Next.Offset at 0 after the
                // subtraction below.
                clip.Offset = Next.Offset - clip.Length;
                m_clips.Insert(index, clip);

                clip.Prior = Prior;
                Prior.Next = clip;

                clip.Next = Next;
                Next.Prior = clip;
                Next.Offset -= clip.End - Prior.End;
                return true;
            }
            else
            {
                switch (option)
                {
                    case TimeChannelClipOverrideOptions.None:
                    case TimeChannelClipOverrideOptions.Free:
                        {
                            return false;
                        }
                    case TimeChannelClipOverrideOptions.NextFirst:
                        {
                            //其余情况会采用更改附加时间
                            float availableLength = clip.Length - Next.Offset;
                            // Pulls Prior and earlier clips back by the shortfall; a gap of 1 and
                            // a 3 s clip need 2. A positive remainder means the earlier gaps were
                            // too small, and in that case no offset has changed.
                            availableLength = Prior.ForceMoveReverse(availableLength);
                            if (availableLength > 0)
                            {
                                return false;
                            }

                            //此处再执行插入
                            clip.Offset = 0;
                            // Prior moved back by exactly the shortfall, so the clip fills the
                            // widened gap with zero offsets on both sides.
                            Next.Offset = 0;
                            m_clips.Insert(index, clip);


                            Prior.Next = clip;
                            clip.Prior = Prior;

                            clip.Next = Next;
                            Next.Prior = clip;
                            return true;
                        }
                    case TimeChannelClipOverrideOptions.BothNextPriorKeepSafe:
                        {
                            //其余情况会采用更改附加时间
                            float availableLength = Next.Offset;
                            // AcceptLength shrinks the clip to the gap before Next, so a 3 s clip
                            // in a 1.5 s gap becomes 1.5 s long; a gap of 0 fails.
                            if (clip.AcceptLength(availableLength))
                            {
                                //此处再执行插入
                                Next.Offset = 0;
                                clip.Offset = 0;
                                Next.Offset = 0;
                                m_clips.Insert(index, clip);

                                Prior.Next = clip;
                                clip.Prior = Prior;

                                clip.Next = Next;
                                Next.Prior = clip;
                                return true;
                            }
                            return false;
                        }
                    case TimeChannelClipOverrideOptions.CurrentFirst:
                    case TimeChannelClipOverrideOptions.PriorFirst:
                    case TimeChannelClipOverrideOptions.ForceAndKeepSize:
                        {
                            clip.Offset = 0;
                            //其余情况会采用更改附加时间
                            float needsToTrim = (clip.Length - Next.Offset);
                            //前动画没有足够的空间移位容纳时，则不安插此动画
                            needsToTrim = Next.ForceMove(needsToTrim);
                            // As in the first branch, ForceMove returns its argument, so the
                            // positive shortfall makes these options return false.
                            if (needsToTrim > 0)
                            {
                                return false;
                            }

                            //此处再执行插入
                            Next.Offset = 0;
                            clip.Offset = 0;
                            m_clips.Insert(index, clip);


                            Prior.Next = clip;
                            clip.Prior = Prior;

                            clip.Next = Next;
                            Next.Prior = clip;
                            return true;
                        }
                    default: CalraRio.Win32.MessageBox.ShowTopMost("插入位置空间不足,插入内容失败"); return false;
                }
            }
        }
    }

    public bool RemoveClip(TimeChannelClip clip)
    {
        if (m_clips.Contains(clip))
        {
            int index = m_clips.IndexOf(clip);
            if (index < m_clips.Count - 1)
            {
                TimeChannelClip Next = m_clips[index + 1];

                // Next absorbs the removed clip's gap and length, so its absolute start stays
                // where it was.
                Next.Offset += clip.Offset + clip.Length;

                if (index > 0)
                {
                    TimeChannelClip Prior = m_clips[index - 1];

                    Prior.Next = Next;
                    Next.Prior = Prior;
                }
                else
                {
                    // Next becomes the first clip, and its enlarged Offset is now its absolute
                    // start.
                    Next.Prior = null;
                }
            }
            else if (index > 0)
            {
                // Removing the last clip only unlinks it from its prior.
                m_clips[index - 1].Next = null;
            }
            return m_clips.Remove(clip);
        }
        // Returns false for a clip not in this channel.
        return false;
    }
}
