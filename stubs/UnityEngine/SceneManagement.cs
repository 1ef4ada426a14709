// Stand-in for Unity's UnityEngine.SceneManagement namespace (imported by VipManager and the notification code; nothing in it is called).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }
}
