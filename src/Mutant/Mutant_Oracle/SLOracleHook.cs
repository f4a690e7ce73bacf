/*
 * Declares an empty internal class with no members or behavior.
 */
namespace Mutant.Mutant_Oracle
{
	internal class SLOracleHook
	{
	}
}
