/*
 * Stand-in for the Unity engine's Android Java bridge. Only an Android player reaches it, and the
 * stand-in engine runs as a desktop player, so each call only logs.
 */
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected readonly string m_className;
        public AndroidJavaObject(string className) { m_className = className; }
        public void CallStatic(string method, params object[] args) { Debug.Log("Android: " + m_className + "." + method); }
        public T GetStatic<T>(string field) where T : class { return null; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
