// Stand-in for Unity's UnityEngine.Object.
namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
	}
}
