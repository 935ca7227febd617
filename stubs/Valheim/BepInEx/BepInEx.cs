// Stand-in for the BepInEx loader, which can't be had here: the plug-in base class and attribute,
// the paths under the game folder, and the loader that loads the plug-ins. Plain own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    public static class Paths
    {
        public static string GameRootPath { get; internal set; }

        public static string ConfigPath => Path.Combine(GameRootPath, "BepInEx", "config");

        public static string PluginPath => Path.Combine(GameRootPath, "BepInEx", "plugins");
    }
}

namespace BepInEx.Configuration
{
    // Only named by a using; nothing in it is called.
    internal static class Marker
    {
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static readonly Dictionary<string, BaseUnityPlugin> PluginInfos = new Dictionary<string, BaseUnityPlugin>();

        // Loads each assembly under <game folder>/BepInEx/plugins and adds every [BepInPlugin]
        // class in it to the loader's GameObject, which wakes it.
        public static void Start(string gameRootPath)
        {
            Paths.GameRootPath = gameRootPath;
            var manager = new GameObject("BepInEx_Manager");
            foreach (string file in Directory.GetFiles(Directory.CreateDirectory(Paths.PluginPath).FullName, "*.dll", SearchOption.AllDirectories))
            {
                string assemblyName = AssemblyName.GetAssemblyName(file).Name;
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                                    ?? Assembly.LoadFrom(file);
                foreach (Type type in assembly.GetTypes())
                {
                    BepInPlugin info = type.GetCustomAttribute<BepInPlugin>();
                    if (info == null || !typeof(BaseUnityPlugin).IsAssignableFrom(type) || PluginInfos.ContainsKey(info.GUID))
                        continue;

                    Debug.Log($"[BepInEx] Loading [{info.Name} {info.Version}]");
                    PluginInfos[info.GUID] = (BaseUnityPlugin)manager.AddComponent(type);
                }
            }
        }
    }
}
