/*
 * The plug-in's start: OnEnable and OnModsInit register the options, the enum values, the dreams and
 * the DeadHead item; the options screen; a Mutant player's setup; heart level; enum unregistering;
 * ForceGet.
 */
using System.Linq;
using Menu.Remix.MixedUI;
using Mutant;
using Mutant.Mutant_Dream;
using Mutant.Mutant_Player;
using Xunit;

[Collection("Host")]
public class PluginStartTests
{
    [Fact]
    public void StartRegistersOptionsEnumsDreamsAndDeadHead()
    {
        Assert.Same(Plugin.option, MachineConnector.GetRegisteredOI("Mutant_WalkingCorps"));
        Assert.NotNull(Plugin.ConversationID.NSH_Mutant_Talk0);
        Assert.Contains("NSHMeetMutant", ExtEnum<CustomOracleTx.CustomOracleBehaviour.CustomAction>.values);
        Assert.Contains("NSHMeet_Mutant", ExtEnum<CustomOracleTx.CustomOracleBehaviour.CustomSubBehaviour.CustomSubBehaviourID>.values);
        for (int i = 0; i < 6; i++)
        {
            Assert.Contains("MutantDream_" + i, ExtEnum<DreamsState.DreamID>.values);
        }
        Assert.Contains(CustomDreamTx.CustomDreamRx.treatments, t => t is MutantDreamRegistry);
        Assert.IsType<DeadHeadFisob>(Fisobs.Core.Content.fisobs[DeadHeadFisob.DeadHead]);
    }
}
