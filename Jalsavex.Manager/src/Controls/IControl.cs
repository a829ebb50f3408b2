/*
 * Declares the parameterless enter, exit and cleanup hooks that every control implements.
 */
namespace Jalsavex.Manager.Controls
{
	public interface IControl
	{
		void Cleanup();
		void OnEnter();
		void OnExit();
	}
}
