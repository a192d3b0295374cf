// Stand-in for the Unity engine (UnityEngine): camera, rendering, animation and sound
// components, attributes and flags. Nothing is drawn; a sound is one line on standard output.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum HideFlags
	{
		None,
		DontSave,
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera that is active in the scene.</summary>
		public static Camera main
		{
			get
			{
				foreach (var go in EngineLoop.scene)
				{
					var camera = go.GetComponent<Camera>();
					if (camera != null && camera.enabled && go.activeInHierarchy)
						return camera;
				}
				return null;
			}
		}
	}

	public class Shader : Object
	{
		internal static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		/// <summary>The host makes the shaders that Shader.Find knows.</summary>
		public Shader(string name)
		{
			this.name = name;
			shaders[name] = this;
		}

		public static Shader Find(string name) => shaders.TryGetValue(name, out Shader shader) ? shader : null;
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
			this.shader = shader;
			color = Color.white;
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			name = source.name;
		}

		public Shader shader { get; }
		public Color color { get; set; }
	}

	public class Renderer : Component
	{
		public Material material { get; set; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
	}

	public class AudioClip : Object
	{
	}

	/// <summary>Stands in for the sound device: each sound is a line with its clip, volume and pitch.</summary>
	public class AudioSource : Behaviour
	{
		public float pitch { get; set; } = 1;

		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);

		public void PlayOneShot(AudioClip clip, float volumeScale) =>
			Console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "[sound] {0} volume {1:0.##} pitch {2:0.###}", clip.name, volumeScale, pitch));
	}
}
