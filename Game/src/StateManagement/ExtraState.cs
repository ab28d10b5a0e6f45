/*
 * Declares an enum in StateManagement with no named values.
 */
namespace StateManagement
{
	public enum ExtraState
	{
	}
}
