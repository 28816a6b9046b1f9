/*
 * Singleton switch for the 2D editing mode, paired with VAEditor so that one editor is enabled at
 * a time. While this component is enabled, Update calls Run each frame and turns the 3D editor off
 * if it became active. Enable and Disable also swap the _Grey value on two graphics whose
 * materials Init creates, so Init must have run before either is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class VAEditor2D : MonoBehaviour
{
    public static VAEditor2D Editor { get; private set; }
    public static bool Activated => Editor != null && Editor.enabled == true;

    [SerializeField]
    private Graphic graphicA;
    [SerializeField]
    private Graphic graphicB;

    /// <summary>
    /// Set by SceneObjectScreen when it receives a mouse-down.
    /// </summary>
    private static Object m_activeObject;
    public static Object activeObject 
    { 
        get=> m_activeObject; 
        set=>m_activeObject=value; 
    }

    void Awake()
    {
        Editor = this;
    }

    public static void Run()
    {
        if (VAEditor.Actived)
        {
            VAEditor.Disable();
        }
    }
    void Start()
    {
        Init();
    }

    // Update is called once per frame
    void Update()
    {
        Run();
    }
    private void Init()
    {
        // Each graphic gets its own Material instance, so setting _Grey on one leaves the other
        // unchanged.
        Shader shader = Shader.Find("魅演3D/GrayImage");
        graphicA.material = new Material(shader);
        graphicB.material = new Material(shader);

        graphicA.SetMaterialDirty();
        graphicB.SetMaterialDirty();
    }

    /// <summary>
    /// Gives graphicA a _Grey of 0 and graphicB a _Grey of 1; Disable sets the opposite pair.
    /// </summary>
    public static void Enable()
    {
        Editor.enabled = true;
        VAEditor.Disable();
        Editor.graphicA.material.SetFloat("_Grey", 0);
        Editor.graphicB.material.SetFloat("_Grey", 1);
    }
    public static void Disable()
    {
        Editor.enabled = false;
        if (VAEditor.Actived == false)
        {
            VAEditor.TryEnable();
        }
        Editor.graphicA.material.SetFloat("_Grey", 1);
        Editor.graphicB.material.SetFloat("_Grey", 0);
    }

    /// <summary>
    /// Instance wrappers around the static Enable and Disable.
    /// </summary>
    public void Ev_Enable()
    {
        Enable();
    }
    public void Ev_Disable()
    {
        Disable();
    }
}
