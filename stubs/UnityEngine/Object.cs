// A stand-in for the Unity engine, which can't run here: objects, the scene hierarchy, components
// and Instantiate's cloning of prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }


		public static T Instantiate<T>(T original) where T : Component
		{
			return Clone(original, null);
		}


		public static T Instantiate<T>(T original, Transform parent) where T : Component
		{
			return Clone(original, parent);
		}


		/// <summary>
		/// The stand-in has no rotation, so rotation is not used.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Component
		{
			T clone = Clone(original, parent);
			clone.transform.position = position;
			return clone;
		}


		/// <summary>
		/// A GameObject and its children leave the scene at the end of the step; other objects hold
		/// nothing outside the runtime here.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject gameObject)
			{
				PlayerLoop.destroyed.Add(gameObject);
			}
		}


		/// <summary>
		/// The components of type T on objects active in hierarchy, in the scene's order.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return PlayerLoop.ActiveComponents().OfType<T>().ToArray();
		}


		/// <summary>
		/// Clones the original's object with its children and components: public fields without
		/// [NonSerialized] are copied, references into the cloned hierarchy point at the clones, all
		/// other references are kept; local position and scale are copied with the Transform.
		/// </summary>
		static T Clone<T>(T original, Transform parent) where T : Component
		{
			Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
			GameObject copy = CopyHierarchy(original.gameObject, clones);
			copy.name = original.gameObject.name + "(Clone)";
			copy.transform.SetParent(parent);
			foreach (KeyValuePair<Object, Object> pair in clones)
			{
				foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					if ((field.Attributes & FieldAttributes.NotSerialized) == 0)
					{
						field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), clones));
					}
				}
			}
			return (T)clones[original];
		}


		static GameObject CopyHierarchy(GameObject original, Dictionary<Object, Object> clones)
		{
			GameObject copy = new GameObject(original.name);
			copy.SetActive(original.activeSelf);
			clones[original] = copy;
			clones[original.transform] = copy.transform;
			// The first component is the Transform, which each GameObject makes for itself.
			foreach (Component component in original.components.Skip(1))
			{
				clones[component] = copy.AddComponent(component.GetType());
			}
			foreach (Transform child in original.transform.children)
			{
				CopyHierarchy(child.gameObject, clones).transform.SetParent(copy.transform);
			}
			return copy;
		}


		static object Remap(object value, Dictionary<Object, Object> clones)
		{
			if (value is Object reference && clones.TryGetValue(reference, out Object clone))
			{
				return clone;
			}
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(Remap(copy.GetValue(i), clones), i);
				}
				return copy;
			}
			return value;
		}
	}


	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);


		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			PlayerLoop.scene.Add(this);
		}


		public void SetActive(bool value)
		{
			activeSelf = value;
		}


		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}


		internal Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}


	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }


		public T GetComponent<T>()
		{
			return gameObject.components.OfType<T>().FirstOrDefault();
		}
	}


	public class MonoBehaviour : Component
	{
	}


	/// <summary>
	/// Positions only: the stand-in has no rotation, and a parent's scale does not reach its
	/// children.
	/// </summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1.0f, 1.0f, 1.0f);
		internal Transform parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}


		/// <summary>
		/// Keeps the world position, as Unity's SetParent does by default.
		/// </summary>
		public void SetParent(Transform newParent)
		{
			Vector3 worldPosition = position;
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			position = worldPosition;
		}
	}


	public class HideInInspector : Attribute
	{
	}
}
