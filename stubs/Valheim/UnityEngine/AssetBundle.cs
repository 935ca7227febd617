// Stand-in for the Unity engine (UnityEngine), which can't be had here: an asset bundle read from
// the plain text placeholder that stands in for the real bundle (see src/Assets/tordavio). Each
// line is one of:
//   asset <path>                                the asset that the following lines build
//   object <path in the asset>: <component>...  a GameObject and its components, by type name
//   set <object path> <component> <field> <value>  a field: a text, or another object's path
// and lines starting with # are comments. Plain own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, GameObject> m_assets = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            var objects = new Dictionary<string, GameObject>();
            string asset = null;
            Type[] types = typeof(AssetBundle).Assembly.GetTypes();
            using var reader = new StreamReader(stream);
            for (string line; (line = reader.ReadLine()) != null;)
            {
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2 || words[0].StartsWith("#"))
                    continue;

                if (words[0] == "asset")
                {
                    objects.Clear();
                    asset = words[1];
                }
                else if (words[0] == "object")
                {
                    string path = words[1].TrimEnd(':');
                    var go = new GameObject(path.Split('/').Last()) { m_asset = true };
                    if (path.Contains('/'))
                        go.transform.parent = objects[path.Substring(0, path.LastIndexOf('/'))].transform;
                    else
                        bundle.m_assets[asset] = go;
                    objects[path] = go;
                    foreach (string typeName in words.Skip(2))
                        go.AddComponent(types.First(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t)));
                }
                else if (words[0] == "set" && words.Length > 4)
                {
                    Component component = objects[words[1]].m_components.First(c => c.GetType().Name == words[2]);
                    FieldInfo field = component.GetType().GetField(words[3]);
                    string text = string.Join(" ", words.Skip(4));
                    object value = text;
                    if (field.FieldType == typeof(GameObject))
                        value = objects[text];
                    else if (typeof(Component).IsAssignableFrom(field.FieldType))
                        value = objects[text].m_components.FirstOrDefault(c => field.FieldType.IsInstanceOfType(c));
                    field.SetValue(component, value);
                }
            }
            return bundle.m_assets.Count > 0 ? bundle : null;
        }

        public T LoadAsset<T>(string name) where T : Object => m_assets.TryGetValue(name, out GameObject asset) ? asset as T : null;

        public string[] GetAllAssetNames() => m_assets.Keys.Select(k => k.ToLowerInvariant()).ToArray();

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (GameObject asset in m_assets.Values)
                    Destroy(asset);
            }
            m_assets.Clear();
        }
    }
}
