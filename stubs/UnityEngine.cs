// Stand-in for the Unity engine: only the members this game calls, on a plain in-memory scene.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

/// <summary>
/// Imitates the engine objects this game touches as plain in-memory fields. Instantiate here takes
/// only a GameObject and throws on any other Object, unlike Unity, which clones any Object.
/// </summary>
public class Object
{
    public static Object Instantiate(Object original)
    {
        GameObject copy = (GameObject)original.MemberwiseClone();
        copy.components = new List<Component>();
        foreach (Component component in ((GameObject)original).components)
        {
            copy.Add((Component)component.MemberwiseClone());
        }
        copy.transform = copy.GetComponent<Transform>();
        copy.transform.children = copy.transform.children.ConvertAll(child => ((GameObject)Instantiate(child.gameObject)).transform);
        return copy;
    }

    // The stand-in holds no scene to free an object from: it is only hidden.
    public static void Destroy(Object obj)
    {
        ((GameObject)obj).SetActive(false);
    }
}

public class GameObject : Object
{
    public string name;
    public int layer;
    public bool activeSelf = true;
    public Transform transform;
    internal List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = (Transform)Add(new Transform());
    }

    public void SetActive(bool value)
    {
        activeSelf = value;
    }

    public T GetComponent<T>()
    {
        return (T)(object)components.Find(component => component is T);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        return (T)Add(new T());
    }

    internal Component Add(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject;

    public T GetComponent<T>()
    {
        return gameObject.GetComponent<T>();
    }
}

public class MonoBehaviour : Component
{
    public bool enabled = true;
}

public class Transform : Component
{
    internal List<Transform> children = new List<Transform>();
    public int childCount { get { return children.Count; } }

    public Transform GetChild(int index)
    {
        return children[index];
    }

    public Transform Find(string path)
    {
        Transform node = this;
        foreach (string name in path.Split('/'))
        {
            node = node?.children.Find(child => child.gameObject.name == name);
        }
        return node;
    }

    public Transform FindChild(string path)
    {
        return Find(path);
    }
}

// The stand-in's bundle is a text file, a line a node: its path under the root, then its component's type name.
public class AssetBundle
{
    public Object mainAsset;

    /// <summary>
    /// A missing or unreadable file throws here, unlike Unity, which returns null.
    /// </summary>
    public static AssetBundle LoadFromFile(string path)
    {
        GameObject root = new GameObject(Path.GetFileNameWithoutExtension(path));
        foreach (string line in File.ReadAllLines(path))
        {
            string[] parts = line.Split(' ');
            int slash = parts[0].LastIndexOf('/');
            GameObject node = new GameObject(parts[0].Substring(slash + 1));
            (slash < 0 ? root.transform : root.transform.Find(parts[0].Substring(0, slash))).children.Add(node.transform);
            if (parts.Length > 1)
            {
                node.Add((Component)Activator.CreateInstance(Type.GetType(parts[1])));
            }
        }
        return new AssetBundle { mainAsset = root };
    }
}

public static class LayerMask
{
    // The engine's built-in layers, then this game's own TopUI at 8.
    private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "TopUI" };

    public static int NameToLayer(string layerName)
    {
        return Array.IndexOf(names, layerName);
    }
}

public static class Mathf
{
    public static float Round(float f)
    {
        return (float)Math.Round(f);
    }
}

// Does no networking: its progress is set by the engine's side.
public class WWW
{
    public float progress;
}

public enum RuntimePlatform { LinuxPlayer, Android }

public static class Application
{
    public static RuntimePlatform platform;
    public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    public static event Action quitting;

    /// <summary>
    /// This only raises quitting, unlike Unity, which also closes the player outside the editor.
    /// </summary>
    public static void Quit()
    {
        quitting?.Invoke();
    }
}

public enum KeyCode { None, Escape }

public static class Input
{
    // The key down in this frame, set by the player.
    public static KeyCode keyDown;

    public static bool GetKeyDown(KeyCode key)
    {
        return keyDown == key;
    }
}
