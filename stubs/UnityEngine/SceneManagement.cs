// Stand-in for Unity's UnityEngine.SceneManagement: one scene, the one the host builds (engine not rebuilt; see README "Stand-ins").
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = "Main" };
    }
}
