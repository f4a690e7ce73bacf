/*
 * Creates six extensible dream IDs and later removes them through MutantEnums.Unregister.
 * RegisterValues must run before any field is read, since each field stays null until then.
 * Passing register: true adds each value to the game's DreamID list so it can be looked up by
 * name. UnregisterValues releases the same six fields in the same order.
 */
using Mutant;

namespace Mutant.Mutant_Dream
{
    internal class DreamID
    {
		public static DreamsState.DreamID MutantDream_0;
		public static DreamsState.DreamID MutantDream_1;
		public static DreamsState.DreamID MutantDream_2;
		public static DreamsState.DreamID MutantDream_3;
		public static DreamsState.DreamID MutantDream_4;
		public static DreamsState.DreamID MutantDream_5;

		public static void RegisterValues()
		{
			MutantDream_0 = new DreamsState.DreamID("MutantDream_0", register: true);
			MutantDream_1 = new DreamsState.DreamID("MutantDream_1", register: true);
			MutantDream_2 = new DreamsState.DreamID("MutantDream_2", register: true);
			MutantDream_3 = new DreamsState.DreamID("MutantDream_3", register: true);
			MutantDream_4 = new DreamsState.DreamID("MutantDream_4", register: true);
			MutantDream_5 = new DreamsState.DreamID("MutantDream_5", register: true);
        }
        public static void UnregisterValues()
		{
			MutantEnums.Unregister(MutantDream_0);
			MutantEnums.Unregister(MutantDream_1);
			MutantEnums.Unregister(MutantDream_2);
			MutantEnums.Unregister(MutantDream_3);
			MutantEnums.Unregister(MutantDream_4);
			MutantEnums.Unregister(MutantDream_5);
        }

	}
}
