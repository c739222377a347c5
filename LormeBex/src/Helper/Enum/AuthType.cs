/*
 * Lists sign-in kinds. NOTHING is value 0 and the default.
 */
namespace LormeBex.Helper.Enum
{
	public enum AuthType
	{
		NOTHING, B2C, COLA
	}
}
