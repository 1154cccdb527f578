// Stand-in for the TypeReferences library: a serializable reference to a class type, with its constraint attributes.
using System;

namespace TypeReferences
{
	[Serializable]
	public sealed class ClassTypeReference
	{
		public ClassTypeReference()
		{
		}

		public ClassTypeReference(Type type)
		{
			Type = type;
		}

		/// <summary>
		/// Any Type is accepted here; the TypeReferences library throws ArgumentException for a
		/// non-class type.
		/// </summary>
		public Type Type { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ClassExtendsAttribute : Attribute
	{
		public ClassExtendsAttribute(Type baseType)
		{
			BaseType = baseType;
		}

		public Type BaseType { get; private set; }
		public bool IncludeBase { get; set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ClassImplementsAttribute : Attribute
	{
		public ClassImplementsAttribute(Type interfaceType)
		{
			InterfaceType = interfaceType;
		}

		public Type InterfaceType { get; private set; }
	}
}
