/*
 * Static shortcuts that forward pause-and-display and resume-and-hide to the core main canvas
 * snapshotter, and do nothing when it is null.
 */
namespace Belsavel.UI.Snapshotter
{
	public static class MainCanvasSnapshotter
	{
		public static void PauseAndDisplay()
		{
			var snapshotter = Belsavel.Core.Snapshotter.MainCanvasSnapshotter;
			if( snapshotter != null )
			{
				snapshotter.PauseAndDisplay();
			}
		}

		public static void ResumeAndHide()
		{
			var snapshotter = Belsavel.Core.Snapshotter.MainCanvasSnapshotter;
			if( snapshotter != null )
			{
				snapshotter.ResumeAndHide();
			}
		}
	}
}
