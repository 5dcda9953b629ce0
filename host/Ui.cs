// Builds the objects that Unity's scenes and prefabs hold: plain objects, texts, buttons, and the
// blank children that fill a script's empty UI-leaf fields, as the inspector would.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Ui
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var item = new GameObject(name);
        if (parent != null)
            item.transform.SetParent(parent, false);
        item.SetActive(active);
        return item;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick = null)
    {
        Button button = Add<Button>(name, parent);
        Text("Text", button.transform);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A prefab root (outside every scene) carrying the script T, its leaf fields filled.</summary>
    public static T Prefab<T>(string name) where T : Component
    {
        GameObject root = Engine.MakePrefab(name);
        T script = root.AddComponent<T>();
        if (script is MonoBehaviour behaviour)
            Fill(behaviour);
        return script;
    }

    /// <summary>
    /// Fills each empty public or [SerializeField] field of the UI-leaf kinds (Text, Image, Button
    /// with a child Text, Toggle, Slider, InputField, Transform, RectTransform, GameObject) with a
    /// blank child named like the field. Returns the script.
    /// </summary>
    public static T Fill<T>(T script) where T : MonoBehaviour
    {
        for (Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                    continue;
                // Prefab fields point at prefabs, which the scene code sets.
                if (field.Name.Contains("Prefab"))
                    continue;
                object value = field.GetValue(script);
                if (value != null && !(value is UnityEngine.Object unityObject && unityObject == null))
                    continue;
                object leaf = Leaf(field.FieldType, field.Name, script.transform);
                if (leaf != null)
                    field.SetValue(script, leaf);
            }
        }
        return script;
    }

    static object Leaf(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject))
            return Obj(name, parent);
        if (type == typeof(Transform))
            return Obj(name, parent).transform;
        if (type == typeof(RectTransform))
            return Obj(name, parent).AddComponent<RectTransform>();
        if (type == typeof(Button))
            return Button(name, parent);
        if (type == typeof(Text) || type == typeof(Image) || type == typeof(Toggle) || type == typeof(Slider) || type == typeof(InputField))
            return Obj(name, parent).AddComponent(type);
        return null;
    }
}
