/*
 * Oracles, endings, narrations and dreams: Five Pebbles and NSH meeting the Mutant (the NSH oracle
 * through the detours NSHOracleHook.Init sets up when a Mutant player is made), the ascension in
 * SB_L01, the good ending in NSH_BOX02 and the Mutant dreams at the end of each cycle. The oracle,
 * its conversation and the dialog boxes run frame by frame in the stand-in host.
 */
using System.Collections.Generic;
using System.Linq;
using HunterExpansion.CustomDream;
using HunterExpansion.CustomEffects;
using HunterExpansion.CustomOracle;
using MoreSlugcats;
using Mutant;
using Mutant.Mutant_Dream;
using Mutant.Mutant_Oracle;
using RWCustom;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel with each other. These tests also share the
/// hook statics reset below.
/// </summary>
[Collection("Host")]
public class OracleEndingTests : System.IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the statics are cleared before every test as
    /// well as after it.
    /// </summary>
    public OracleEndingTests()
    {
        ClearStatics();
    }

    /// <summary>The story statics must not leak into other tests (the good ending runs in every story Player.Update).</summary>
    public void Dispose()
    {
        ClearStatics();
    }

    /// <summary>
    /// Resets the flags and objects the Pebbles, NSH, ascent and good-ending hooks keep between
    /// frames. A new static added to those hooks and driven here needs a line too.
    /// </summary>
    private static void ClearStatics()
    {
        SSOracleHook.readytoMark = false;
        NSHOracleHook.FinishedGoodEndingTalk1 = false;
        PlayerHooks.setRedsIllness = false;
        Mutant_Ascent.isstartAscent = false;
        Mutant_Ascent.nshNarration = null;
        Mutant_GoodEndingHook.hasinitdialog = false;
        Mutant_GoodEndingHook.counter = 0f;
        Mutant_GoodEndingHook.nshNarration = null;
        Mutant_GoodEndingHook.locked = false;
        Mutant_GoodEndingHook.shocked = false;
        Mutant_GoodEndingHook.beganGoodEndingTalk = false;
        Mutant_GoodEndingHook.ColdSmoke1 = null;
        Mutant_GoodEndingHook.ColdSmoke2 = null;
        Mutant_GoodEndingHook.ColdSmoke3 = null;
    }

    /// <summary>Every message a dialog box shows, in order, seen once each.</summary>
    private sealed class Lines
    {
        /// <summary>
        /// A message still showing on later frames is not recorded again.
        /// </summary>
        private readonly HashSet<HUD.DialogBox.Message> seen = new();
        public readonly List<string> Shown = new();

        public void Look(HUD.DialogBox box)
        {
            foreach (HUD.DialogBox.Message message in box.messages)
            {
                if (seen.Add(message)) Shown.Add(message.text);
            }
        }
    }

    /// <summary>
    /// The behaviour is attached before AddObject, so the room's first update already finds it.
    /// </summary>
    private static Oracle AddOracle(Room room, bool nsh)
    {
        AbstractPhysicalObject apo = new AbstractPhysicalObject(room.world, AbstractPhysicalObject.AbstractObjectType.Oracle, null, room.GetWorldCoordinate(new Vector2(480f, 300f)), room.game.GetNewID());
        room.abstractRoom.AddEntity(apo);
        Oracle oracle = new Oracle(apo, room);
        apo.realizedObject = oracle;
        oracle.SetPosition(new Vector2(480f, 300f));
        oracle.oracleBehavior = nsh ? new NSHOracleBehaviour(oracle) : new SSOracleBehavior(oracle);
        room.AddObject(oracle);
        return oracle;
    }

    /// <summary>A co-op player who is in the game but not realized (in another region, say).</summary>
    private static AbstractCreature AddAwayPlayer(Room room)
    {
        // The creature is only appended to game.Players; nothing adds it to a room.
        AbstractCreature away = new AbstractCreature(room.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Slugcat), null, room.GetWorldCoordinate(new Vector2(0f, 0f)), room.game.GetNewID());
        room.game.Players.Add(away);
        return away;
    }

    // ---- Five Pebbles ----

    [Fact]
    public void FivePebblesMeetsTheMutant()
    {
        Player player = Scene.NewPlayer();
        Room room = player.room;
        StoryGameSession story = room.game.GetStorySession;
        SSOracleBehavior pebbles = (SSOracleBehavior)AddOracle(room, false).oracleBehavior;
        Lines lines = new Lines();

        // The first frame reacts to entry once. Pebbles queues giving the mark, with the Mutant
        // meeting to follow, and the mark is not yet in the save.
        Scene.Run(room.game, 1);
        Assert.Equal(1, pebbles.enterRoomReactions);
        Assert.Equal(SSOracleBehavior.Action.General_GiveMark, pebbles.action);
        Assert.Equal(Plugin.ConversationID.MeetMutant, pebbles.afterGiveMarkAction);
        Assert.False(story.saveState.deathPersistentSaveData.theMark);

        int markFrame = -1, heartFrame = -1, throwFrame = -1;
        // The loop stops once throw-out starts, with a cap of 2000 frames. markFrame is the first
        // frame a conversation exists while the mark action is still running; four events are left
        // then.
        for (int f = 2; f < 2000 && throwFrame < 0; f++)
        {
            Scene.Run(room.game, 1);
            lines.Look(pebbles.dialogBox);
            if (markFrame < 0 && pebbles.conversation != null && pebbles.action == SSOracleBehavior.Action.General_GiveMark)
            {
                markFrame = f;
                Assert.Equal(4, pebbles.conversation.events.Count);
                Assert.Equal("I'll try to... tweak your structure a bit.", lines.Shown.Last());
            }
            if (heartFrame < 0 && Scene.Record(player).HeartLevel == 1) heartFrame = f;
            if (pebbles.action == SSOracleBehavior.Action.ThrowOut_ThrowOut) throwFrame = f;
        }
        Assert.True(story.saveState.deathPersistentSaveData.theMark);
        Assert.IsType<SSOracleHook.SSOracleMeetMutant>(pebbles.currSubBehavior);
        Assert.Equal(Plugin.ConversationID.Pebbles_Mutant_FirstMeet, pebbles.conversation.id);
        // The whole first meeting shows 19 lines. Both the conversation and the dialog queues are
        // empty at the end.
        Assert.Equal(19, lines.Shown.Count);
        Assert.Equal("Hello,Artifact.", lines.Shown[1]);
        Assert.Equal("Alright, I hope you can continue with your travel. I don't want to see creatures like you wriggling around in my can.", lines.Shown[18]);
        Assert.True(markFrame > 0);
        // Heart level 1 comes exactly 300 frames after that point and before throw-out.
        Assert.Equal(markFrame + 300, heartFrame);
        Assert.True(throwFrame > heartFrame);
        Assert.Empty(pebbles.conversation.events);
        Assert.Empty(pebbles.dialogBox.messages);
        Assert.Equal(1f, pebbles.getToWorking);
        Assert.Equal(1, story.saveState.miscWorldSaveData.SSaiConversationsHad);

        // A later visit: a new oracle behaviour in the same save, the mark already given.
        pebbles.oracle.Destroy();
        SSOracleBehavior again = (SSOracleBehavior)AddOracle(room, false).oracleBehavior;
        Lines later = new Lines();
        for (int f = 0; f < 400; f++)
        {
            Scene.Run(room.game, 1);
            later.Look(again.dialogBox);
            Assert.NotEqual(SSOracleBehavior.Action.General_GiveMark, again.action);
        }
        Assert.Equal(Plugin.ConversationID.Pebbles_Mutant_AfterMet, again.conversation.id);
        Assert.Equal(new[] { "You're actually still alive.", "But you'd better leave my can quickly.", "I think I had said that I don't want to see creatures like you wriggling around in my can.", "If you don't leave right now, I'll have to kill you." }, later.Shown);
        Assert.Equal(2, story.saveState.miscWorldSaveData.SSaiConversationsHad);
    }

    [Fact]
    public void FivePebblesGivesAnotherSlugcatTheStockReaction()
    {
        Room room = Scene.NewRoom(character: SlugcatStats.Name.White);
        room.AddPlayer(new Vector2(300f, 30f));
        SSOracleBehavior pebbles = (SSOracleBehavior)AddOracle(room, false).oracleBehavior;
        // The White room gets the stock idle reaction, with no conversation, after 60 frames.
        Scene.Run(room.game, 60);
        Assert.Equal(1, pebbles.enterRoomReactions);
        Assert.Equal(SSOracleBehavior.Action.General_Idle, pebbles.action);
        Assert.Equal(SSOracleBehavior.SubBehavior.SubBehavID.General, pebbles.currSubBehavior.ID);
        Assert.Null(pebbles.conversation);
    }

    // ---- NSH ----

    /// <summary>Runs NSH's meeting until its conversation has ended (or the frame cap), collecting the lines and the conversation id.</summary>
    private static Conversation.ID RunNshTalk(RainWorldGame game, NSHOracleBehaviour nsh, Lines lines, int cap = 2500)
    {
        Conversation.ID id = null;
        for (int f = 0; f < cap; f++)
        {
            Scene.Run(game, 1);
            lines.Look(nsh.dialogBox);
            if (id == null && nsh.conversation != null) id = nsh.conversation.id;
            if (id != null && (nsh.conversation == null || nsh.conversation.slatedForDeletion)) break;
        }
        Scene.Run(game, 2);
        return id;
    }

    /// <summary>
    /// The columns are prior encounters with the mark, heart level, expected talk, line count, and
    /// last line. Encounters 0 through 4 pick talks 0 through 4, and the counter rises by one. At 5
    /// the counter stays 5, and the heart level picks the ending talk: 0 for bad, 1 for good.
    /// </summary>
    [Theory]
    [InlineData(0, 0, "NSH_Mutant_Talk0", 11, "If you need me, I will always be here, my little messenger.")]
    [InlineData(1, 0, "NSH_Mutant_Talk1", 4, "I won't stop you now.")]
    [InlineData(2, 0, "NSH_Mutant_Talk2", 5, "I hope I won't be infected like five pebbles.<LINE>And I won't try it again in the future.")]
    [InlineData(3, 0, "NSH_Mutant_Talk3", 7, "I had no choice.")]
    [InlineData(4, 0, "NSH_Mutant_Talk4", 7, "But at least it suffered much less than you.")]
    [InlineData(5, 0, "NSH_Mutant_Talk5_badend", 14, "Good night, my little messenger.")]
    [InlineData(5, 1, "NSH_Mutant_Talk5_goodend", 4, "If you still want to walk around, please help yourself.")]
    public void NshMeetsTheMutant(int encounters, int heart, string talk, int count, string lastLine)
    {
        // Each Mutant player made runs NSHOracleHook.Init once more: with the detours stacked, each line and encounter still counts once.
        Scene.NewPlayer();
        Player player = Scene.NewPlayer();
        Assert.True(MonoMod.RuntimeDetour.Hook.CountFor(typeof(NSHOracleBehaviour).GetMethod("Update")) >= 2);
        Room room = player.room;
        Scene.Record(player).HeartLevel = heart;
        NSHOracleBehaviour nsh = (NSHOracleBehaviour)AddOracle(room, true).oracleBehavior;
        nsh.State.playerEncountersWithMark = encounters;
        Lines lines = new Lines();

        // After one frame, NSH is in the Mutant meeting's init action.
        Scene.Run(room.game, 1);
        Assert.Equal(Plugin.MutantCustomAction.MeetMutant_Init, nsh.action);
        Assert.IsType<NSHOracleHook.NSHOracleMeetMutant>(nsh.currSubBehavior);
        Conversation.ID id = RunNshTalk(room.game, nsh, lines);

        Assert.Equal(talk, id.value);
        Assert.Equal(count, lines.Shown.Count);
        Assert.Equal(lastLine, lines.Shown.Last());
        Assert.Equal(encounters < 5 ? encounters + 1 : 5, nsh.State.playerEncountersWithMark);
        // Only talk 4 marks the save as ready for the ending. Only the good-end talk sets the
        // static flag the good ending waits on.
        Assert.Equal(encounters == 4, Scene.Record(player).readyforending);
        Assert.Equal(talk == "NSH_Mutant_Talk5_goodend", NSHOracleHook.FinishedGoodEndingTalk1);
        Assert.False(player.dead);
    }

    /// <summary>
    /// Heart levels 1 and 2 change a line of the first talk, giving 11 or 12 lines. A dead Red
    /// player or a HunterDaddy in the room switches to the with-hunter talk, which has 11 lines.
    /// </summary>
    [Theory]
    [InlineData(1, "", "It seems that someone once blasted your body violently. Although it looks very painful, it really works.", 11)]
    [InlineData(2, "", "Even far beyond my imagination...", 12)]
    [InlineData(0, "dead", "The creature you brought back is actually your successor.", 11)]
    [InlineData(0, "daddy", "The creature you brought back is actually your successor.", 11)]
    public void NshFirstTalkFollowsHeartLevelAndHunter(int heart, string hunter, string line, int count)
    {
        Player player = Scene.NewPlayer();
        Room room = player.room;
        Scene.Record(player).HeartLevel = heart;
        if (hunter == "dead") room.AddPlayer(new Vector2(400f, 30f), SlugcatStats.Name.Red).Die();
        if (hunter == "daddy") room.AddCreature(MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy, new Vector2(600f, 30f));
        NSHOracleBehaviour nsh = (NSHOracleBehaviour)AddOracle(room, true).oracleBehavior;
        Lines lines = new Lines();

        RunNshTalk(room.game, nsh, lines);

        Assert.Equal(hunter == "" ? Plugin.MutantCustomAction.MeetMutant_Talk0 : Plugin.MutantCustomAction.MeetMutant_WithHunter, nsh.action);
        Assert.Contains(line, lines.Shown);
        Assert.Equal(count, lines.Shown.Count);
    }

    [Fact]
    public void NshShocksSickensAndKillsALiveHunter()
    {
        Player player = Scene.NewPlayer();
        Room room = player.room;
        Player hunter = room.AddPlayer(new Vector2(400f, 30f), SlugcatStats.Name.Red);
        NSHOracleBehaviour nsh = (NSHOracleBehaviour)AddOracle(room, true).oracleBehavior;
        Lines lines = new Lines();
        // Sets collect every shock wave and illness effect object seen over the run, so a repeat
        // would show up as a second entry.
        HashSet<ShockWave> shocks = new();
        HashSet<RedsIllnessEffect> effects = new();
        int shock = -1, ill = -1, death = -1, cured = -1;
        for (int f = 1; f < 1500 && cured < 0; f++)
        {
            Scene.Run(room.game, 1);
            lines.Look(nsh.dialogBox);
            shocks.UnionWith(room.updateList.OfType<ShockWave>());
            effects.UnionWith(room.updateList.OfType<RedsIllnessEffect>());
            if (shock < 0 && room.updateList.OfType<ShockWave>().Any()) shock = f;
            RedsIllnessEffect effect = room.updateList.OfType<RedsIllnessEffect>().FirstOrDefault();
            if (ill < 0 && effect != null)
            {
                ill = f;
                Assert.Same(hunter, effect.player);
                Assert.True(PlayerHooks.setRedsIllness);
            }
            if (death < 0 && hunter.dead) death = f;
            // "Cured" means that after the hunter's death, the effect is gone and the illness flag
            // is cleared.
            if (death > 0 && effect == null && !PlayerHooks.setRedsIllness) cured = f;
        }
        Assert.Equal(Plugin.MutantCustomAction.MeetMutant_WithAliveHunter, nsh.action);
        Assert.Equal("Fix completed.", nsh.conversation.events.Last() is Conversation.TextEvent t ? t.text : null);
        Assert.Contains("I see.", lines.Shown);
        // The order must be shock, then illness on the hunter, then the hunter's death, then the
        // cure. The Mutant survives, and NSH's talk ends on "Fix completed." with two events left.
        Assert.True(shock > 0 && shock < ill && ill < death && death < cured);
        Assert.Equal(2, nsh.conversation.events.Count);
        Assert.False(player.dead);
        Assert.Single(shocks);
        Assert.Single(effects);
    }

    [Fact]
    public void NshBadEndEmptiesTheMutantThenEndsTheGame()
    {
        Player player = Scene.NewPlayer();
        Room room = player.room;
        PlayerModuleManager.PlayerModules.TryGetValue(player, out PlayerModuleManager.PlayerModule module);
        // Heart level 2 with five encounters selects the bad-end talk.
        Scene.Record(player).HeartLevel = 2;
        NSHOracleBehaviour nsh = (NSHOracleBehaviour)AddOracle(room, true).oracleBehavior;
        nsh.State.playerEncountersWithMark = 5;
        Lines lines = new Lines();
        int lastLine = -1, bomb = -1, legsLost = -1, death = -1;
        for (int f = 1; f < 2500 && death < 0; f++)
        {
            Scene.Run(room.game, 1);
            lines.Look(nsh.dialogBox);
            if (lastLine < 0 && lines.Shown.Count == 14) lastLine = f;
            // The bomb appears after the 14th line. At that moment the body is already emptied and
            // the heart level is 0, but the head is not yet emptied.
            if (bomb < 0 && room.abstractRoom.entities.Any(e => e.type == MoreSlugcatsEnums.AbstractObjectType.SingularityBomb))
            {
                bomb = f;
                Assert.True(module.isbodyempty);
                Assert.Equal(0, Scene.Record(player).HeartLevel);
                Assert.False(module.isheadempty);
            }
            if (legsLost < 0 && module.isheadempty)
            {
                legsLost = f;
                Assert.Equal(0, Scene.Record(player).Legnumber);
            }
            if (death < 0 && player.dead) death = f;
            // The game-over flag must match the player's death on every frame, never before it.
            Assert.Equal(player.dead, room.game.goneToRedsGameOver);
        }
        Assert.Equal(MoreSlugcatsEnums.AbstractObjectType.SingularityBomb, room.abstractRoom.entities.Last().type);
        Assert.Equal("Good night, my little messenger.", lines.Shown.Last());
        Assert.True(lastLine > 0 && lastLine < bomb);
        // The head empties, with the tentacle count at 0, 70 frames after the bomb. Death follows
        // at 140 frames. No game-over prompt is shown.
        Assert.Equal(70, legsLost - bomb);
        Assert.Equal(140, death - bomb);
        Assert.False(room.game.cameras[0].hud.textPrompt.gameOverMode);
        Assert.Equal(1, room.soundsPlayed.Count(s => s == SoundID.SS_AI_Give_The_Mark_Telekenisis));
        Assert.Equal(3, room.soundsPlayed.Count(s => s == SoundID.SS_AI_Give_The_Mark_Boom));
    }

    [Fact]
    public void GrabbingNshDuringATalkIsLetGoAndRebuked()
    {
        Player player = Scene.NewPlayer();
        Room room = player.room;
        Oracle oracle = AddOracle(room, true);
        NSHOracleBehaviour nsh = (NSHOracleBehaviour)oracle.oracleBehavior;
        // After 100 frames the talk is underway, and the number of events left is noted.
        Scene.Run(room.game, 100);
        Assert.NotNull(nsh.conversation);
        int left = nsh.conversation.events.Count;

        player.Grab(oracle, 0);
        Scene.Run(room.game, 1);

        // The grab is released on the same frame. The talk is paused and replaced by the single
        // rebuke message.
        Assert.Empty(oracle.grabbedBy);
        Assert.Null(player.grasps[0]);
        Assert.True(nsh.conversation.paused);
        Assert.Equal("I know what you want to do, but it is a very unpleasant experience for any existence like us.<LINE>So please don't do this again.", Assert.Single(nsh.dialogBox.messages).text);
        Scene.Run(room.game, 100);
        // After 100 more frames no event has been consumed, so the talk stays paused.
        Assert.Equal(left, nsh.conversation.events.Count);
    }

    // ---- Endings ----

    [Fact]
    public void FallingBelowSbL01StartsOneNarration()
    {
        Room room = Scene.NewRoom(name: "SB_L01");
        Player player = room.AddPlayer(new Vector2(300f, 30f));
        // The player starts just below y −300000, the depth this test relies on.
        player.SetPosition(new Vector2(300f, -300001f));
        HUD.DialogBox box = room.game.cameras[0].hud.dialogBox;
        Lines lines = new Lines();
        HashSet<StoryMode.Mutant_Narration> narrations = new();
        for (int f = 0; f < 400; f++)
        {
            Scene.Run(room.game, 1);
            lines.Look(box);
            narrations.UnionWith(room.updateList.OfType<StoryMode.Mutant_Narration>());
        }
        Assert.True(player.firstChunk.pos.y <= -300000f);
        // Over 400 frames exactly one narration object exists. It is the one held in the ascent
        // static, and its five lines play in order before it removes itself from the room.
        StoryMode.Mutant_Narration narration = Assert.Single(narrations);
        Assert.Same(Mutant_Ascent.nshNarration, narration);
        Assert.Equal(new[] { "Little messenger... can you still hear me?", "You have fallen further than any messenger I ever sent.", "What grows in your body cannot follow you down there.", "Let it go. Your task is over.", "Farewell, my little messenger." }, lines.Shown);
        Assert.True(narration.slatedForDeletetion);
        Assert.DoesNotContain(narration, room.updateList);
    }

    [Fact]
    public void GoodEndingInNshBox02()
    {
        Room room = Scene.NewRoom(name: "NSH_BOX02");
        IntVector2[] shortcuts = { new IntVector2(0, 5), new IntVector2(47, 5) };
        room.shortcutsIndex = shortcuts;
        Player player = room.AddPlayer(new Vector2(300f, 30f));
        Scene.Record(player).readyforending = true;
        Creature lizard = room.AddCreature(CreatureTemplate.Type.GreenLizard, new Vector2(200f, 30f));
        Creature centipede = room.AddCreature(CreatureTemplate.Type.Centipede, new Vector2(400f, 30f));
        RoomCamera camera = room.game.cameras[0];
        centipede.Hypothermia = 0.3f;
        // Before the good-end talk is finished, the first frame leaves the centipede's cold
        // untouched. The lizard is already removed and the centipede kept. No shortcut is locked
        // and no narration starts.
        Scene.Run(room.game, 1);
        Assert.Equal(0.3f, centipede.Hypothermia);
        centipede.Hypothermia = 0f;
        Assert.True(lizard.slatedForDeletetion);
        Assert.DoesNotContain(lizard, room.updateList);
        Assert.Contains(centipede, room.updateList);
        Assert.Empty(room.lockedShortcuts);
        Assert.Null(Mutant_GoodEndingHook.nshNarration);

        // The good-end talk is over (NshMeetsTheMutant): the ending waits while a co-op player is
        // not realized, and starts on the next frame once every player is in the box.
        NSHOracleHook.FinishedGoodEndingTalk1 = true;
        // A player in the game but not realized holds the ending back for the frame.
        AbstractCreature away = AddAwayPlayer(room);
        Scene.Run(room.game, 1);
        Assert.Null(Mutant_GoodEndingHook.nshNarration);
        room.game.Players.Remove(away);
        Lines lines = new Lines();
        int shake = -1, smoke = -1, gameOver = -1;
        int[] maxStun = new int[4];
        for (int f = 1; f <= 1000; f++)
        {
            // The number of events left is read before each frame. It defaults to 16 while no
            // narration exists, so the expected cold stays 0.
            int left = Mutant_GoodEndingHook.nshNarration?.events.Count ?? 16;
            Scene.Run(room.game, 1);
            lines.Look(camera.hud.dialogBox);
            if (f == 1)
            {
                // On the first frame after the ending starts, both shortcuts are locked and one
                // narration is added.
                Assert.Equal(shortcuts, room.lockedShortcuts);
                Assert.Single(room.updateList.OfType<StoryMode.Mutant_NSHNarration>());
            }
            if (shake < 0 && camera.screenShake == 3f) shake = f;
            if (smoke < 0 && room.updateList.OfType<ColdSmoke>().Any()) smoke = f;
            if (gameOver < 0 && room.game.goneToRedsGameOver)
            {
                gameOver = f;
                // The game ends on the frame that started with one event left, after all 16 lines,
                // the last being "Goodnight."
                Assert.Equal(1, left);
            }
            if (smoke > 0)
            {
                // Once smoke exists, cold is 1 minus the events left over 16. For example, 4 left
                // gives 0.75. The bands are: at least 0.9 gives up to 100 stun, at least 0.7 gives
                // 40, above 0.4 gives 20, and lower gives none.
                Assert.Equal(1f - left / 16f, centipede.Hypothermia);
                int band = centipede.Hypothermia >= 0.9f ? 3 : centipede.Hypothermia >= 0.7f ? 2 : centipede.Hypothermia > 0.4f ? 1 : 0;
                maxStun[band] = Mathf.Max(maxStun[band], centipede.stun);
            }
            else
            {
                Assert.Equal(0f, centipede.Hypothermia);
            }
        }
        // The screen shake reaches 3 on frame 64. The cold smoke starts only after that.
        Assert.Equal(64, shake);
        Assert.True(smoke > shake);
        Assert.Equal(3, room.updateList.OfType<ColdSmoke>().Count());
        Assert.True(Mutant_GoodEndingHook.ColdSmoke1.emissions > 0);
        Assert.Contains(SoundID.Hazer_Squirt_Smoke_LOOP, room.soundsPlayed);
        Assert.Equal(new[] { 0, 20, 40, 100 }, maxStun);
        Assert.True(gameOver > smoke);
        Assert.Equal(16, lines.Shown.Count);
        Assert.Equal("Goodnight.", lines.Shown.Last());
    }

    // ---- Dreams ----

    [Fact]
    public void MutantDreamsComeOnePerCycleThenStop()
    {
        RainWorldGame game = Scene.NewRoom().game;
        DreamsState dreams = game.GetStorySession.saveState.dreamsState;
        List<DreamsState.DreamID> had = new();
        for (int cycle = 0; cycle < 8; cycle++)
        {
            // Each win is an end of cycle. The queued dream is cleared after each win so the next
            // win's choice is read fresh.
            game.Win();
            had.Add(dreams.upcomingDream);
            dreams.upcomingDream = null;
        }
        // Dreams 0 to 5 come in order, one per cycle, and later cycles queue none. A White game
        // queues no dream.
        Assert.Equal(new[] { DreamID.MutantDream_0, DreamID.MutantDream_1, DreamID.MutantDream_2, DreamID.MutantDream_3, DreamID.MutantDream_4, DreamID.MutantDream_5, null, null }, had);

        RainWorldGame other = Scene.NewRoom(character: SlugcatStats.Name.White).game;
        other.Win();
        Assert.Null(other.GetStorySession.saveState.dreamsState.upcomingDream);
    }
}
