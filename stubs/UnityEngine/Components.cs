// A stand-in for the Unity engine, which can't run here: the components and assets that the scripts
// use. There is no renderer or speaker: sprites and textures keep what they are given, and sounds
// print a line.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public float mass = 1.0f;
		/// <summary>
		/// Linear drag: each step the velocity is divided by 1 + drag * fixedDeltaTime.
		/// </summary>
		public float drag;
		public Vector2 velocity;
		public Vector2 position { get => transform.position; set => transform.position = value; }


		public void AddForce(Vector2 force)
		{
			velocity += force * (Time.fixedDeltaTime / mass);
		}
	}


	public class Collider2D : Component
	{
		public bool isTrigger;
	}


	/// <summary>
	/// An axis-aligned box of this size around the transform's position.
	/// </summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1.0f, 1.0f);
	}


	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public bool flipX;
	}


	public class Sprite : Object
	{
	}


	public class AudioClip : Object
	{
	}


	/// <summary>
	/// Play and PlayOneShot print one line: t=&lt;time&gt; sound &lt;clip name&gt;.
	/// </summary>
	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1.0f;
		public float pitch = 1.0f;
		public float panStereo;


		public void Play()
		{
			PlayOneShot(clip);
		}


		public void PlayOneShot(AudioClip clip, float volumeScale = 1.0f)
		{
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0:0.00} sound {1}", Time.time, clip.name));
		}
	}


	public class Material : Object
	{
		public Texture2D mainTexture;
	}


	public enum TextureFormat
	{
		RGBA32,
		ARGB32
	}


	public enum FilterMode
	{
		Point
	}


	public enum TextureWrapMode
	{
		Clamp
	}


	public class Texture2D : Object
	{
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
		readonly int width;
		readonly Color[] pixels;


		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			this.width = width;
			pixels = new Color[width * height];
		}


		/// <summary>
		/// Row by row from the bottom left, as Unity lays them out.
		/// </summary>
		public void SetPixels(Color[] colors)
		{
			colors.CopyTo(pixels, 0);
		}


		public Color GetPixel(int x, int y)
		{
			return pixels[x + y * width];
		}


		/// <summary>
		/// Uploads to the graphics card in Unity; the stand-in has none, so the pixels are already
		/// in place.
		/// </summary>
		public void Apply()
		{
		}
	}
}
