// Stand-in for Unity's UI and scene manager: only the members that src/ and player/ use.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        // Null until the game sets one.
        public Color color;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        // What the scene wires the button to, called on a tap.
        public Action onClick;

        public Image image => GetComponent<Image>();
    }
}

namespace UnityEngine.SceneManagement
{
    // The load takes effect at the start of the engine's next frame.
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex);

        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
    }
}
