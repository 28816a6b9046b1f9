using UnityEngine;

public class ThrowableWindowPanel : EditorPanel<ThrowableWindowPanel>
{
    // Start is called before the first frame update
    void Start()
    {
        // The panel opens itself as soon as it starts.
        SetOn(null, true);
    }
}
