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
using SlugBase.SaveData;
using Xunit;

/// <summary>
/// The "Host" collection keeps these tests from running in parallel with any other class in that
/// collection, because they read and write shared state such as Plugin.option and the ExtEnum value
/// tables.
/// </summary>
[Collection("Host")]
public class PluginStartTests
{
    [Fact]
    public void StartRegistersOptionsEnumsDreamsAndDeadHead()
    {
        // The options screen the plug-in registered under "Mutant_WalkingCorps" must be the same
        // instance as Plugin.option, so reading either one gives the same settings.
        Assert.Same(Plugin.option, MachineConnector.GetRegisteredOI("Mutant_WalkingCorps"));
        Assert.NotNull(Plugin.ConversationID.NSH_Mutant_Talk0);
        Assert.Contains("NSHMeetMutant", ExtEnum<CustomOracleTx.CustomOracleBehaviour.CustomAction>.values);
        Assert.Contains("NSHMeet_Mutant", ExtEnum<CustomOracleTx.CustomOracleBehaviour.CustomSubBehaviour.CustomSubBehaviourID>.values);
        // There are six dream ids, MutantDream_0 through MutantDream_5.
        for (int i = 0; i < 6; i++)
        {
            Assert.Contains("MutantDream_" + i, ExtEnum<DreamsState.DreamID>.values);
        }
        // The dream registry is found by its type, so it passes whichever instance the treatments
        // list holds.
        Assert.Contains(CustomDreamTx.CustomDreamRx.treatments, t => t is MutantDreamRegistry);
        Assert.IsType<DeadHeadFisob>(Fisobs.Core.Content.fisobs[DeadHeadFisob.DeadHead]);
    }

    [Fact]
    public void OptionsScreenBindsEverySettingAtItsDefault()
    {
        // The Reset calls at both ends of this test wrap the option values it changes below.
        Scene.Reset();
        OptionInterface options = MachineConnector.GetRegisteredOI("Mutant_WalkingCorps");
        options.Initialize();

        Assert.Equal(["Body Setting", "Tentacle Setting", "Experimenter Setting"], options.Tabs.Select(t => t.name));
        // Every config entry bound by a UI element on any tab is gathered, and Distinct counts an
        // entry bound by more than one element only once, which should give 19.
        var bound = options.Tabs.SelectMany(t => t.items).OfType<UIconfig>().Select(c => c.cfgEntry).Distinct().ToList();
        Assert.Equal(19, bound.Count);
        // The entries have mixed value types, so dynamic reads defaultValue and Value from each
        // entry's runtime type.
        Assert.All(bound, c => Assert.Equal(((dynamic)c).defaultValue, ((dynamic)c).Value));

        // Mutant_Hook and a fresh Plugin report the new values straight away, which shows they
        // read the live options and not values taken at start.
        Plugin.option.LegsNumberSlider.Value = 2;
        Plugin.option.throwingbonus.Value = "No gain";
        Assert.Equal(2, Mutant_Hook.maxLegnumber);
        Assert.Equal(2, new Plugin().maxLegnumber);
        Assert.Equal("No gain", Mutant_Hook.Throwingbonus);
        Scene.Reset();
    }

    [Fact]
    public void MutantPlayerGetsModuleAndSaveRecord()
    {
        Player player = Scene.NewPlayer();

        Assert.True(PlayerModuleManager.PlayerModules.TryGetValue(player, out var module));
        Assert.NotNull(module.Plugin);
        // A default Mutant player starts at head stage 1 and has a save record with 3 legs.
        Assert.Equal(1, module.headLevel);
        Assert.Equal(3, Scene.Record(player).Legnumber);
    }

    /// <summary>
    /// Head stage 2 needs both the ending flag and heart level 0. With heart level 1, or without
    /// the flag, the stage stays at 1.
    /// </summary>
    [Theory]
    [InlineData(true, 0, 2)]
    [InlineData(true, 1, 1)]
    [InlineData(false, 0, 1)]
    public void HeadStageFollowsEndingFlagAndHeartLevel(bool readyforending, int heartLevel, int headLevel)
    {
        Room room = Scene.NewRoom();
        // The record is stored under "mutant0" before the player is added, so player setup reads
        // it. The test then checks that Legnumber 2 is kept and not reset to the default 3.
        room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData().Set("mutant0", new MutantSaveData { Legnumber = 2, readyforending = readyforending, HeartLevel = heartLevel });
        Player player = room.AddPlayer(new UnityEngine.Vector2(300f, 30f));

        PlayerModuleManager.PlayerModules.TryGetValue(player, out var module);
        Assert.Equal(headLevel, module.headLevel);
        Assert.Equal(2, Scene.Record(player).Legnumber);
    }

    [Fact]
    public void OtherSlugcatGetsNoModule()
    {
        Player player = Scene.NewPlayer(true, new SlugcatStats.Name("White"));

        Assert.False(PlayerModuleManager.PlayerModules.TryGetValue(player, out _));
        // A White slugcat gets neither a module nor a "mutant0" record.
        Assert.False(Scene.Save(player).TryGet("mutant0", out MutantSaveData _));
    }

    [Fact]
    public void HeartLevelUsesSaveRecordInStoryAndModuleOutside()
    {
        // In a story session the heart level goes to the save record. NewPlayer(false) makes a
        // player outside story mode, whose level is kept on its module.
        Player story = Scene.NewPlayer();
        Plugin.SetHeartLevel(story, 2);
        Assert.Equal(2, Scene.Record(story).HeartLevel);
        Assert.Equal(2, Plugin.GetHeartLevel(story));

        Player arena = Scene.NewPlayer(false);
        Plugin.SetHeartLevel(arena, 3);
        PlayerModuleManager.PlayerModules.TryGetValue(arena, out var module);
        Assert.Equal(3, module.HeartLevel);
        Assert.Equal(3, Plugin.GetHeartLevel(arena));
    }

    [Fact]
    public void UnregisteringRemovesTheModsValuesAndRegisteringRestoresThem()
    {
        // The order is unregister first, then register, so the run ends with the values in place
        // for later tests.
        MutantEnums.UnregisterAllEnumExtensions();
        Assert.DoesNotContain("NSH_Mutant_Talk0", ExtEnum<Conversation.ID>.values);
        Assert.DoesNotContain("NSHMeetMutant", ExtEnum<CustomOracleTx.CustomOracleBehaviour.CustomAction>.values);
        Assert.DoesNotContain("MutantDream_0", ExtEnum<DreamsState.DreamID>.values);

        MutantEnums.RegisterAllEnumExtensions();
        Assert.Contains("NSH_Mutant_Talk0", ExtEnum<Conversation.ID>.values);
        Assert.Contains("NSHMeetMutant", ExtEnum<CustomOracleTx.CustomOracleBehaviour.CustomAction>.values);
        Assert.Contains("MutantDream_0", ExtEnum<DreamsState.DreamID>.values);
    }

    [Fact]
    public void ForceGetGivesStoredValueOrDefault()
    {
        // ForceGet returns the stored value when the key exists and the type's default otherwise:
        // 0 for int and null for a class.
        SlugBaseSaveData data = new();
        data.Set("count", 4);

        Assert.Equal(4, data.ForceGet<int>("count"));
        Assert.Equal(0, data.ForceGet<int>("missing"));
        Assert.Null(data.ForceGet<MutantSaveData>("missing"));
    }
}
