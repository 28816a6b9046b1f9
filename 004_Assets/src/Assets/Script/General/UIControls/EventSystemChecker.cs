/*
 * Makes sure a scene with this canvas gets an EventSystem. Each FixedUpdate, while no recheck is
 * pending, it looks for one. If none exists, it schedules one delayed recheck through
 * CoroutineHelper.DoInLater with a delay argument of 1f. The recheck creates an object holding an
 * EventSystem and a StandaloneInputModule, but only if one is still absent.
 */
using UnityEngine;
using CalraRio.Unity;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Canvas))]
[DisallowMultipleComponent]
public class EventSystemChecker : MonoBehaviour
{
    private bool HasRunCheck;

    private void FixedUpdate()
    {
        if (HasRunCheck)
        {
            return;
        }

        if (!FindObjectOfType<EventSystem>())
        {
            // Set before scheduling, so later FixedUpdates do not queue more rechecks while one is
            // waiting.
            this.HasRunCheck = true;
            CoroutineHelper.DoInLater(() =>
            {
                if (!FindObjectOfType<EventSystem>())
                {
                    GameObject gameObject = new GameObject("[Event System . Create By EventSystem Checker]");
                    Debug.Log("Require And Create EventSystem:" + name);
                    gameObject.AddComponent<EventSystem>();
                    gameObject.AddComponent<StandaloneInputModule>();
                    // Cleared only after creating one, so checking resumes and can react if the
                    // EventSystem is later removed.
                    HasRunCheck = false;
                }
            }, 1f);
        }
    }
}
