// Stand-in for Unity's SceneManager: scene loads run the builder the host gave for that build index.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        // Loads at the end of the frame.
        public static void LoadScene(int sceneBuildIndex)
        {
            AsyncOperation op = Runtime.QueueLoad(sceneBuildIndex, LoadSceneMode.Single);
            op.progress = 0.9f;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Runtime.QueueLoad(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            return Runtime.QueueLoad(sceneBuildIndex, mode);
        }

        public static Scene GetActiveScene()
        {
            Scene scene = new Scene();
            scene.buildIndex = Runtime.s_ActiveScene;
            return scene;
        }
    }
}
