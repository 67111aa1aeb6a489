using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Copies a component onto another GameObject.
/// </summary>
public static class CYECloneComponent
{
	/// <summary>
	/// Adds a component of the original's type to the destination and copies the original's public
	/// instance fields and public read/write properties onto it. Members declared by the engine's
	/// own base classes (name, tag, transform...) are left alone, except a Behaviour's enabled flag.
	/// </summary>
	public static Component CopyComponent(Component original, GameObject destination)
	{
		Type type = original.GetType();
		Component copy = destination.AddComponent(type);
		Assembly engine = typeof(Component).Assembly;

		foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.IsInitOnly || field.IsLiteral || field.DeclaringType.Assembly == engine)
			{
				continue;
			}
			field.SetValue(copy, field.GetValue(original));
		}

		foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
		{
			if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 || property.DeclaringType.Assembly == engine)
			{
				continue;
			}
			if (property.GetGetMethod() == null || property.GetSetMethod() == null)
			{
				continue;
			}
			property.SetValue(copy, property.GetValue(original, null), null);
		}

		Behaviour originalBehaviour = original as Behaviour;
		Behaviour copyBehaviour = copy as Behaviour;
		if (originalBehaviour != null && copyBehaviour != null)
		{
			copyBehaviour.enabled = originalBehaviour.enabled;
		}

		return copy;
	}
}
