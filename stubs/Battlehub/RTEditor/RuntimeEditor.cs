// Stand-in for Battlehub.RTEditor.RuntimeEditor (Battlehub runtime editor): the scene's editor object, registered
// as IRTE while it lives, holding the selection and the tools.
using Battlehub.RTCommon;
using UnityEngine;

namespace Battlehub.RTEditor
{
    public class RuntimeEditor : MonoBehaviour, IRTE
    {
        readonly RuntimeSelection m_Selection = new RuntimeSelection();
        readonly RuntimeTools m_Tools = new RuntimeTools();

        public IRuntimeSelection Selection => m_Selection;
        public RuntimeTools Tools => m_Tools;

        protected virtual void Awake()
        {
            IOC.Register<IRTE>(this);
        }

        protected virtual void OnDestroy()
        {
            IOC.Unregister<IRTE>(this);
        }
    }
}
