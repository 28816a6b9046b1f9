using UnityEngine.EventSystems;

namespace CalraRio.Unity.UI
{
    /// <summary>
    /// Base of CalraRio's UI components (UserRect and the widgets built on it): a UIBehaviour whose messages they override.
    /// </summary>
    public abstract class UIComponent : UIBehaviour
    {
    }
}
