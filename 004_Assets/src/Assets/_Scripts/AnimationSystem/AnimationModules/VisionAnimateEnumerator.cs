/*
 * Builds a fixed catalogue of animation descriptors when constructed: three named categories of
 * regular animations plus a separate dictionary of special ones. Each descriptor pairs an
 * animation type with a display name and a tag. GetAnimateInfo looks up a name across all
 * categories first, then among the special animations, and returns null when nothing matches.
 */
using System.Collections;
using System.Collections.Generic;
using System;
namespace Vision.Animation.Vision
{
    public class VisionAnimateEnumerator
    {
        Dictionary<string, VisionAnimateCollection> anims;
        public IDictionary<string, VisionAnimateInfo> SpecialAnimations;
        public IDictionary<string, VisionAnimateCollection> Animations => anims;

        /// <summary>
        /// Returns the first match found. Categories are searched before SpecialAnimations, so a
        /// regular animation would shadow a special one of the same name.
        /// </summary>
        public VisionAnimateInfo GetAnimateInfo(string animateName)
        {
            foreach(var kvc in anims)
            {
                var col = kvc.Value;
                foreach(var info in col)
                {
                    if(info.AnimateName.Equals(animateName))
                    {
                        return info;
                    }
                }
            }

            if(SpecialAnimations.ContainsKey(animateName))
            {
                return SpecialAnimations[animateName];
            }
            return null;
        }


        public VisionAnimateEnumerator()
        {
            anims = new Dictionary<string, VisionAnimateCollection>();
            SpecialAnimations = new Dictionary<string, VisionAnimateInfo>();

            // These keys are how callers read categories from Animations. Dictionary.Add throws on
            // a repeated key, so each key can appear only once.
            anims.Add("进场动画", GetEntryAnimates());
            anims.Add("强调动画", GetEmphasizeAnimates());
            anims.Add("退场动画", GetExitAnimates());

            AddSpecialAnimationsList();
        }

        private void AddSpecialAnimationsList()
        {
            var info = new VisionAnimateInfo(typeof(A_YA_Mvv_PlayVideoClip),"播放视频","sp");
            // Keyed by AnimateName, so GetAnimateInfo finds it under the same name the descriptor
            // carries.
            SpecialAnimations.Add(info.AnimateName, info);
        }

        private VisionAnimateCollection GetAnimatePathAnimates()
        {
            
            VisionAnimateCollection collection = new VisionAnimateCollection();
            return collection;
        }

        private VisionAnimateCollection GetExitAnimates()
        {
            VisionAnimateCollection collection = new VisionAnimateCollection();
            VisionAnimateInfo fadeOut = new VisionAnimateInfo(typeof(A_YA_MviFadeOut),"淡出","退出");
            VisionAnimateInfo LeftFadeOut = new VisionAnimateInfo(typeof(A_YA_MviLeftFadeOut), "左边飞出", "退出");

            collection.Add(fadeOut);
            collection.Add(LeftFadeOut);

            return collection;
        }

        private VisionAnimateCollection GetEmphasizeAnimates()
        {
            VisionAnimateCollection collection = new VisionAnimateCollection();

            VisionAnimateInfo puise = new VisionAnimateInfo(typeof(A_YA_MviSizeChange),"旋转放大","强调");

            collection.Add(puise);

            return collection;
        }

        private VisionAnimateCollection GetEntryAnimates()
        {
            VisionAnimateCollection collection = new VisionAnimateCollection();

            // Entries are enumerated in the order they are added here.
            VisionAnimateInfo rotateIn = new VisionAnimateInfo(typeof(A_YA_MviRotateIn),"旋转进入","进入");
            VisionAnimateInfo fadein = new VisionAnimateInfo(typeof(A_YA_MviFadeIn),"淡入","进入");
            VisionAnimateInfo LeftFadein = new VisionAnimateInfo(typeof(A_YA_MviLeftFadeIn), "左边飞入", "进入");


            collection.Add(rotateIn);
            collection.Add(fadein);
            collection.Add(LeftFadein);

            return collection;
        }
    }
}
