/*
 * Dream treatment for the Mutant, handed to the dream framework in OnModsInit. At the end of each
 * cycle it answers with the first of the six Mutant dreams that this save has not had yet, in
 * order, and with none once all six are had. The count of dreams had lives in the save's SlugBase
 * data under "mutantdreams".
 */
using SlugBase.SaveData;

namespace Mutant.Mutant_Dream
{
    public class MutantDreamRegistry : CustomDreamTx.CustomNormalDreamTx
    {
        public MutantDreamRegistry() : base(Plugin.SlugName)
        {
        }

        public override DreamsState.DreamID GetDream(StoryGameSession session)
        {
            SlugBaseSaveData data = session.saveState.miscWorldSaveData.GetSlugBaseData();
            int had = data.ForceGet<int>("mutantdreams");
            DreamsState.DreamID[] dreams = [DreamID.MutantDream_0, DreamID.MutantDream_1, DreamID.MutantDream_2, DreamID.MutantDream_3, DreamID.MutantDream_4, DreamID.MutantDream_5];
            if (had >= dreams.Length) return null;
            data.Set("mutantdreams", had + 1);
            return dreams[had];
        }
    }
}
