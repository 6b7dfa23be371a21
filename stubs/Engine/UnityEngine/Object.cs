// Stand-in for UnityEngine's Object, HideFlags and TrackedReference (Unity engine, not available outside Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { HideInHierarchy = 1 }

	public class TrackedReference
	{
	}

	public class Object
	{
		internal string m_Name;
		internal bool m_Dead, m_Doomed;
		static Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		public string name
		{
			get { return this is Component c && (object)c.m_GO != null ? c.m_GO.m_Name : m_Name; }
			set { if (this is Component c && (object)c.m_GO != null) c.m_GO.m_Name = value; else m_Name = value; }
		}
		public HideFlags hideFlags { get; set; }

		public static implicit operator bool(Object o) { return (object)o != null && !o.m_Dead; }
		/// <summary>
		/// Two distinct destroyed objects compare equal here; Unity compares them by instance id,
		/// so it finds them unequal.
		/// </summary>
		public static bool operator ==(Object a, Object b) { return (object)a == b || !a && !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj)
		{
			// Here a Transform is skipped silently, in Destroy and DestroyImmediate alike, while
			// Unity logs an error that destroying a transform is not permitted.
			if (!obj || obj is Transform) return;
			obj.Doom();
			PlayerLoop.s_Doomed.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj && !(obj is Transform)) PlayerLoop.Kill(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.m_GO;
			if ((object)g != null) g.m_Keep = true;
		}

		internal void Doom()
		{
			m_Doomed = true;
			if (this is GameObject g)
			{
				foreach (Component c in g.m_Comps) c.m_Doomed = true;
				foreach (Transform t in g.transform.m_Children) t.m_GO.Doom();
			}
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> l = new List<Object>();
			foreach (GameObject g in PlayerLoop.s_Objects)
			{
				if (g.m_Doomed || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) l.Add(g);
				foreach (Component c in g.m_Comps) if (!c.m_Doomed && type.IsInstanceOfType(c)) l.Add(c);
			}
			Object[] a = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), l.Count);
			l.CopyTo(a);
			return a;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] a = FindObjectsOfType(type);
			return a.Length > 0 ? a[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		/// <summary>
		/// A null original ends in a NullReferenceException in Clone here, where Unity throws an
		/// ArgumentException.
		/// </summary>
		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

		static Object Clone(Object o, Vector3? pos, Quaternion? rot)
		{
			GameObject go = o as GameObject ?? (o as Component)?.m_GO;
			if ((object)go == null)
			{
				// An object that is neither a GameObject nor a component is copied shallowly here,
				// so the clone shares lists and arrays with the original, whereas Unity copies
				// serialized fields deeply.
				Object c = (Object)o.MemberwiseClone();
				c.m_Dead = c.m_Doomed = false;
				c.m_Name = o.m_Name + "(Clone)";
				return c;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(go, null, map);
			root.m_Name = go.m_Name + "(Clone)";
			if (pos.HasValue)
			{
				root.transform.m_Pos = pos.Value;
				root.transform.m_Rot = rot.Value;
			}
			foreach (KeyValuePair<Object, Object> kv in map)
			{
				if (kv.Key is Component s && !(s is Transform)) CopyFields(s, kv.Value, map);
			}
			if (go.m_Active) root.SetActive(true);
			return map[o];
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject d = new GameObject(s.m_Name) { layer = s.layer, tag = s.tag, hideFlags = s.hideFlags };
			d.m_Active = (object)parent != null && s.m_Active;
			Transform t = d.transform, st = s.transform;
			map[s] = d;
			map[st] = t;
			t.m_Pos = st.m_Pos;
			t.m_Rot = st.m_Rot;
			t.m_Scale = st.m_Scale;
			if ((object)parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in s.m_Comps)
			{
				if (c is Transform || c.m_Doomed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (n is Behaviour b) b.m_Enabled = ((Behaviour)c).m_Enabled;
				n.hideFlags = c.hideFlags;
				d.Attach(n);
				map[c] = n;
			}
			foreach (Transform ch in st.m_Children) CopyTree(ch.m_GO, t, map);
			return d;
		}

		static void CopyFields(Object s, Object d, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(s.GetType())) f.SetValue(d, CopyValue(f.GetValue(s), map, 0));
		}

		// As Unity's serializer does for a new component: a null string, list, array or serializable class field gets an empty value.
		internal static void FillSerialized(Object o)
		{
			if (o.GetType().Assembly == typeof(Object).Assembly) return;
			foreach (FieldInfo f in SerializedFields(o.GetType()))
			{
				Type t = f.FieldType;
				if (f.GetValue(o) != null) continue;
				if (t == typeof(string)) f.SetValue(o, "");
				else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(o, Activator.CreateInstance(t));
			}
		}

		static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fs;
			if (!s_Fields.TryGetValue(type, out fs))
			{
				List<FieldInfo> l = new List<FieldInfo>();
				bool engine = type.Assembly == typeof(Object).Assembly;
				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (Serialized(f, engine)) l.Add(f);
					}
				}
				s_Fields[type] = fs = l.ToArray();
			}
			return fs;
		}

		static bool Serialized(FieldInfo f, bool engine)
		{
			Type t = f.FieldType;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (engine) return true;
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !t.IsInterface
				&& (t == typeof(string) || t.IsArray || !typeof(IEnumerable).IsAssignableFrom(t) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			Object o = v as Object;
			if ((object)o != null) return map.TryGetValue(o, out Object n) ? n : o;
			if (v == null || v is string || v is Delegate || depth > 7) return v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum) return v;
			if (v is Array a && a.Rank == 1)
			{
				Array r = (Array)a.Clone();
				if (!t.GetElementType().IsPrimitive)
				{
					for (int i = 0; i < r.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				}
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList r = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) r.Add(CopyValue(e, map, depth + 1));
				return r;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false) || v is IEnumerable) return v;
			object c = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
			for (Type ty = t; ty != null; ty = ty.BaseType)
			{
				foreach (FieldInfo f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					f.SetValue(c, CopyValue(f.GetValue(c), map, depth + 1));
				}
			}
			return c;
		}
	}
}
