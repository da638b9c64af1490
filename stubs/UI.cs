// A plain stand-in for the Unity engine: UI and scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Slider : Component
    {
        public float value;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new();
        // Set by the host.
        public bool pointerOverGameObject;
        public bool IsPointerOverGameObject() => pointerOverGameObject;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The build's scenes by index, registered by the host.
        public static List<Action> scenes = [];
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.Load(scenes[sceneBuildIndex]);
    }
}
