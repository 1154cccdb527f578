/*
 * Gives its inherited action the job of centering the camera on this object.
 */
namespace Belsavel.Actions
{
	public class CenterCameraOnSelectedBehaviour : PerformActionOnSelectedBehaviour
	{
		void Awake()
		{
			Action = new GameActionCenterCameraOnTransform(transform);
		}
	}
}
