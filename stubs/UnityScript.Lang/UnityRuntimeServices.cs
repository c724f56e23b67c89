// Stand-in for the UnityScript runtime's UnityScript.Lang.UnityRuntimeServices (headless, only the members the game calls).
using System.Collections;

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object collection)
		{
			return ((IEnumerable)collection).GetEnumerator();
		}

		public static void Update(IEnumerator enumerator, object value)
		{
		}
	}
}
