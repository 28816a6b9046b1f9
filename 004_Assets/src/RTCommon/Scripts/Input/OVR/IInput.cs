/*
 * Puts key, axis, pointer position and pointer button queries behind one interface, with a
 * multitouch emulator that can be set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battlehub.RTCommon
{
    public interface IInput
    {
        MultitouchEmulator MultitouchEmulator
        {
            set;
            get;
        }

        bool IsAnyKeyDown();

        float GetAxis(InputAxis axis);

        bool GetKeyDown(KeyCode key);

        bool GetKeyUp(KeyCode key);

        bool GetKey(KeyCode key);

        /// <summary>
        /// This method takes a pointer index, while the three button methods below take a button
        /// index.
        /// </summary>
        Vector3 GetPointerXY(int pointer);

        bool GetPointerDown(int button);

        bool GetPointerUp(int button);

        bool GetPointer(int button);
    }
}
