// Stand-in for Unity's engine API (not the engine): Unity's rule for which fields are serialized, used by Instantiate and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		// Instance fields that are public or [SerializeField], not [NonSerialized], not readonly, of a type Unity serializes;
		// base classes first, stopping at the engine's own classes.
		internal static FieldInfo[] Of(Type type)
		{
			if (cache.TryGetValue(type, out FieldInfo[] fields))
				return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				var own = new List<FieldInfo>();
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
						own.Add(f);
				list.InsertRange(0, own);
			}
			return cache[type] = list.ToArray();
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableElement(t.GetGenericArguments()[0]);
			return IsSerializableElement(t);
		}

		static bool IsSerializableElement(Type t) =>
			t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.Assembly == typeof(Object).Assembly && t.IsValueType)
			|| (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));

		// Unity's serializer has no null for a serialized string, custom class, list or array: reading leaves each one an
		// (empty) instance, nested to its depth limit of 10; so do new ScriptableObjects.
		internal static void FillNulls(object obj, int depth)
		{
			if (obj == null || depth > 10)
				return;
			foreach (FieldInfo f in SerializedFields.Of(obj.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(obj);
				if (v == null && t == typeof(string))
					f.SetValue(obj, "");
				else if (v == null && !typeof(Object).IsAssignableFrom(t)
					&& (t.IsArray || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null))
					f.SetValue(obj, v = t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t, true));
				if (v is System.Collections.IList list)
				{
					foreach (object item in list)
						if (item != null && !item.GetType().IsValueType && !(item is string) && !(item is Object))
							FillNulls(item, depth + 1);
				}
				else if (v != null && !t.IsValueType && t != typeof(string) && !(v is Object))
					FillNulls(v, depth + 1);
			}
		}

		// Copies the serialized fields of one object onto another of the same type; engine objects found in map are replaced by their copies.
		// A component also takes its engine state: the enabled flag and the fields of stand-in component classes (renderers, colliders…).
		internal static void Copy(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Of(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
			if (from is Behaviour b)
				((Behaviour)to).enabled = b.enabled;
			if (from is Component)
				foreach (FieldInfo f in EngineState(from.GetType()))
					f.SetValue(to, CopyEngineValue(f.GetValue(from), map));
		}

		static readonly Dictionary<Type, FieldInfo[]> engineCache = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] EngineState(Type type)
		{
			if (engineCache.TryGetValue(type, out FieldInfo[] fields))
				return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
				if (t.Assembly == typeof(Object).Assembly)
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return engineCache[type] = list.ToArray();
		}

		static object CopyEngineValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
				return map.TryGetValue(o, out Object copy) ? copy : o;
			if (value is Array a)
			{
				var arr = (Array)a.Clone();
				for (int i = 0; i < arr.Length; i++)
					if (arr.GetValue(i) is Object item && map.TryGetValue(item, out Object itemCopy))
						arr.SetValue(itemCopy, i);
				return arr;
			}
			return value;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object copy) ? copy : o;
				case string _:
					return value;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++)
						arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
					return arr;
				case IList list when value.GetType().IsGenericType:
					var newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list)
						newList.Add(CopyValue(item, map, depth));
					return newList;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || depth >= 10)
				return value;
			object result = type.IsValueType ? value : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is ConstructorInfo ctor
				? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
			foreach (FieldInfo f in Of(type))
				f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
			return result;
		}
	}
}
