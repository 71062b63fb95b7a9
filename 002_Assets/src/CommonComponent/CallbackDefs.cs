// First-commit files of the VRMeeting namespaces name CallbackDefs without importing CommonComponent.
global using CallbackDefs = CommonComponent.CallbackDefs;

namespace CommonComponent
{
    public static class CallbackDefs
    {
        public delegate void VoidDelegate();

        public delegate void StringDelegate(string inStr);

        public delegate void ObjDelegate(object inObj);
    }
}
