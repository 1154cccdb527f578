using UnityEngine;
using Belsavel.Core.Protobuf;
using Belsavel.Core.MessageProxy;

namespace Belsavel.PerformanceTracking
{
	public class ConnectionErrorTracker : MonoBehaviour
	{
	}
}
