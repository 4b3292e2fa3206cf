// Stand-in for Unity's engine (UnityEngine.ScriptableObject): data objects; always assets (no messages).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)System.Activator.CreateInstance(typeof(T), true);
            Engine.Fill(o, 0);
            return o;
        }
    }
}
