// A stand-in for the Unity engine, which can't run here: the player loop that the host drives, its
// 2D physics, and Time, Application and Random.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
	/// <summary>
	/// One Step is one physics step and one frame: Start for scripts not yet started, FixedUpdate,
	/// physics, OnTriggerEnter2D, Update, then destroyed objects get OnDestroy and leave, and Time
	/// advances. Scripts made during a step run from the next one.
	/// </summary>
	public static class PlayerLoop
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();


		/// <summary>
		/// Empties the scene and sets time, input and the quit request back, for a fresh scene.
		/// </summary>
		public static void Reset()
		{
			scene.Clear();
			destroyed.Clear();
			started.Clear();
			touching.Clear();
			Time.frameCount = 0;
			Application.quitRequested = false;
			Keyboard.current = new Keyboard();
			Gamepad.current = null;
		}


		public static void Step()
		{
			List<MonoBehaviour> behaviours = ActiveComponents().OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (started.Add(behaviour))
				{
					Send(behaviour, "Start");
				}
			}
			behaviours.ForEach(behaviour => Send(behaviour, "FixedUpdate"));
			Simulate();
			behaviours.ForEach(behaviour => Send(behaviour, "Update"));

			foreach (GameObject gameObject in destroyed)
			{
				gameObject.transform.parent?.children.Remove(gameObject.transform);
				Remove(gameObject);
			}
			destroyed.Clear();
			Time.frameCount++;
		}


		internal static List<Component> ActiveComponents()
		{
			return scene.Where(gameObject => gameObject.activeInHierarchy).SelectMany(gameObject => gameObject.components).ToList();
		}


		static void Remove(GameObject gameObject)
		{
			// Destroyed with its parent in the same step, an object hears OnDestroy once.
			if (scene.Remove(gameObject))
			{
				gameObject.components.ForEach(component => Send(component, "OnDestroy"));
			}
			started.ExceptWith(gameObject.components);
			foreach (Transform child in gameObject.transform.children)
			{
				Remove(child.gameObject);
			}
		}


		static void Send(Component component, string message, params object[] arguments)
		{
			if (component.gameObject.activeInHierarchy)
			{
				component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, arguments, null);
			}
		}


		/// <summary>
		/// Bodies move with their velocity, slowed by their drag; a body whose own box is solid is
		/// pushed out of each wall (a solid box without a body) along the shallower axis and loses
		/// that velocity component. Then each pair of boxes, one of them a trigger, that starts to
		/// overlap sends OnTriggerEnter2D to the scripts on both objects.
		/// </summary>
		static void Simulate()
		{
			List<Component> components = ActiveComponents();
			List<BoxCollider2D> boxes = components.OfType<BoxCollider2D>().ToList();
			List<BoxCollider2D> walls = boxes.Where(box => !box.isTrigger && box.GetComponent<Rigidbody2D>() == null).ToList();
			foreach (Rigidbody2D body in components.OfType<Rigidbody2D>())
			{
				body.velocity *= 1.0f / (1.0f + body.drag * Time.fixedDeltaTime);
				body.position += body.velocity * Time.fixedDeltaTime;
				BoxCollider2D box = body.GetComponent<BoxCollider2D>();
				if (box == null || box.isTrigger)
				{
					continue;
				}
				foreach (BoxCollider2D wall in walls)
				{
					Vector2 depth = Overlap(box, wall);
					if (depth.x <= 0 || depth.y <= 0)
					{
						continue;
					}
					if (depth.x < depth.y)
					{
						body.position += new Vector2(body.position.x < wall.transform.position.x ? -depth.x : depth.x, 0.0f);
						body.velocity.x = 0.0f;
					}
					else
					{
						body.position += new Vector2(0.0f, body.position.y < wall.transform.position.y ? -depth.y : depth.y);
						body.velocity.y = 0.0f;
					}
				}
			}

			HashSet<(BoxCollider2D, BoxCollider2D)> overlapping = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for (int i = 0; i < boxes.Count; i++)
			{
				for (int j = i + 1; j < boxes.Count; j++)
				{
					Vector2 depth = Overlap(boxes[i], boxes[j]);
					if ((boxes[i].isTrigger || boxes[j].isTrigger) && depth.x > 0 && depth.y > 0)
					{
						overlapping.Add((boxes[i], boxes[j]));
					}
				}
			}
			foreach ((BoxCollider2D a, BoxCollider2D b) in overlapping.Except(touching).ToList())
			{
				a.gameObject.components.ForEach(component => Send(component, "OnTriggerEnter2D", b));
				b.gameObject.components.ForEach(component => Send(component, "OnTriggerEnter2D", a));
			}
			touching = overlapping;
		}


		static Vector2 Overlap(BoxCollider2D a, BoxCollider2D b)
		{
			Vector2 distance = (Vector2)a.transform.position - (Vector2)b.transform.position;
			return new Vector2((a.size.x + b.size.x) * 0.5f - Mathf.Abs(distance.x), (a.size.y + b.size.y) * 0.5f - Mathf.Abs(distance.y));
		}
	}


	public static class Time
	{
		public static float fixedDeltaTime => 0.02f;
		public static int frameCount { get; internal set; }
		public static float time => frameCount * fixedDeltaTime;
	}


	public static class Application
	{
		/// <summary>
		/// Set by Quit; the host stops on it.
		/// </summary>
		public static bool quitRequested { get; internal set; }


		public static void Quit()
		{
			quitRequested = true;
		}
	}


	public static class Random
	{
		static System.Random generator = new System.Random();
		public static float value => (float)generator.NextDouble();


		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}


		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + value * (maxInclusive - minInclusive);
		}


		public static int Range(int minInclusive, int maxExclusive)
		{
			return generator.Next(minInclusive, maxExclusive);
		}
	}
}
