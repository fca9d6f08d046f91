// Stand-in for the Unity engine, not the engine: blank placeholders for meshes, materials, sound,
// animation and scenes; nothing is drawn or played.
using System;
using System.IO;

namespace UnityEngine {
	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
	}

	public class Shader : Object { }

	public class Material : Object {
		public Color color = Color.white;
		public Material() { }
		public Material(Shader shader) { }
	}

	public class TextAsset : Object {
		public string text;
	}

	public static class Resources {
		// A placeholder named path; a text asset reads Resources/path.txt beside the program.
		public static T Load<T>(string path) where T : Object, new() {
			T asset = new T{ name = path };
			if(asset is TextAsset text)
				text.text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt"));
			return asset;
		}
	}

	public static class Graphics {
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public float volume = 1;
		public void PlayOneShot(AudioClip clip) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public class Animator : Behaviour {
		public string state;
		public void Play(string stateName) { state = stateName; }
	}

	public static class Debug {
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
	}

	public static class Application {
		public static string persistentDataPath = Path.GetTempPath(), loadedLevelName;
		public static void LoadLevel(string name) { loadedLevelName = name; }
	}
}
