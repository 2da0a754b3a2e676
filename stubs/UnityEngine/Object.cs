// Stands in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and Instantiate/Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity objects: destroyed objects compare equal to null, GameObjects own their
	/// components, and both are listed in Engine so its frames and lifecycle reach them.
	/// Instantiate clones a hierarchy in two passes: CloneTree builds every object and component
	/// and maps source to copy, then CopyFields copies fields through Remap so references inside
	/// the copied tree point to the copies. Destroy only queues; Engine applies it at the end of
	/// the frame.
	/// </summary>
	public class Object
	{
		[NonSerialized] internal string objectName = "";
		[NonSerialized] internal bool destroyed;

		public string name
		{
			get => this is Component c ? c.gameObject.objectName : objectName;
			set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
		}

		public override string ToString() => name;

		// Unity's rule: a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

		/// Deep copy of the whole hierarchy: every child and component; fields that point inside it are moved to the copies.
		public static Object Instantiate(Object original)
		{
			var root = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = CloneTree(root, null, map);
			copy.objectName = root.objectName + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component source)
					CopyFields(source, (Component)pair.Value, map);
			Engine.RefreshTree(copy);
			return (Object)map[original];
		}

		/// Applied at the end of the frame.
		public static void Destroy(Object obj)
		{
			// Unity also accepts a delay in seconds; this form destroys at the end of the current
			// frame only.
			if (obj) Engine.pendingDestroys.Add(obj);
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.objectName, source.transform is RectTransform ? typeof(RectTransform) : null);
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (!(parent is null))
			{
				copy.transform.parentTransform = parent;
				parent.children.Add(copy.transform);
			}
			foreach (var component in source.components)
			{
				if (component is Transform) continue;
				var created = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.Attach(created);
				map[component] = created;
			}
			foreach (var child in source.transform.children)
				CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static readonly Dictionary<Type, List<FieldInfo>> copiedFields = new Dictionary<Type, List<FieldInfo>>();

		/// <summary>
		/// Unity copies only serialized fields; here every field that is neither readonly nor
		/// NonSerialized is copied, private ones included, so runtime state is carried over too.
		/// </summary>
		static void CopyFields(Component source, Component target, Dictionary<object, object> map)
		{
			if (!copiedFields.TryGetValue(source.GetType(), out var fields))
			{
				copiedFields[source.GetType()] = fields = new List<FieldInfo>();
				for (var type = source.GetType(); type != typeof(Object); type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false)) fields.Add(field);
			}
			foreach (var field in fields) field.SetValue(target, Remap(field.GetValue(source), map));
		}

		internal static object Remap(object value, Dictionary<object, object> map)
		{
			if (value is null || value is string || value.GetType().IsValueType) return value;
			if (map.TryGetValue(value, out var mapped)) return mapped;
			switch (value)
			{
				case Object _:
					return value;
				// Delegates are copied with their targets remapped, which Unity does not do since
				// it does not serialize delegates.
				case Delegate d:
					var calls = d.GetInvocationList();
					for (int i = 0; i < calls.Length; i++)
						if (!(calls[i].Target is null) && map.TryGetValue(calls[i].Target, out var target))
							calls[i] = Delegate.CreateDelegate(d.GetType(), target, calls[i].Method);
					return Delegate.Combine(calls);
				// Persistent calls don't exist here, so only the listeners added at run time are
				// copied, also unlike Unity.
				case Events.UnityEventBase e:
					var ev = (Events.UnityEventBase)Activator.CreateInstance(e.GetType());
					foreach (var call in e.calls) ev.calls.Add((Delegate)Remap(call, map));
					return ev;
				case Array a:
					var array = (Array)a.Clone();
					for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
					return array;
				case IList l when value.GetType().IsGenericType:
					var list = (IList)Activator.CreateInstance(value.GetType());
					foreach (var item in l) list.Add(Remap(item, map));
					return list;
				case IDictionary dict when value.GetType().IsGenericType:
					var dictionary = (IDictionary)Activator.CreateInstance(value.GetType());
					foreach (DictionaryEntry entry in dict) dictionary[Remap(entry.Key, map)] = Remap(entry.Value, map);
					return dictionary;
			}
			return value;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool active = true;
		[NonSerialized] internal bool asset;
		[NonSerialized] private Transform transformComponent;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			objectName = name;
			bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
			transformComponent = rect ? new RectTransform() : new Transform();
			Attach(transformComponent);
			Engine.objects.Add(this);
			if (components != null)
				foreach (var type in components)
					if (type != null && !typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
		}

		public Transform transform => transformComponent;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !asset && (transformComponent.parentTransform is null || transformComponent.parentTransform.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.RefreshTree(this);
		}

		internal void Attach(Component component)
		{
			component.owner = this;
			components.Add(component);
			Engine.components.Add(component);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (!(transformComponent is RectTransform)) transformComponent = transformComponent.ToRect();
				return transformComponent;
			}
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(require.m_Type0) is null) AddComponent(require.m_Type0);
			var component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			if (component is MonoBehaviour behaviour) Engine.Refresh(behaviour);
			return component;
		}

		public Component GetComponent(Type type)
		{
			foreach (var component in components)
				if (type.IsInstanceOfType(component)) return component;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (var component in components)
				if (component is T found) return found;
			return default;
		}
		public T[] GetComponents<T>()
		{
			var found = new List<T>();
			foreach (var component in components)
				if (component is T item) found.Add(item);
			return found.ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject gameObject, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !gameObject.activeInHierarchy) return;
			found.AddRange(gameObject.GetComponents<T>());
			foreach (var child in gameObject.transformComponent.children) Collect(child.gameObject, includeInactive, found);
		}

		/// <summary>
		/// Reaches the components even on an inactive object, and a missing receiver is silently
		/// skipped, whereas Unity sends no message to inactive objects and by default logs an error
		/// when nothing receives it.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (var component in components.ToArray())
				if (component is MonoBehaviour behaviour) Engine.Call(behaviour, methodName, value);
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public T GetComponent<T>() => owner.GetComponent<T>();
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public T[] GetComponents<T>() => owner.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (this is MonoBehaviour behaviour) Engine.Refresh(behaviour);
			}
		}
		public bool isActiveAndEnabled => enabledFlag && owner.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, live;
	}
}
