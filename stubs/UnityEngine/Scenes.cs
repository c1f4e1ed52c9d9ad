// A stand-in for the Unity engine (not Unity): loading a scene, and TextMeshPro's text, both printed.
using System;

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        public static void LoadScene(string sceneName) {
            Console.WriteLine($"[scene] {sceneName}");
            // Nothing loads here, unlike Unity; play just stops.
            Engine.ended = sceneName;
        }
    }
}

namespace TMPro {
    public class TextMeshProUGUI : UnityEngine.Component {
        private string shown;

        public string text {
            get => shown;
            set {
                if (value != shown) {
                    Console.WriteLine($"[{gameObject.name}] {value}");
                }
                shown = value;
            }
        }
    }
}
