/*
 * Groups three delegate types: no argument, one string, one object.
 */
namespace CommonComponent
{
    public static class CallbackDefs
    {
        public delegate void VoidDelegate();

        public delegate void StringDelegate(string inStr);

        public delegate void ObjDelegate(object inObj);
    }
}
