namespace Belsavel.Core
{
	/// <summary>
	/// Points in a state machine's lifecycle at which a parameter is set.
	/// </summary>
	public enum SetParameterTiming
	{
		OnStateMachineEnter,
		OnStateEnter,
		OnStateExit,
		OnStateMachineExit
	}
}
