/*
 * Plugin entry point. On Awake it creates a hidden GameObject that is kept across scene loads and
 * attaches RemovedContentModManager to it, and that component's Start does the actual loading.
 */
using BepInEx;
using UnityEngine;
using UFoxLib;

namespace RemovedContentMod
{
    [BepInDependency("obletix.ufoxlib", "1.2.0")]
    [BepInPlugin("obletix.removedContentMod", "RemovedContentMod", "1.1.1")]
    public class RemovedContentModInit : BaseUnityPlugin
    {
        private void Awake()
        {
            LoadMod();
        }

        private void LoadMod()
        {
            GameObject unscrapper = new GameObject("UnscrappusTheUnscrapper");
            unscrapper.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(unscrapper);
            unscrapper.AddComponent<RemovedContentModManager>();
        }
    }
}
