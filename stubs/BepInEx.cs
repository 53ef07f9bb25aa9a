// Stand-in for BepInEx, the plug-in loader: the plug-in base class and the attributes it reads.
using System;

namespace BepInEx
{
    public class BaseUnityPlugin : UnityEngine.MonoBehaviour { }

    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// This stub drops the arguments; BepInEx keeps them.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID, string MinimumDependencyVersion) { }
    }
}
