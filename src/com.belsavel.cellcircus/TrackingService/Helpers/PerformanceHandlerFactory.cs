/*
 * Holds one shared PerformanceFuzzyHandler and keeps it subscribed to FPSTracker's frame-rate
 * event. GetInstance creates the handler lazily from the shared target frame rate. SetHandler
 * swaps it, unsubscribing the old handler first so samples are not fed to both.
 */
using Belsavel.PerformanceTracking;
using Belsavel.Core.AppConstants;

namespace Belsavel.PerformanceTracking
{
	public class PerformanceHandlerFactory
	{
		private static PerformanceFuzzyHandler _performanceHandler;
		
		public static PerformanceFuzzyHandler GetInstance()
		{
			if (_performanceHandler == null)
			{
				int targetFrameRate = Singleton<SharedConstants>.Instance.TargetFrameRate;
				
				_performanceHandler = new PerformanceFuzzyHandler(targetFrameRate);
				
				FPSTracker.OnTrackPerformance += _performanceHandler.UpdateOnTrackPerformance;
			}
			return _performanceHandler;
		}
		
		public static void SetHandler(PerformanceFuzzyHandler handler)
		{
			if (_performanceHandler != null)
			{
				FPSTracker.OnTrackPerformance -= _performanceHandler.UpdateOnTrackPerformance;
			}
			_performanceHandler = handler;
			FPSTracker.OnTrackPerformance += _performanceHandler.UpdateOnTrackPerformance;
		}
	}
}
