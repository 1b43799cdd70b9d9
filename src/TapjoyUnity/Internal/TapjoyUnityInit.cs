#if UNITY_ANDROID && ! UNITY_EDITOR
namespace TapjoyUnity.Internal
{
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityCompat;

    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        static bool initialized = false;

        void Awake()
        {
            if (initialized)
                return;
            initialized = true;

            ApiBindingAndroid.Install();

            #region Wrap Unity types references

            SceneManager.activeSceneChanged += (oldScene, newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
            SceneManager.sceneLoaded += (scene, mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
            SceneManager.sceneUnloaded += scene => UnityDependency.OnSceneUnloaded(Wrap(scene));

            // need to provide an anonymous class that delegates to SceneManager.sceneCount
            UnityDependency.sceneCount = () => SceneManager.sceneCount;

            // need to provide a class that wraps the call to SceneManager.GetActiveScene
            UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());

            // need to provide a class that wraps the call to SceneManager.GetSceneAt()
            UnityDependency.GetSceneAt = (index) => Wrap(SceneManager.GetSceneAt(index));

            UnityDependency.ToJson = JsonUtility.ToJson;

            #endregion Wrap Unity types references
        }

        // helper to wrap Unity scene object in compat class
        static SceneCompat Wrap(Scene scene) => new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
    }
}
#endif
