/*
 * Drives a colour-fade demo built from UI buttons and Graphics. In the editor, Reset groups the
 * Images under an AudioSource's transform by parent, making one named stage per parent with evenly
 * spaced hues. The ss button turns those stages into TestClipIncludeStage objects, each holding
 * one TestAnimateClip per Graphic, and hands them to a testPlayer. Each clip fades its Graphic
 * from white to its colour, then calls MoveForward on its owning stage. Three other buttons set
 * mutually exclusive static flags that callers read once through GetL, GetR and GetE.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CalraRio;
using CalraRio.Unity;
using System.Collections.Generic;
using Test;

namespace Test
{
    public class GradientColorFieldWithAnimation : MonoBehaviour
    {
        public Button ll;
        public Button rr;
        public Button ee;
        public Button ss;
        /// <summary>
        /// Set by the Up arrow in Update; nothing in this class sets it back to false.
        /// </summary>
        public static bool MouseHasDown { get; internal set; } = false;
        public Text txt;
       
        [System.Serializable]
        struct GCP
        {
            public Graphic graphic;
            public Color color;
        }

        /// <summary>
        /// A named group of Graphics that StartPlay turns into one TestClipIncludeStage.
        /// </summary>
        [System.Serializable]
        struct GCSteage
        {
            public string Name;
            public GCP[] gCPs;
        }
        /// <summary>
        /// Written only by the button handlers, each of which sets one flag and clears the other
        /// two.
        /// </summary>
        static bool L, R, E;
        internal static string text=string.Empty;
        
        /// <summary>
        /// Peeks at the flags without consuming them, unlike the getters below.
        /// </summary>
        public static bool GetAny()
        {
            return L || R || E;
        }
        /// <summary>
        /// Consume-once read: a true flag is reported once and cleared, so the next call returns
        /// false until the button is clicked again.
        /// </summary>
        public static bool GetR()
        {
            if (R)
            {
                R = false;
                return true;
            }
            return R;
        }

        public static bool GetL()
        {
            if (L)
            {
                L = false;
                return true;
            }
            return L;
        }

        public static bool GetE()
        {
            if (E)
            {
                E = false;
                return true;
            }
            return E;
        }

        [SerializeField] GCSteage[] ssteages;
        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, and this
        /// overwrites ssteages. An AudioSource must be present in the scene.
        /// </summary>
        void Reset()
        {
            var dict = new Dictionary<Transform, List<Image>>();
             var results = FindObjectOfType<AudioSource>().transform.GetComponentsInChildren<Image>();
            for (int i = 0; i < results.Length; i++)
            {
                // The first Image seen under a parent creates that parent's list.
                if (!dict.ContainsKey(results[i].transform.parent))
                    dict.Add(results[i].transform.parent, new List<Image>());
                    dict[results[i].transform.parent].Add(results[i]);
                
            }

            var _stages = new List<GCSteage>();
            // Kept as float so that index/dict.Count is a fraction. With 4 parents the stages
            // start at hues 0, 0.25, 0.5 and 0.75.
            float index = 0f;
            foreach(var ps in dict)
            {
                _stages.Add(
                    new GCSteage()
                    {
                        Name = ps.Key.name,
                        gCPs= GetGCPS( ps.Value, index/dict.Count)
                    }
                    );
                index++;
            }
            ssteages = _stages.ToArray();

        }

        /// <summary>
        /// Spreads a group over a fifth of the hue wheel past v. For 5 images and v 0.25, image 0
        /// gets 1/5/5+0.25 = 0.29 and image 4 gets 0.45.
        /// </summary>
        GCP[] GetGCPS(List<Image> value, float v)
        {
            GCP[] _gs = new GCP[value.Count];
            for (int i = 0; i < _gs.Length; i++)
            {
                _gs[i] = new GCP()
                {
                    color = GetColor((i+1f)/5f/ _gs.Length + v), graphic = value[i]
                };
            }
            return _gs;
        }

        Color GetColor(float v)
        {
            return Color.HSVToRGB(v,0.75f,1f);
        }

        private void Start()
        {
            ll.onClick.AddListener(llcc);
            rr.onClick.AddListener(rrcc);
            ee.onClick.AddListener(eecc);
            // Only ss starts playback; the other three buttons only set flags.
            ss.onClick.AddListener(StartPlay);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                MouseHasDown = true;
            }
        }

        /// <summary>
        /// Builds a new player on each click from the serialized stages, keeping stage and Graphic
        /// order.
        /// </summary>
        private void StartPlay()
        {
           var t= new TestClipIncludeStage[ssteages.Length];
            for (int i = 0; i < t.Length; i++)
            {
                TestAnimateClip[] clips = new TestAnimateClip[ssteages[i].gCPs.Length];
                for (int g = 0; g < clips.Length; g++)
                {
                    GCP gCP = ssteages[i].gCPs[g];
                    clips[g] = new TestAnimateClip(gCP.graphic, gCP.color);
                }
                t[i] = new TestClipIncludeStage(ssteages[i].Name, clips);
            }
            testPlayer testPlayer = new testPlayer(t);
            testPlayer.OnInitFinished = InitFinished;
            testPlayer.OnPlayFinished = PlayFinished;
            testPlayer.Play();
        }

        private void PlayFinished()
        {
            Debug.Log("quit on play finished");
        }

        private void InitFinished()
        {
            Debug.Log("Init Finished");
        }

        void eecc()
        {
            E = true;
            L = R = false;
        }
        void rrcc()
        {
            R = true;
            E = L = false;
        }
        void llcc()
        {
            L = true;
            E = R = false;
        }
    }


    /// <summary>
    /// One fade step for one Graphic. Prepare snaps the Graphic to white and marks this clip as
    /// current. Play fades to the target colour and calls Finish after 1 s. Finish applies the
    /// colour, clears the state and moves the owning stage forward.
    /// </summary>
    public class TestAnimateClip : IAnimateClip
    {
        /// <summary>
        /// The clip most recently prepared; Finish clears it only if it still points at this clip.
        /// </summary>
        public static TestAnimateClip current;
        public string ClipName;
        Graphic g;
        Color c;
        TestClipIncludeStage father;

        public bool Prepared { get; protected set; }
        public bool Finished { get; protected set; }

        public bool isPlaying { get; protected set; }

        public System.Action OnAnimateQuit { get; set; }

        public TestAnimateClip(Graphic graphic,Color fadeColor)
        {
            g = graphic;
            c = fadeColor;
        }
        /// <summary>
        /// True only when the clip is neither playing nor already prepared.
        /// </summary>
        public bool CanPlay()
        {
            if (isPlaying) return false;
            if (Prepared) return false;
            return true;
        }
        public static readonly Color WhiteColor = Color.white;
        /// <summary>
        /// The final colour goes through PushJob while the flags change at once. father must have
        /// been set through SetStage, because MoveForward runs on it before OnAnimateQuit fires.
        /// </summary>
        public void Finish()
        {
            Debug.Log("Clip Finished "+ ClipName);
            CoroutineHelper.PushJob(()=> {
                g.color = c;
            });
            
            isPlaying = false;
            Prepared = false;
            Finished = true;
            if (current != null && current == this)
                current = null;
            father.MoveForward();
            OnAnimateQuit?.Invoke();
        }

        internal void SetStage(TestClipIncludeStage testClipIncludeStage)
        {
            father = testClipIncludeStage;
        }

        /// <summary>
        /// The log comes before the guard, so a repeated call still logs but does not restart the
        /// fade.
        /// </summary>
        public void Play()
        {
            Debug.Log( ClipName+" playing.");
            if (isPlaying) return;
            Finished = false;
            Prepared = false;
            isPlaying = true;
            CoroutineHelper.PushCoroutine(fadeAnimation());
        }

        /// <summary>
        /// CrossFadeColor ignores time scale and leaves alpha alone, while the 1 s wait before
        /// Finish runs on scaled time.
        /// </summary>
        System.Collections.IEnumerator fadeAnimation()
        {
            yield return new WaitForEndOfFrame();
            g.color = Color.white;
            g.CrossFadeColor(c, 0.5f, true, false);
            yield return new WaitForSeconds(1f);
            Finish();
        }
        /// <summary>
        /// Only the colour reset is queued through PushJob; the flags and current are set
        /// immediately.
        /// </summary>
        public void Prepare()
        {
            CoroutineHelper.PushJob(() => {
            g.color = WhiteColor;
            g.CrossFadeColor(Color.white, 0.1f, true, false);
            });
            isPlaying = false;
            Finished = false;
            current = this;
            Prepared = true;
            Debug.Log(ClipName + " prepared.");
        }
    }

    public class TestClipIncludeStage : StageSample
    {
        string name;
        private static readonly unityDebug debug = new unityDebug();
        /// <summary>
        /// Inside this class this property hides the UnityEngine.Debug class, which is why the
        /// methods here write UnityEngine.Debug in full.
        /// </summary>
        protected override IAnimateLogProvider Debug => debug;

        private class unityDebug : IAnimateLogProvider
        {
            public void log(object log)
            {
                UnityEngine.Debug.Log(log.ToString());
            }

            public void logError(object error)
            {
                UnityEngine.Debug.LogError(error.ToString());
            }

            public void logWarming(object warming)
            {
                UnityEngine.Debug.LogWarning(warming.ToString());
            }
        }

        /// <summary>
        /// Marks entry finished, then moves forward at once.
        /// </summary>
        public override void Enter()
        {
            UnityEngine.Debug.Log(name + " Enter, with clips " + m_Clips.Count.ToString());
            EnterFinished = true;
            
            MoveForward();
        }

        public override void Instantiate()
        {
            UnityEngine.Debug.Log($"{name} Instantiate");
            InstantiateFinished = true;
        }

        public override void Init()
        {
            base.Init();
            InitFinished = true;
        }

        public override void Quit()
        {
            UnityEngine.Debug.Log($"{name} Quit");
            QuitFinished = true;
        }
    }

    public class testStage : IStage
    {
        string kage;

        public bool InstantiateFinished { get; private set; }
        public bool InitFinished { get; private set; }
        public bool EnterFinished { get; private set; }
        public bool QuitFinished { get; private set; }

        /// <summary>
        /// From 3, MoveForward returns true at 4 and 5 and false on reaching 6. MoveBackward
        /// returns true at 2 and 1 and false at 0.
        /// </summary>
        int index = 3;

        public testStage(string kage)
        {
            this.kage = kage;
        }

        public void Enter()
        {
            logN("enter");
            EnterFinished = true;
        }

        void logN(object n)
        {
            // Prints kage, the counter and the event, for example "a--4   ++".
            Debug.Log(string.Format("{0}--{1}   {2}", kage, index, n));
        }

        public void Init()
        {
            logN("init");
            InitFinished = true;
        }

        public void Instantiate()
        {
            logN("instantiate");
            InstantiateFinished = true;
        }

        public bool MoveBackward()
        {
            index--;
            logN("--");
            return index > 0;
        }

        public bool MoveForward()
        {
            index++;
            logN("++");
            return index < 6;
        }

        public void Quit()
        {
            Debug.Log(kage + " quit.");
            QuitFinished = true;
            logN("#");
        }
    }
}
