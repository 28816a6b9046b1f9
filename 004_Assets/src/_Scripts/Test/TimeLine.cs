using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Vision.Test
{
    /// <summary>
    /// Stores actions per frame index and plays them on a thread-pool task at FramePerSecond.
    /// </summary>
    public class TimeLine
    {
        /// <summary>
        /// 获取或设置帧率
        /// </summary>
        public int FramePerSecond { get; set; }

        /// <summary>
        /// 获取或设置数据
        /// </summary>
        private LuaTable<List<Action>> Data = new LuaTable<List<Action>>();

        private int maxReq = 0;
        /// <summary>
        /// 获取或设置帧列表
        /// </summary>
        public List<Action> this[int FrameIndex]
        {
            get
            {
                // Reading any index records it as the highest requested frame, and Run plays
                // frames 0 through that value inclusive, so merely reading an index extends
                // playback.
                maxReq = maxReq > FrameIndex ? maxReq : FrameIndex;
                return Data[FrameIndex];
            }
        }

        /// <summary>
        /// 开始运行
        /// </summary>
        public void Run(Action onfinished)
        {
            System.Threading.Tasks.Task.Run(() => {
                // A non-positive rate is replaced with 1 and written back to the property.
                FramePerSecond = FramePerSecond <= 0 ? 1 : FramePerSecond;
                // Integer division: 30 fps gives 33 ms per frame, so playback runs slightly fast,
                // and rates above 1000 give 0, so there is no sleep at all.
                int yield = 1000 / FramePerSecond;
                DateTime dt = DateTime.MinValue;

                for (int frame = 0; frame <= maxReq; frame++)
                {
                    dt = DateTime.Now;

                    var lst = this[frame];
                    if (lst != null)
                    {
                        for (int i = 0; i < lst.Count; i++)
                            lst[i]?.Invoke();
                    }

                    var min = (DateTime.Now - dt).TotalMilliseconds;
                    // When a frame's actions take longer than the budget, no sleep happens and the
                    // next frame starts at once without catching up.
                    int Yield = (int)(yield - min);
                    if (Yield > 0)
                        System.Threading.Thread.Sleep(Yield);
                }

                onfinished?.Invoke();

                // Run discards the task, so onfinished is the only completion signal. An exception
                // from an action ends the task before onfinished is called.
                return 0;
            });
        }
    }
}
