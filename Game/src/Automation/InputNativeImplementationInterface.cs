/*
 * Declares a single input operation: a tap at the point x, y.
 */
namespace Automation
{
	public interface InputNativeImplementationInterface
	{
		void Tap(float x, float y);
	}
}
