/*
 * Copies a component's serialized state onto another GameObject through reflection.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Belsavel.Core
{
    public static class PrefabMerge
    {
        public static T CopyComponent<T>(T original, GameObject destination) where T : Component
        {
            Type type = original.GetType();
            // An existing component of the same runtime type is overwritten instead of adding a
            // duplicate.
            Component copy = destination.GetComponent(type);
            if (copy == null)
            {
                copy = destination.AddComponent(type);
            }

            // Walks from the concrete type up to, but excluding, Component; DeclaredOnly makes
            // each level report only its own members, so private fields of base classes are
            // reached too.
            for (Type current = type; current != null && current != typeof(Component); current = current.BaseType)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                foreach (FieldInfo field in current.GetFields(flags))
                {
                    // Only public fields or fields marked SerializeField are copied.
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                    {
                        field.SetValue(copy, field.GetValue(original));
                    }
                }
                foreach (PropertyInfo property in current.GetProperties(flags))
                {
                    // Only non-indexed properties with both a public getter and a public setter
                    // are copied.
                    if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                        && property.GetGetMethod() != null && property.GetSetMethod() != null)
                    {
                        property.SetValue(copy, property.GetValue(original, null), null);
                    }
                }
            }

            return copy as T;
        }
    }
}
