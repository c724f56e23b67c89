// Stand-in for the Boo runtime's Boo.Lang.ICallable (headless, only the members the game calls).
namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}
}
