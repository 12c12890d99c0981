using System;

namespace TF
{
	/// <summary>
	/// Marks a nullable property of an ITransformFactory as a configurable value of the transform
	/// it creates.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class FactoryAttribute : Attribute
	{
	}
}
