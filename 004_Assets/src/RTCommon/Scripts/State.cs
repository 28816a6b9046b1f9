/*
 * State object that reports whether it has been created and declares creation and destruction
 * events, each passing an object.
 */
using System;
using UnityEngine;
using Battlehub.ProBuilderIntegration;


using Battlehub.RTCommon;

namespace Battlehub.RTCommon
{
    public interface IRTEState
    {
        bool IsCreated
        {
            get;
        }
        event Action<object> Created;
        event Action<object> Destroyed;
    }
}
