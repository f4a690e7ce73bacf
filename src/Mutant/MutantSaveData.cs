/*
 * Per-player record stored in the story save, keyed by player number.
 */
namespace Mutant
{
    internal class MutantSaveData
    {
        public int Legnumber;
        public bool isreviving;
        public bool readyforending;
        public int HeartLevel;
    }
}
