// Stand-in for the Unity engine's Resources.Load: reads the JSON prefabs and assets in the build
// output's Resources folder. A prefab is {"name", "tag", "layer", "active", "position", "scale",
// "components": {"TypeName": {"field": value}}, "children": [...]}; another asset is
// {"asset": "TypeName", "field": value}. Values are numbers, strings, booleans, enum names, arrays
// for a Vector3 or a Color, a resource path or an object for an asset; a Material's keys are its
// colours by property name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private const BindingFlags kMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static Object Load(string path)
        {
            Object loaded;
            if (cache.TryGetValue(path, out loaded)) return loaded;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;

            JsonElement json = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            JsonElement asset;
            Engine.loadingAsset = true;
            try
            {
                loaded = json.TryGetProperty("asset", out asset)
                    ? (Object)Fill(Activator.CreateInstance(Engine.FindType(asset.GetString()), true), json)
                    : Prefab(json, null);
            }
            finally { Engine.loadingAsset = false; }
            if (loaded.name == null) loaded.name = Path.GetFileName(path);
            cache[path] = loaded;
            return loaded;
        }

        private static GameObject Prefab(JsonElement json, Transform parent)
        {
            JsonElement name;
            GameObject go = new GameObject(json.TryGetProperty("name", out name) ? name.GetString() : null);
            if (parent != null) go.transform.AttachTo(parent);
            foreach (JsonProperty p in json.EnumerateObject())
            {
                switch (p.Name)
                {
                    case "tag": go.tag = p.Value.GetString(); break;
                    case "layer": go.layer = p.Value.GetInt32(); break;
                    case "active": go.activeSelf = p.Value.GetBoolean(); break;
                    case "position": go.transform.localPosition = (Vector3)Convert(p.Value, typeof(Vector3)); break;
                    case "scale": go.transform.localScale = (Vector3)Convert(p.Value, typeof(Vector3)); break;
                    case "components":
                        foreach (JsonProperty c in p.Value.EnumerateObject())
                            Fill(go.AddComponent(Engine.FindType(c.Name)), c.Value);
                        break;
                    case "children":
                        foreach (JsonElement child in p.Value.EnumerateArray()) Prefab(child, go.transform);
                        break;
                }
            }
            return go;
        }

        private static object Fill(object target, JsonElement json)
        {
            foreach (JsonProperty p in json.EnumerateObject())
            {
                if (p.Name == "asset") continue;
                if (target is Material) { ((Material)target).SetColor(p.Name, (Color)Convert(p.Value, typeof(Color))); continue; }
                // Fields of any access are set here, private ones included, and a key with no
                // matching field falls to a property; Unity's serializer writes only public or
                // SerializeField fields and never properties.
                FieldInfo field = null;
                for (Type t = target.GetType(); field == null && t != null; t = t.BaseType)
                    field = t.GetField(p.Name, kMembers | BindingFlags.DeclaredOnly);
                if (field != null) { field.SetValue(target, Convert(p.Value, field.FieldType)); continue; }
                PropertyInfo property = target.GetType().GetProperty(p.Name, kMembers);
                property.SetValue(target, Convert(p.Value, property.PropertyType));
            }
            return target;
        }

        private static object Convert(JsonElement v, Type type)
        {
            if (type == typeof(Vector3)) return new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle());
            if (type == typeof(Color)) return new Color(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle(), v.GetArrayLength() > 3 ? v[3].GetSingle() : 1f);
            if (type.IsEnum) return Enum.Parse(type, v.GetString());
            if (typeof(Object).IsAssignableFrom(type))
                return v.ValueKind == JsonValueKind.String ? Load(v.GetString()) : Fill(Activator.CreateInstance(type, true), v);
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            return System.Convert.ChangeType(v.GetDouble(), type);
        }
    }
}
