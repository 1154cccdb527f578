/*
 * A plain pair of float width and height values.
 */
namespace Belsavel.UI
{
	public struct Size
	{
		public float width;
		public float height;

		public Size( float width, float height )
		{
			this.width = width;
			this.height = height;
		}
	}
}
