// Stand-in for the Unity engine's UnityEngine.SceneManagement: ADManager imports the namespace and
// calls nothing of it, so it holds one empty type.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
    }
}
