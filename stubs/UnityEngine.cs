// Stand-in for the Unity engine, which cannot be had here: only the members that the plugin, the
// start and the tests call. There is no scene, renderer or lifecycle; the host drives Awake, Start
// and OnDestroy through SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name { get; set; }

    /// <summary>
    /// Clones the GameObject with its components, field for field, as "name(Clone)" under parent.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        var clone = new GameObject(original.name + "(Clone)");
        foreach (var component in original.m_components.Where(c => c is not Transform))
        {
            var copy = (Component)component.MemberwiseClone();
            copy.gameObject = clone;
            clone.m_components.Add(copy);
        }
        clone.transform.SetParent(parent);
        return clone;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
}

public class Behaviour : Component
{
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
}

public class GameObject : Object
{
    internal readonly List<Component> m_components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public Transform transform { get; }
    public GameObject gameObject => this;

    public T AddComponent<T>() where T : Component
    {
        return (T)AddComponent(typeof(T));
    }

    public Component AddComponent(Type type)
    {
        var component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        m_components.Add(component);
        return component;
    }

    public T GetComponent<T>()
    {
        return m_components.OfType<T>().FirstOrDefault();
    }

    /// <summary>
    /// Looks on this object first, then depth first through its children.
    /// </summary>
    public T GetComponentInChildren<T>()
    {
        var found = GetComponent<T>();
        foreach (Transform child in transform)
        {
            if (found != null)
            {
                return found;
            }
            found = child.gameObject.GetComponentInChildren<T>();
        }
        return found;
    }

    /// <summary>
    /// Calls the method of that name, public or not, on each component that has one.
    /// </summary>
    public void SendMessage(string methodName)
    {
        foreach (var component in m_components.ToList())
        {
            component.GetType()
                .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}

public class Transform : Component, IEnumerable
{
    private readonly List<Transform> m_children = new();

    public Transform parent { get; private set; }

    public void SetParent(Transform newParent)
    {
        parent?.m_children.Remove(this);
        parent = newParent;
        newParent?.m_children.Add(this);
    }

    public IEnumerator GetEnumerator()
    {
        return m_children.GetEnumerator();
    }
}

public class Shader : Object
{
}

public class Material : Object
{
    public Shader shader { get; set; }
}

public class SkinnedMeshRenderer : Component
{
    public Material[] sharedMaterials { get; set; } = { new Material() };
}

/// <summary>
/// The bundle's art is not here: its placeholder file lists one prefab a line, its asset name
/// followed by the names of the components it carries.
/// </summary>
public class AssetBundle
{
    private readonly Dictionary<string, GameObject> m_prefabs = new(StringComparer.OrdinalIgnoreCase);

    public static AssetBundle LoadFromStream(Stream stream)
    {
        var bundle = new AssetBundle();
        var assembly = typeof(AssetBundle).Assembly;
        using var reader = new StreamReader(stream);
        for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            var prefab = new GameObject(words[0]);
            foreach (var componentName in words.Skip(1))
            {
                prefab.AddComponent(assembly.GetType(componentName) ?? assembly.GetType("UnityEngine." + componentName, true));
            }
            bundle.m_prefabs.Add(prefab.name, prefab);
        }
        return bundle;
    }

    /// <summary>
    /// Finds the prefab by the file name of the asset path, without regard to case; null if none.
    /// </summary>
    public T LoadAsset<T>(string name) where T : Object
    {
        return m_prefabs.TryGetValue(Path.GetFileNameWithoutExtension(name), out var prefab) ? prefab as T : null;
    }
}
