/*
 * The Mutant's body and tentacles, run as the host runs a player: Mutant_Hook's player and creature
 * handlers and PlayerLonglegs' tentacles, from Plugin.OnEnable through the stand-in game. Input is fed
 * frame by frame; results are read from the player, its module, its save record and the room.
 * Frame counts follow Time.deltaTime = 1/32 s (3 s = 96 frames, 5 s = 160, 20 s = 640).
 */
using System.Linq;
using Mutant;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel with each other. That matters here because
/// the tests write static option values such as Plugin.option and read static tables such as
/// PlayerModuleManager.PlayerModules.
/// </summary>
[Collection("Host")]
public class MutantBodyTests
{
    /// <summary>
    /// Only the named fields are set. Every other field of the package keeps its default value.
    /// </summary>
    private static Player.InputPackage Input(int x = 0, int y = 0, bool jmp = false, bool pckp = false)
    {
        return new Player.InputPackage { x = x, y = y, jmp = jmp, pckp = pckp };
    }

    /// <summary>
    /// Runs the whole game that owns the player's room, feeding the same input on every frame. The
    /// default input is a default package: no direction and no buttons.
    /// </summary>
    private static void Frames(Player player, int frames, Player.InputPackage input = default)
    {
        Scene.Run(player.room.game, frames, player, input);
    }

    /// <summary>A story Mutant whose save record holds the given tentacle count.</summary>
    private static Player Mutant(int legs, Vector2? pos = null)
    {
        // Each call builds a fresh room. Room-level state such as soundsPlayed and updateList
        // starts empty for every test that uses this helper.
        Room room = Scene.NewRoom();
        Player player = room.AddPlayer(pos ?? new Vector2(300f, 30f));
        // The count is written before any frame runs, so the first update already reads it.
        Scene.Record(player).Legnumber = legs;
        return player;
    }

    [Fact]
    public void FoodGrowsATentacleAfterThreeSecondsOfStruggle()
    {
        // Starts with 3 tentacles and 20 food. For exactly 96 frames (3 s) the body crawls and
        // struggles, playing one grab sound each frame. Neither the count nor the food changes
        // during that time.
        Player player = Mutant(3);
        player.AddFood(20);
        Frames(player, 96);
        Assert.Equal(3, Scene.Record(player).Legnumber);
        Assert.Equal(20, player.CurrentFood);
        Assert.Equal(Player.BodyModeIndex.Crawl, player.bodyMode);
        Assert.Equal(96, player.room.soundsPlayed.Count(s => s == SoundID.Daddy_And_Bro_Tentacle_Grab_Creature));

        // Growth lands on the 97th frame, so 3 s is a strict lower bound. The count goes from 3 to
        // 4, all 20 food is used up, and the leg reset starts.
        Frames(player, 1);
        Assert.Equal(4, Scene.Record(player).Legnumber);
        Assert.Equal(0, player.CurrentFood);
        Assert.True(Scene.Module(player).ResetingLeg);
    }

    [Fact]
    public void OutsideAStoryEachTentaclePastTheFourthCosts24Food()
    {
        // Outside a story the count is read from the module, not from a save record.
        Player player = Scene.NewPlayer(story: false);
        // With this option set, the count may pass four.
        Plugin.option.manytentaclesCheckBox.Value = true;
        Scene.Module(player).Legnumber = 5;
        // 24 food pays for exactly one tentacle past the fourth. Here that is 5 → 6 after 97
        // frames, and the food drops to 0.
        player.AddFood(24);
        Frames(player, 97);
        Assert.Equal(6, Scene.Module(player).Legnumber);
        Assert.Equal(0, player.CurrentFood);
    }

    [Fact]
    public void OvereatingTwitchesAndKillsAtTwentySeconds()
    {
        // With 4 tentacles, 24 food grows nothing: the food stays 24 through the whole test.
        Player player = Mutant(4);
        player.AddFood(24);
        int stunnedFrames = 0;
        // 639 frames is one frame short of 20 s. During that time the player is stunned
        // (twitching) on 100 to 400 frames but stays alive.
        for (int i = 0; i < 639; i++)
        {
            Frames(player, 1);
            if (player.stun > 0) stunnedFrames++;
        }
        Assert.False(player.dead);
        Assert.InRange(stunnedFrames, 100, 400);
        Assert.Equal(24, player.CurrentFood);

        // Frame 640 kills the player. This death is not revived: Reviving stays false even with
        // tentacles left.
        Frames(player, 1);
        Assert.True(player.dead);
        Assert.False(Scene.Module(player).Reviving);
    }

    /// <summary>
    /// The columns are option, tentacle count, run speed, weight, lungs, throwing skill, climb
    /// speed, and food to hibernate. The "No debuff" row at 3 tentacles and the "No gain" row at 0
    /// both get the 2-tentacle body. The "Forever" rows swap in the 0-tentacle or 4-tentacle body.
    /// Hibernation food always follows the real count.
    /// </summary>
    [Theory]
    [InlineData("Normal", 0, 1.5f, 1f, 1.2f, 3, 1.4f, 5)]
    [InlineData("Normal", 1, 1.2f, 1.2f, 1.3f, 2, 1.2f, 8)]
    [InlineData("Normal", 2, 1f, 1.4f, 2f, 1, 1f, 12)]
    [InlineData("Normal", 3, 0.9f, 1.6f, 2.2f, 0, 0.8f, 16)]
    [InlineData("Normal", 4, 0.8f, 1.8f, 2.5f, -1, 0.6f, 20)]
    [InlineData("No debuff", 3, 1f, 1.4f, 2f, 1, 1f, 16)]
    [InlineData("No gain", 0, 1f, 1.4f, 2f, 1, 1f, 5)]
    [InlineData("Forever super jumping", 4, 1.5f, 1f, 1.2f, 3, 1.4f, 20)]
    [InlineData("Forever unable to jump", 0, 0.8f, 1.8f, 2.5f, -1, 0.6f, 5)]
    public void BodyFollowsTentacleCountAndManoeuvrability(string bonus, int legs, float run, float weight, float lungs, int throwing, float climb, int hibernate)
    {
        Player player = Mutant(legs);
        Plugin.option.Tentaclebonus.Value = bonus;
        // One frame is enough for the update to apply the stats.
        Frames(player, 1);
        SlugcatStats stats = player.slugcatStats;
        Assert.Equal(run, stats.runspeedFac);
        Assert.Equal(weight, stats.bodyWeightFac);
        Assert.Equal(lungs, stats.lungsFac);
        Assert.Equal(throwing, stats.throwingSkill);
        Assert.Equal(climb, stats.poleClimbSpeedFac);
        Assert.Equal(climb, stats.corridorClimbSpeedFac);
        Assert.Equal(hibernate, stats.foodToHibernate);
        // The plugin's static food value is expected to mirror foodToHibernate.
        Assert.Equal(hibernate, Plugin.player1_food);
    }

    /// <summary>
    /// The columns are option, tentacle count, jump animation, expected x and y velocity, and stun.
    /// The hook sets the velocity to (0, 8) for Flip and (8, 8) for RocketJump. Flip with Normal
    /// scales y as follows: 0 tentacles → 16 (×2), 1 → 12, 3 → 6.4 (×0.8), 4 → 4.8 plus a 30-frame
    /// stun.
    /// </summary>
    [Theory]
    [InlineData("Normal", 0, "Flip", 0f, 16f, 0)]
    [InlineData("Normal", 1, "Flip", 0f, 12f, 0)]
    [InlineData("Normal", 3, "Flip", 0f, 6.4f, 0)]
    [InlineData("Normal", 4, "Flip", 0f, 4.8f, 30)]
    [InlineData("Normal", 0, "RocketJump", 16f, 10f, 0)]
    [InlineData("Normal", 4, "RocketJump", 6.4f, 8f, 30)]
    [InlineData("No gain", 0, "Flip", 0f, 8f, 0)]
    [InlineData("Forever super jumping", 4, "Flip", 0f, 16f, 0)]
    [InlineData("Forever unable to jump", 0, "Flip", 0f, 4.8f, 30)]
    public void JumpsAreBoostedOrWeakenedOnTheFrameTheyStart(string bonus, int legs, string animation, float velX, float velY, int stun)
    {
        // The player starts high in the room, and gravity is zeroed, so gravity cannot change the
        // measured velocities.
        Player player = Mutant(legs, new Vector2(300f, 300f));
        Plugin.option.Tentaclebonus.Value = bonus;
        player.gravity = 0f;
        Frames(player, 1);
        player.nextAnimation = new Player.AnimationIndex(animation);
        // The hook runs during the frame's update and stands in for the jump's own launch
        // velocity.
        player.onUpdate = p => p.firstChunk.vel = new Vector2(animation == "Flip" ? 0f : 8f, 8f);
        Frames(player, 1);
        Assert.Equal(velX, player.firstChunk.vel.x, 3);
        Assert.Equal(velY, player.firstChunk.vel.y, 3);
        Assert.Equal(stun, player.stun);
        // Sparks are counted after the boosted frame so the next frame can be checked for new
        // ones.
        int sparks = player.room.updateList.OfType<Spark>().Count();

        // With the hook removed, one more frame must leave y unchanged and add no sparks. This
        // shows the boost fires only on the frame the jump starts.
        player.onUpdate = null;
        Frames(player, 1);
        Assert.Equal(velY, player.firstChunk.vel.y, 3);
        Assert.Equal(sparks, player.room.updateList.OfType<Spark>().Count());
    }

    /// <summary>
    /// The columns are option, tentacle count, spear velocity, damage bonus, and stun. Normal with
    /// 0 tentacles gives a super throw: (20, 1) and ×1.3 damage. Three tentacles give (9, 0.9) and
    /// ×1. Four tentacles give a weak (10/3, 1/3) throw plus an 80-frame stun. The "Forever"
    /// options pin the super or the weak row regardless of count.
    /// </summary>
    [Theory]
    [InlineData("Normal", 0, 20f, 1f, 1.3f, 0)]
    [InlineData("Normal", 3, 9f, 0.9f, 1f, 0)]
    [InlineData("Normal", 4, 10f / 3f, 1f / 3f, 1f, 80)]
    [InlineData("No gain", 0, 10f, 1f, 1f, 0)]
    [InlineData("Forever super throwing", 4, 20f, 1f, 1.3f, 0)]
    [InlineData("Forever unable to throw", 0, 10f / 3f, 1f / 3f, 1f, 80)]
    public void ThrowsFollowTentacleCountAndThrowingOption(string bonus, int legs, float velX, float velY, float damageBonus, int stun)
    {
        Player player = Mutant(legs);
        Plugin.option.throwingbonus.Value = bonus;
        Frames(player, 1);
        Spear spear = (Spear)player.room.AddItem(AbstractPhysicalObject.AbstractObjectType.Spear, player.firstChunk.pos);
        player.Grab(spear, 0);
        // Sounds already played are counted first, so only sounds from the throw itself are
        // checked.
        int sounds = player.room.soundsPlayed.Count;
        player.ThrowObject(0, false);
        Assert.Null(player.grasps[0]);
        Assert.Equal(velX, spear.firstChunk.vel.x, 3);
        Assert.Equal(velY, spear.firstChunk.vel.y, 3);
        Assert.Equal(damageBonus, spear.spearDamageBonus);
        Assert.Equal(stun, player.stun);
        // A damage bonus above 1 marks a super throw. A super throw must add the whizz sound and
        // at least four sparks.
        bool super = damageBonus > 1f;
        Assert.Equal(super, player.room.soundsPlayed.Skip(sounds).Contains(SoundID.Dart_Maggot_Whizz_By));
        Assert.Equal(super, player.room.updateList.OfType<Spark>().Count() >= 4);
    }

    [Fact]
    public void DeathIsRevivedAtTheCostOfTentacles()
    {
        Player player = Mutant(3);
        Frames(player, 1);
        // A 1.5 stab leaves health below zero, yet the player is not dead. Revival starts instead.
        player.Violence(null, null, player.firstChunk, null, Creature.DamageType.Stab, 1.5f, 0f);
        Assert.False(player.dead);
        Assert.True(Scene.Module(player).Reviving);
        Assert.True(player.playerState.health < 0f);

        // Revival takes 288 frames (9 s). Up to frame 287 the player stays stunned, keeps all 3
        // tentacles, and two explosions and lightning have appeared.
        Frames(player, 287);
        Assert.True(Scene.Module(player).Reviving);
        Assert.True(player.stun > 0);
        Assert.Equal(3, Scene.Record(player).Legnumber);
        Assert.Equal(2, player.room.updateList.OfType<Explosion>().Count());
        Assert.NotEmpty(player.room.updateList.OfType<MoreSlugcats.LightningBolt>());

        // On frame 288 the revival completes: 3 tentacles drop to 1, explosions total 5, and
        // health resets to 1.
        Frames(player, 1);
        Assert.False(Scene.Module(player).Reviving);
        Assert.False(player.dead);
        Assert.Equal(1, Scene.Record(player).Legnumber);
        Assert.Equal(5, player.room.updateList.OfType<Explosion>().Count());
        Assert.Equal(1f, player.playerState.health);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, true)]
    [InlineData(false, false)]
    public void ElectrocutionIsARealDeathWithAHugeExplosion(bool byCentipede, bool electrocution)
    {
        // Both ways of dealing electric damage are tried: a centipede's shock and a direct
        // electric Violence of 0.1.
        Player player = Mutant(3);
        Plugin.option.electrocutionCheckBox.Value = electrocution;
        Frames(player, 1);
        if (byCentipede)
        {
            Centipede centipede = (Centipede)player.room.AddCreature(CreatureTemplate.Type.Centipede, player.firstChunk.pos + new Vector2(30f, 0f));
            centipede.Shock(player);
        }
        else
        {
            player.Violence(null, null, player.firstChunk, null, Creature.DamageType.Electric, 0.1f, 0f);
        }
        // With the option on, electric damage kills outright. With it off, the usual revival
        // starts instead.
        Assert.Equal(electrocution, player.dead);
        Assert.Equal(!electrocution, Scene.Module(player).Reviving);

        // 160 frames is 5 s. The 200-radius explosion must not exist yet, and it appears on frame
        // 161 only for a real electrocution death. The tentacle count is still 3 either way,
        // because a revival would need 288 frames.
        Frames(player, 160);
        Assert.DoesNotContain(player.room.updateList.OfType<Explosion>(), e => e.rad == 200f);
        Frames(player, 1);
        Assert.Equal(electrocution ? 1 : 0, player.room.updateList.OfType<Explosion>().Count(e => e.rad == 200f));
        Assert.Equal(electrocution, player.dead);
        Assert.Equal(3, Scene.Record(player).Legnumber);
    }

    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 51)]
    public void AnAnestheticDartCannotPutTheMutantToSleep(bool immune, int sleepCounter)
    {
        Player player = Mutant(3);
        Plugin.option.ImmuneanesthesiaCheckBox.Value = immune;
        DartMaggot dart = (DartMaggot)player.room.AddItem(AbstractPhysicalObject.AbstractObjectType.DartMaggot, player.firstChunk.pos);
        // The dart is stuck into the player with its sleep counter at 50.
        dart.stuckInChunk = player.firstChunk;
        dart.sleepCounter = 50;
        Frames(player, 1);
        // Without immunity the dart counts up by one, 50 → 51. With immunity the counter is
        // dropped to 1 and the digestion sound plays.
        Assert.Equal(sleepCounter, dart.sleepCounter);
        Assert.Equal(immune, player.room.soundsPlayed.Contains(SoundID.Bro_Digestion_Init));
        dart.stuckInChunk = null;
        Frames(player, 31);
        // After the dart is pulled out, 31 more frames show six smoke puffs, but only in the
        // immune case.
        Assert.Equal(immune ? 6 : 0, player.room.updateList.OfType<Explosion.ExplosionSmoke>().Count());
    }

    [Fact]
    public void UpAndPickStoreTheHeldItemInTheFirstTentacle()
    {
        Player player = Mutant(3);
        PhysicalObject rock = player.room.AddItem(AbstractPhysicalObject.AbstractObjectType.Rock, player.firstChunk.pos);
        player.Grab(rock, 0);
        // For 19 frames of up and pick, the rock is still in hand.
        Frames(player, 19, Input(y: 1, pckp: true));
        Assert.Same(rock, player.grasps[0].grabbed);

        // The 20th frame moves the rock into the first tentacle's slot and frees the hand. It also
        // puts the rock on collision layer 2 and plays the release sound.
        Frames(player, 1, Input(y: 1, pckp: true));
        Assert.Same(rock, Scene.Module(player).CatchItemList[0]);
        Assert.Null(player.grasps[0]);
        Assert.Equal(2, rock.collisionLayer);
        Assert.Contains(SoundID.Daddy_And_Bro_Tentacle_Release_Creature, player.room.soundsPlayed);

        Frames(player, 5);
        // Five frames later the point at [0, 7, 0] has reached the rock, within 5 px.
        Assert.InRange((Scene.Module(player).PointList[0, 7, 0] - rock.firstChunk.pos).magnitude, 0f, 5f);
        // A stored item cannot be picked up. A grab forced anyway is undone on the next frame, and
        // the slot keeps the item.
        Assert.False(player.CanIPickThisUp(rock));
        player.Grab(rock, 1);
        Frames(player, 1);
        Assert.Null(player.grasps[1]);
        Assert.Same(rock, Scene.Module(player).CatchItemList[0]);

        // Holding up without pick makes the item pickable again. Grabbing it then empties the slot
        // and restores collision layer 0.
        Frames(player, 1, Input(y: 1));
        Assert.True(player.CanIPickThisUp(rock));
        player.Grab(rock, 1);
        Frames(player, 1, Input(y: 1));
        Assert.Same(rock, player.grasps[1].grabbed);
        Assert.Null(Scene.Module(player).CatchItemList[0]);
        Assert.Equal(0, rock.collisionLayer);
    }

    [Fact]
    public void AllTentacleStorageChoosesATentacleForTheHeldItem()
    {
        Player player = Mutant(3);
        Plugin.option.AllTentaclesCheckBox.Value = true;
        PhysicalObject rock = player.room.AddItem(AbstractPhysicalObject.AbstractObjectType.Rock, player.firstChunk.pos);
        player.Grab(rock, 0);
        // With storage in all tentacles on, the same 20 frames enter storage mode instead of
        // storing. The item stays in hand until a slot is chosen.
        Frames(player, 20, Input(y: 1, pckp: true));
        Assert.True(Scene.Module(player).isinStorageMode);
        Assert.Same(rock, player.grasps[0].grabbed);

        // Neutral frames separate the right presses. After three presses the index reads 2, and
        // one left press brings it back to 1.
        Frames(player, 1);
        Frames(player, 1, Input(x: 1));
        Frames(player, 1);
        Frames(player, 1, Input(x: 1));
        Frames(player, 1);
        Frames(player, 1, Input(x: 1));
        Assert.Equal(2, Scene.Module(player).choosingIndex);
        Frames(player, 1, Input(x: -1));
        Assert.Equal(1, Scene.Module(player).choosingIndex);

        // Pick stores the held item in the chosen slot, here index 1, and empties the hand.
        Frames(player, 1, Input(pckp: true));
        Assert.Same(rock, Scene.Module(player).CatchItemList[1]);
        Assert.Null(player.grasps[0]);
        Assert.False(player.CanIPickThisUp(rock));
        player.Grab(rock, 0);
        // The stored rock is not pickable. A forced grab is undone even with up held, unlike the
        // single-tentacle case.
        Frames(player, 1, Input(y: 1));
        Assert.Null(player.grasps[0]);

        // Jump leaves storage mode, and the item stays in its slot.
        Frames(player, 1, Input(jmp: true));
        Assert.False(Scene.Module(player).isinStorageMode);
        Assert.Same(rock, Scene.Module(player).CatchItemList[1]);
    }

    [Fact]
    public void PickOnAStoredSlotHandsTheItemBackToTheFirstFreeHand()
    {
        Player player = Mutant(3);
        Plugin.option.AllTentaclesCheckBox.Value = true;
        Spear spear = (Spear)player.room.AddItem(AbstractPhysicalObject.AbstractObjectType.Spear, player.firstChunk.pos);
        player.Grab(spear, 0);
        Frames(player, 20, Input(y: 1, pckp: true));
        Frames(player, 1);
        // No direction was pressed, so the spear goes to slot 0.
        Frames(player, 1, Input(pckp: true));
        Assert.Same(spear, Scene.Module(player).CatchItemList[0]);
        Assert.Null(player.grasps[0]);

        Frames(player, 1);
        // Pick on that occupied slot returns the spear to hand 0, the first free one. Hand 1 stays
        // empty.
        Frames(player, 1, Input(pckp: true));
        Assert.Null(Scene.Module(player).CatchItemList[0]);
        Assert.Same(spear, player.grasps[0].grabbed);
        Assert.Null(player.grasps[1]);
    }

    [Theory]
    [InlineData(3, true)]
    [InlineData(2, false)]
    public void AJumpInTheAirAnchorsATentacleAndTheNextLetsGo(int legs, bool walks)
    {
        // The player is placed under a solid row of tiles at tile y 16, spanning the full room
        // width, which gives the tentacles terrain to anchor on.
        Player player = Mutant(legs, new Vector2(300f, 250f));
        for (int x = 0; x < player.room.Width; x++)
        {
            player.room.GetTile(x, 16).Terrain = Room.Tile.TerrainType.Solid;
        }
        player.gravity = 0f;
        // Gravity is off for five frames, so the player hovers and no leg reset is in progress
        // when the jump comes.
        Frames(player, 5);
        Assert.False(Scene.Module(player).ResetingLeg);
        player.gravity = 0.9f;
        Frames(player, 1, Input(jmp: true));
        // Three tentacles enter walking mode on the jump. Two tentacles do not, so that case ends
        // here.
        Assert.Equal(walks, Scene.Module(player).isinWalkingMode);
        if (!walks) return;

        Frames(player, 100);
        // After 100 frames tentacle index 2 is anchored in a solid tile. Its point sits exactly on
        // the anchor, 50 to 180 px from the body, and exactly one terrain-grab sound has played.
        Vector2 anchor = Scene.Module(player).TubeLegCatchPos[2];
        Assert.True(player.room.GetTile(anchor).IsSolid());
        Assert.Equal(anchor, Scene.Module(player).PointList[2, 7, 0]);
        Assert.InRange((player.firstChunk.pos - anchor).magnitude, 50f, 180f);
        Assert.Equal(1, player.room.soundsPlayed.Count(s => s == SoundID.Daddy_And_Bro_Tentacle_Grab_Terrain));

        float velY = 0f;
        // The hook records the vertical velocity mid-frame. The second jump must end the frame at
        // that value, minus one step of gravity, plus 10. The same jump also clears the anchor to
        // zero and leaves walking mode.
        player.onUpdate = p => velY = p.firstChunk.vel.y;
        Frames(player, 1, Input(jmp: true));
        Assert.False(Scene.Module(player).isinWalkingMode);
        Assert.Equal(Vector2.zero, Scene.Module(player).TubeLegCatchPos[2]);
        Assert.Equal(velY - player.gravity + 10f, player.firstChunk.vel.y, 3);
    }

    /// <summary>
    /// The columns are target type, whether it is killed first, and the type of the creature
    /// expected last in the update list. A dead lizard comes back as a GreenLizard at full health.
    /// A live lizard yields a BrotherLongLegs, and each long-legs type yields the next: Brother →
    /// Daddy → Terror.
    /// </summary>
    [Theory]
    [InlineData("GreenLizard", true, "GreenLizard")]
    [InlineData("GreenLizard", false, "BrotherLongLegs")]
    [InlineData("BrotherLongLegs", false, "DaddyLongLegs")]
    [InlineData("DaddyLongLegs", false, "TerrorLongLegs")]
    public void ATentacleSpearRevivesOrTransformsACreature(string type, bool dead, string result)
    {
        Player player = Mutant(4, new Vector2(100f, 30f));
        Creature creature = player.room.AddCreature(new CreatureTemplate.Type(type), new Vector2(700f, 30f));
        if (dead) creature.Die();
        Spear spear = (Spear)player.room.AddItem(AbstractPhysicalObject.AbstractObjectType.Spear, player.firstChunk.pos);
        player.Grab(spear, 0);
        // Twenty frames of pick alone do not mark the spear. The 21st frame makes it the revive
        // spear.
        Frames(player, 20, Input(pckp: true));
        Assert.Null(Scene.Module(player).ReviveSpear);
        Frames(player, 1, Input(pckp: true));
        Assert.Same(spear, Scene.Module(player).ReviveSpear);

        player.ThrowObject(0, false);
        spear.ChangeMode(Weapon.Mode.StuckInCreature);
        spear.stuckInObject = creature;
        // The spear stuck in the creature takes 160 frames (5 s). By frame 159 the creature is
        // locked in as the target and the player is stunned.
        Frames(player, 159);
        Assert.Same(creature, Scene.Module(player).RevivingCreature);
        Assert.True(player.stun > 0);
        // On frame 160 the spear is deleted and the slot cleared. A tentacle is marked broken, and
        // there is one explosion with two spear fragments.
        Frames(player, 1);
        Assert.True(spear.slatedForDeletetion);
        Assert.Null(Scene.Module(player).ReviveSpear);
        Assert.True(Scene.Module(player).legisbreak);
        Assert.Single(player.room.updateList.OfType<Explosion>());
        Assert.Equal(2, player.room.updateList.OfType<ExplosiveSpear.SpearFragment>().Count());
        Creature made = player.room.updateList.OfType<Creature>().Last();
        Assert.Equal(result, made.Template.type.value);
        Assert.Equal(!dead, creature.dead);
        if (dead) Assert.Equal(1f, ((HealthState)creature.State).health);
        // A long-legs source is removed once it is transformed. A lizard stays in the room.
        Assert.Equal(type.EndsWith("LongLegs"), creature.slatedForDeletetion);
    }

    [Theory]
    [InlineData("Tentacle automatic feeding", false, true)]
    [InlineData("Press the pick button to feed", false, false)]
    [InlineData("Press the pick button to feed", true, true)]
    [InlineData("Not feeding", true, false)]
    public void TentaclesSeekAndEatFoodByTheFeedingOption(string feeding, bool pick, bool eats)
    {
        Player player = Mutant(3);
        Plugin.option.autoSearchFoodCheckBox.Value = feeding;
        // The fruit is placed 70 px to the right of the player.
        PhysicalObject fruit = player.room.AddItem(AbstractPhysicalObject.AbstractObjectType.DangleFruit, player.firstChunk.pos + new Vector2(70f, 0f));
        bool caught = false;
        for (int i = 0; i < 120; i++)
        {
            Frames(player, 1, Input(pckp: pick));
            // Catching is accumulated over frames, because an eaten fruit leaves the slot list by
            // the end.
            caught |= Scene.Module(player).CatchItemList.Contains(fruit);
        }
        // Automatic feeding eats without pick. Press-to-feed eats only while pick is held. "Not
        // feeding" never eats, even with pick held. Each meal deletes the fruit, adds one food,
        // and plays the eating sound.
        Assert.Equal(eats, caught);
        Assert.Equal(eats, fruit.slatedForDeletetion);
        Assert.Equal(eats ? 1 : 0, player.CurrentFood);
        Assert.Equal(eats, player.room.soundsPlayed.Contains(SoundID.Slugcat_Eat_Meat_A));
        Assert.DoesNotContain(fruit, Scene.Module(player).CatchItemList);
    }

    /// <summary>
    /// The columns are control level, fast kill, forced traction, frames run, eggs expected, and
    /// whether the lizard ends up past 135 px. Restricted without fast kill lays no egg in 96
    /// frames and one egg on frame 97. Fast kill reaches two eggs by frame 97. Deterred and
    /// "unattacked" never stab.
    /// </summary>
    [Theory]
    [InlineData("Restricted", false, true, 96, 0, true)]
    [InlineData("Restricted", false, true, 97, 1, true)]
    [InlineData("Restricted", true, false, 97, 2, false)]
    [InlineData("Massacred", true, true, 97, 2, true)]
    [InlineData("Deterred", true, true, 97, 0, false)]
    [InlineData("unattacked", true, true, 97, 0, false)]
    public void TentaclesStabCreaturesAndLayEggsByTheControlLevel(string level, bool fastkill, bool traction, int frames, int eggs, bool pulled)
    {
        Player player = Mutant(3);
        Plugin.option.ControllevelSlider.Value = level;
        Plugin.option.fastKillCheckBox.Value = fastkill;
        Plugin.option.forcedTractionCheckBox.Value = traction;
        // The lizard starts 120 px away, so ending up past 135 px means it was moved away.
        Creature lizard = player.room.AddCreature(CreatureTemplate.Type.GreenLizard, player.firstChunk.pos + new Vector2(120f, 0f));
        Frames(player, frames);
        // Each egg stands for one stab. Each stab plays one stick sound, removes one meat and 0.1
        // health, and tags the player as killer. With 2 eggs, meat is 3 − 2 = 1 and health is 1 −
        // 0.2 = 0.8.
        Assert.Equal(eggs, player.room.abstractRoom.entities.OfType<EggBugEgg.AbstractBugEgg>().Count());
        Assert.Equal(eggs, player.room.soundsPlayed.Count(s => s == SoundID.Spear_Stick_In_Creature));
        Assert.Equal(3 - eggs, lizard.State.meatLeft);
        Assert.Equal(1f - 0.1f * eggs, ((HealthState)lizard.State).health, 4);
        Assert.Equal(eggs > 0 ? player.abstractCreature : null, lizard.killTag);
        float distance = (lizard.firstChunk.pos - player.firstChunk.pos).magnitude;
        Assert.Equal(pulled, distance > 135f);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ATentacleGunFiresAtCreaturesItSenses(bool autogun)
    {
        Player player = Mutant(3, new Vector2(100f, 30f));
        Plugin.option.gunCheckBox.Value = autogun;
        // The lizard floats at 400, 330 with no gravity, above and to the right of the player.
        Creature lizard = player.room.AddCreature(CreatureTemplate.Type.GreenLizard, new Vector2(400f, 330f));
        lizard.gravity = 0f;
        JokeRifle rifle = (JokeRifle)player.room.AddItem(MoreSlugcats.MoreSlugcatsEnums.AbstractObjectType.JokeRifle, player.firstChunk.pos);
        rifle.abstractRifle.setCurrentAmmo(3);
        player.Grab(rifle, 0);
        Frames(player, 20, Input(y: 1, pckp: true));
        // The rifle, loaded with 3 rounds, is stored in the first tentacle's slot.
        Assert.Same(rifle, Scene.Module(player).CatchItemList[0]);

        Frames(player, 1);
        // With the gun option on, the first frame after storing fires one round aimed upward. All
        // three rounds are gone within 60 more frames, and the lizard is still alive.
        Assert.Equal(autogun ? 2 : 3, rifle.abstractRifle.currentAmmo());
        Assert.Equal(autogun ? 1 : 0, rifle.timesUsed);
        Assert.Equal(autogun, rifle.aimDir.y > 0.5f);

        Frames(player, 60);
        Assert.Equal(autogun ? 0 : 3, rifle.abstractRifle.currentAmmo());
        Assert.Equal(autogun ? 3 : 0, rifle.timesUsed);
        Assert.False(lizard.dead);

        // Whatever the gun option, sensing marks the lizard: a ripple at its position, plus
        // bubbles.
        Frames(player, 300);
        Assert.Contains(player.room.updateList.OfType<PlayerRipple>(), r => (r.pos - lizard.firstChunk.pos).magnitude < 1f);
        Assert.NotEmpty(player.room.updateList.OfType<PlayerBubble>());
    }

    [Fact]
    public void SensingSkipsACreatureWhoseAIHasNoFriendTracker()
    {
        Player player = Mutant(3, new Vector2(100f, 30f));
        // Deterred keeps the tentacles from stabbing, so only sensing acts here.
        Plugin.option.ControllevelSlider.Value = "Deterred";
        Creature untracked = player.room.AddCreature(CreatureTemplate.Type.GreenLizard, new Vector2(400f, 330f));
        // This AI has no friend tracker. The other lizard gets one.
        untracked.abstractCreature.abstractAI = new AbstractCreatureAI { RealAI = new ArtificialIntelligence() };
        Creature tracked = player.room.AddCreature(CreatureTemplate.Type.GreenLizard, new Vector2(100f, 330f));
        tracked.abstractCreature.abstractAI = new AbstractCreatureAI { RealAI = new ArtificialIntelligence { friendTracker = new FriendTracker() } };
        untracked.gravity = tracked.gravity = 0f;
        Frames(player, 300);
        Assert.Contains(player.room.updateList.OfType<PlayerRipple>(), r => (r.pos - tracked.firstChunk.pos).magnitude < 1f);
        Assert.DoesNotContain(player.room.updateList.OfType<PlayerRipple>(), r => (r.pos - untracked.firstChunk.pos).magnitude < 1f);
    }

    [Theory]
    [InlineData(1, 2, true)]
    [InlineData(2, 2, false)]
    [InlineData(0, 0, false)]
    public void WithTooFewTentaclesForTheCostDeathIsReal(int legs, int cost, bool dies)
    {
        Player player = Mutant(legs);
        Plugin.option.ReviveNumberSlider.Value = cost;
        Frames(player, 1);
        // Die is called twice. The tentacle count must still drop by the cost only once, and at
        // most one revival may start.
        player.Die();
        player.Die();
        Assert.Equal(dies, player.dead);
        Assert.Equal(!dies, Scene.Module(player).Reviving);
        Frames(player, 288);
        Assert.Equal(dies, player.dead);
        // Worked cases: 1 tentacle with cost 2 is a real death and keeps 1. Two tentacles with
        // cost 2 revive and end with 0. Zero with cost 0 revives and keeps 0.
        Assert.Equal(dies ? legs : legs - cost, Scene.Record(player).Legnumber);
    }

    [Fact]
    public void AnotherSlugcatIsLeftAlone()
    {
        Player mutant = Mutant(3);
        // A White slugcat gets neither module, so every Mutant change must skip it.
        Player other = mutant.room.AddPlayer(mutant.firstChunk.pos + new Vector2(100f, 0f), SlugcatStats.Name.White);
        Assert.False(PlayerModuleManager.PlayerModules.TryGetValue(other, out _));
        DartMaggot dart = (DartMaggot)other.room.AddItem(AbstractPhysicalObject.AbstractObjectType.DartMaggot, other.firstChunk.pos);
        dart.stuckInChunk = other.firstChunk;
        Frames(mutant, 120);
        Assert.False(PlayerLonglegs.LongLegModule.ContainsKey(other));
        Assert.Equal(1f, other.slugcatStats.runspeedFac);
        Assert.Equal(4, other.slugcatStats.foodToHibernate);
        // Its dart counts up by one per frame to 120, the plain behaviour.
        Assert.Equal(120, dart.sleepCounter);
        Assert.Equal(1f, other.playerState.health);
        Assert.Equal(3, other.State.meatLeft);

        PhysicalObject rock = other.room.AddItem(AbstractPhysicalObject.AbstractObjectType.Rock, other.firstChunk.pos);
        other.Grab(rock, 0);
        other.ThrowObject(0, false);
        // A plain throw keeps the unmodified velocity of (10, 1) and causes no stun. Electric
        // damage does not kill this slugcat, and Die kills it with no revival.
        Assert.Equal(new Vector2(10f, 1f), rock.firstChunk.vel);
        Assert.Equal(0, other.stun);
        other.Violence(null, null, other.firstChunk, null, Creature.DamageType.Electric, 0.1f, 0f);
        Assert.False(other.dead);
        other.Die();
        Assert.True(other.dead);
        Assert.False(mutant.dead);
    }

    [Fact]
    public void AMissingSaveRecordIsCreatedOnceFromTheInitialCount()
    {
        Player player = Mutant(3);
        Plugin.option.Initialnumberoftentacles.Value = 2;
        // Removing the record's key forces it to be recreated on the next frame.
        Scene.Save(player).data.Remove("mutant0");
        Frames(player, 1);
        MutantSaveData record = Scene.Record(player);
        // The new record takes the initial tentacle count of 2, giving 12 food to hibernate.
        Assert.Equal(2, record.Legnumber);
        Assert.Equal(12, player.slugcatStats.foodToHibernate);

        // The record is created once. Later frames reuse the same object, so writing its count to
        // 1 changes hibernation food to 8.
        record.Legnumber = 1;
        Frames(player, 1);
        Assert.Same(record, Scene.Record(player));
        Assert.Equal(8, player.slugcatStats.foodToHibernate);
    }
}
