namespace Belsavel.Core
{
	/// <summary>
	/// Value kinds a parameter can hold, one of them a trigger.
	/// </summary>
	public enum ParameterType
	{
		Int,
		Float,
		Bool,
		Trigger
	}
}
