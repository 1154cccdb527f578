/*
 * Declares a MonoBehaviour component with no fields or methods.
 */
using UnityEngine;
using Belsavel.Core.Protobuf;

namespace Belsavel.PerformanceTracking
{
	public class ConnectionErrorTracker : MonoBehaviour
	{
	}
}
