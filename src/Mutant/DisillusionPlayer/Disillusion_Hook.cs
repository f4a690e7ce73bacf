/*
 * Declares an empty internal class with no members or behavior.
 */
namespace Mutant.DisillusionPlayer
{
	internal class Disillusion_Hook
	{
	}
}
