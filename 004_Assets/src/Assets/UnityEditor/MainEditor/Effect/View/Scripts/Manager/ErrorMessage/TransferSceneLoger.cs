/*
 * Static access point for a status Text. Start registers the instance and OnDestroy clears it. Set
 * forwards any object's string form to the instance, and does nothing while none is registered.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransferSceneLoger : MonoBehaviour
{
    public static TransferSceneLoger singleton;

    private Text logtxt;
    // Start is called before the first frame update
    void Start()
    {
        singleton = this;
    }

    private void OnDestroy()
    {
        singleton = null;
    }

    public void set(string value = "请稍后...")
    {
        // Fetches the Text from the same object on first use; without one, set changes nothing.
        if (!logtxt)
        {
            logtxt = GetComponent<Text>();
        }

        if (logtxt)
        {
            logtxt.text = value;
        }
    }

    public static void Set(object log)
    {
        singleton?.set(log.ToString());
    }
}
