/*
 * Supplies the step decisions for a StagePlayerSample by acting as its own IStepProvider. Each
 * query forwards to a static check on GradientColorFieldWithAnimation, except that StepForward
 * first lets a playable, unfinished TestAnimateClip.current advance the stage.
 */
using Common;
using Vision.RRRP;

namespace Test
{
    public class testPlayer:StagePlayerSample,IStepProvider
    {
        public bool AnyStep()
        {
            return GradientColorFieldWithAnimation.GetAny();
        }

        public bool CanQuit()
        {
            if (GradientColorFieldWithAnimation.GetE())
            {
                UnityEngine.Debug.Log("---shut--");
                
                return true;
            }
            return false;
        }

        public bool StepBackward()
        {
            if (GradientColorFieldWithAnimation.GetL())
            {
                UnityEngine.Debug.Log("<<<");
                return true;
            }
            return false;
        }

        public bool StepForward()
        {
           
            // The clip test runs before GetR, so while the current clip is unfinished and CanPlay
            // is true the step goes forward without consulting GetR.
            if (TestAnimateClip.current!=null && !TestAnimateClip.current.Finished && TestAnimateClip.current.CanPlay())
            {
                UnityEngine.Debug.Log(TestAnimateClip.current.ClipName+ " >->");
                return true;
            }
            if (GradientColorFieldWithAnimation.GetR())
            {
                UnityEngine.Debug.Log(">>>");
                return true;
            }
          
          
            return false;
        }

        // 当该 StagePlayer 暂停下一页的时候,需要使用该方法提供的对象进行判定
        protected override IStepProvider GetStepProvider()
        {
            return this;
        }

        /// <summary>
        /// The value passed in is discarded; GetStepProvider keeps returning this instance.
        /// </summary>
        protected override void SetStepProvider(IStepProvider value)
        {

        }
    }
}
