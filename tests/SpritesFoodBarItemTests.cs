/*
 * Sprites, the Reds illness effect, the tail, the food bar with its HUD and menus, the DeadHead
 * item and the ribbon's aim, each driven from the stand-in host: the room camera initiating and
 * drawing sprites, game frames, the HUD, the select and sleep screens, and Fisobs' parse and realize.
 */
using System.Linq;
using Fisobs.Core;
using HunterExpansion.CustomDream;
using HunterExpansion.CustomEffects;
using Menu;
using Mutant;
using Mutant.DisillusionPlayer;
using RWCustom;
using SlugBase.SaveData;
using UnityEngine;
using Xunit;

/// <summary>
/// Like the start tests, this class runs in the "Host" collection so that its shared game and
/// option state is not touched in parallel.
/// </summary>
[Collection("Host")]
public class SpritesFoodBarItemTests
{
    /// <summary>
    /// The leaser is looked up by the object it draws. First throws if the camera holds no leaser
    /// for that object.
    /// </summary>
    private static RoomCamera.SpriteLeaser Leaser(RoomCamera camera, object drawable) => camera.spriteLeasers.First(l => l.drawableObject == drawable);

    /// <summary>
    /// A player's sprites belong to its graphics module on the first camera.
    /// </summary>
    private static RoomCamera.SpriteLeaser Leaser(Player player) => Leaser(player.room.game.cameras[0], player.graphicsModule);

    /// <summary>
    /// Only the red, green and blue channels are compared, each to 3 decimal places, so alpha is
    /// ignored.
    /// </summary>
    private static void AssertColor(float r, float g, float b, Color color)
    {
        Assert.Equal(r, color.r, 3);
        Assert.Equal(g, color.g, 3);
        Assert.Equal(b, color.b, 3);
    }

    /// <summary>The tier colour of food pip i for a survival limit, as the food bar's table gives it.</summary>
    private static float[] Tier(int i, int limit)
    {
        // Pips 0 to 7 are always white. Each later band (8–11, 12–15, 16–19, 20 and up) takes its
        // colour only when the limit reaches the band's start and is grey otherwise. For example,
        // Tier(14, 16) gives (1, 0.45, 0.45) and Tier(21, 16) gives grey.
        if (i < 8) return [1f, 1f, 1f];
        if (i < 12 && limit >= 8) return [1f, 0.68f, 0.68f];
        if (i >= 12 && i < 16 && limit >= 12) return [1f, 0.45f, 0.45f];
        if (i >= 16 && i < 20 && limit >= 16) return [0.68f, 0.2f, 0.2f];
        if (i >= 20 && limit >= 20) return [0.47f, 0f, 0f];
        return [0.2f, 0.2f, 0.2f];
    }

    private static AbstractPhysicalObject ParseDeadHead(Room room, string data, int? unlock = null)
    {
        // The entity gets a fresh ID and sits at (200, 100) in the room. The data string is passed
        // through unchanged as the item's custom save data.
        EntitySaveData save = new EntitySaveData(DeadHeadFisob.DeadHead, room.game.GetNewID(), room.GetWorldCoordinate(new Vector2(200f, 100f)), data);
        // A null unlock passes no sandbox unlock. Any number is wrapped in a SandboxUnlock with
        // that value.
        return Content.Parse(room.world, save, unlock is int u ? new Fisobs.Sandbox.SandboxUnlock(u) : null);
    }

    private static DeadHead RealizeDeadHead(Room room, string data)
    {
        AbstractPhysicalObject apo = ParseDeadHead(room, data);
        // The abstract object is added to the room before it is realized, and the cast expects the
        // result to be a DeadHead.
        room.abstractRoom.AddEntity(apo);
        apo.RealizeInRoom();
        return (DeadHead)apo.realizedObject;
    }

    [Fact]
    public void SpritesLoadInitiateGoIntoTheirLayersAndFollowTheTentacles()
    {
        string[] atlases = { "Longhand", "LongPattern", "heart", "Tumor", "TumorPattern", "deadhead", "HugeTumor", "HugeTumorPattern", "Mutant/emptybody", "Mutant/head", "Mutant/headpup", "Mutant/headleft", "Mutant/headright", "Mutant/face", "Mutant/facepup", "Mutant/faceleft", "Mutant/faceright" };
        // Each atlas must already be loaded under the "atlases/" prefix.
        Assert.All(atlases, a => Assert.NotNull(Futile.atlasManager.GetAtlasWithName("atlases/" + a)));

        Player player = Scene.NewPlayer();
        RoomCamera camera = player.room.game.cameras[0];
        var m = Scene.Module(player);
        FSprite[] sprites = Leaser(player).sprites;
        // The tentacle sprites begin at index 16, the same index as whiskersprite, and the test
        // expects 1000 of them after the 16 body sprites.
        Assert.Equal(16, m.whiskersprite);
        Assert.Equal(16 + 10 * 100, sprites.Length);
        Assert.Equal(new[] { "Mutant_TumorPattern", "Mutant_Tumor", "Mutant_HeartPattern", "Mutant_HeartTumor" }, sprites[12..16].Select(s => s.element.name));
        Assert.Equal(new[] { "Mutant_LLArm", "Mutant_LLArm", "Mutant_LLArm", "Mutant_LLArm", "Mutant_LLArm", "Mutant_LLArm", "Mutant_LLHand", "Mutant_LLPoint", "Mutant_HandPattern", "Mutant_PointPattern" }, sprites[16..26].Select(s => s.element.name));
        // The tumour and heart sprites (12 to 15) sit in the Items container, and every tentacle
        // sprite sits in BackgroundShortcuts.
        Assert.All(sprites[12..16], s => Assert.Same(camera.ReturnFContainer("Items"), s.container));
        Assert.All(sprites[16..], s => Assert.Same(camera.ReturnFContainer("BackgroundShortcuts"), s.container));

        // Past the five frames of the tentacles' reset, so they spread out from the head.
        Scene.Run(player.room.game, 12, player);
        Assert.Equal(3, Scene.Record(player).Legnumber);
        // With 3 legs, each segment sprite i of tentacle j, found at startsprite[j] + i, must sit
        // at the midpoint of its two points, shifted into screen space by the camera position.
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < m.LegLong - 1; i++)
            {
                Vector2 expected = Vector2.Lerp(m.PointList[j, i, 1], m.PointList[j, i, 0], 0.5f) - camera.pos;
                FSprite sprite = sprites[m.startsprite[j] + i];
                Assert.True(sprite.isVisible);
                Assert.Equal(expected.x, sprite.x, 3);
                Assert.Equal(expected.y, sprite.y, 3);
            }
        }
        // Every sprite from the fourth tentacle's start onward stays hidden, since only three
        // tentacles have grown.
        Assert.All(sprites[m.startsprite[3]..], s => Assert.False(s.isVisible));
    }

    /// <summary>
    /// Reading the rows: heart level 0 hides the heart and its pattern. Level 1 shows
    /// "Mutant_Heart". Level 2 with head stage 2 shows "Mutant_HeartTumor" with its pattern, swaps
    /// in the huge tumour and hides the head. An empty body uses "EmptyBody", hides sprite 1 and
    /// hides the heart. An empty head hides both the tumour and the head.
    /// </summary>
    [Theory]
    [InlineData(0, 1, false, false, false, false, "Mutant_Tumor", true)]
    [InlineData(1, 1, false, false, true, false, "Mutant_Tumor", true)]
    [InlineData(2, 2, false, false, true, true, "Mutant_HugeTumor", false)]
    [InlineData(2, 1, true, false, false, false, "Mutant_Tumor", true)]
    [InlineData(1, 1, false, true, true, false, null, false)]
    public void HeartTumourAndEmptyBodyShowByLevels(int heartLevel, int headLevel, bool bodyEmpty, bool headEmpty, bool heartShown, bool patternShown, string tumour, bool headShown)
    {
        Player player = Scene.NewPlayer();
        var m = Scene.Module(player);
        // The state is set first, and the single frame that follows redraws the sprites from it.
        Scene.Record(player).HeartLevel = heartLevel;
        m.headLevel = headLevel;
        m.isbodyempty = bodyEmpty;
        m.isheadempty = headEmpty;
        Scene.Run(player.room.game, 1, player);
        FSprite[] sprites = Leaser(player).sprites;

        Assert.Equal(heartShown, sprites[15].isVisible);
        Assert.Equal(patternShown, sprites[14].isVisible);
        if (heartShown) Assert.Equal(heartLevel == 1 ? "Mutant_Heart" : "Mutant_HeartTumor", sprites[15].element.name);
        Assert.Equal(tumour != null, sprites[13].isVisible);
        if (tumour != null) Assert.Equal(tumour, sprites[13].element.name);
        Assert.Equal(headShown, sprites[3].isVisible);
        Assert.Equal(headShown, sprites[9].isVisible);
        // The face element is "Mutant_FaceA0" in every row, including those where the head is
        // hidden.
        Assert.Equal("Mutant_FaceA0", sprites[9].element.name);
        Assert.Equal(bodyEmpty ? "EmptyBody" : "BodyA", sprites[0].element.name);
        Assert.Equal(!bodyEmpty, sprites[1].isVisible);

        // Clearing the empty-head flag brings back the tumour and its pattern on the next frame.
        m.isheadempty = false;
        Scene.Run(player.room.game, 1, player);
        Assert.True(sprites[13].isVisible);
        Assert.True(sprites[12].isVisible);
    }

    [Fact]
    public void HeartBeatsWithItsTimer()
    {
        Player player = Scene.NewPlayer();
        var m = Scene.Module(player);
        Scene.Record(player).HeartLevel = 2;
        FSprite[] sprites = Leaser(player).sprites;
        // Starting the timer at 0 begins one beat.
        m.heartbeatTimer = 0;

        // Traced: after 10 frames the heart and its pattern are at scale 1.10. At frames 30 and 60
        // both read 0.98. By frame 62 the timer has stopped at -1 and the scale is back to 1.
        Scene.Run(player.room.game, 10, player);
        Assert.Equal(1.10f, sprites[15].scale, 3);
        Assert.Equal(1.10f, sprites[14].scale, 3);
        Scene.Run(player.room.game, 20, player);
        Assert.Equal(0.98f, sprites[15].scale, 3);
        Scene.Run(player.room.game, 30, player);
        Assert.Equal(0.98f, sprites[15].scale, 3);
        Scene.Run(player.room.game, 2, player);
        Assert.Equal(-1, m.heartbeatTimer);
        Assert.Equal(1f, sprites[15].scale, 3);
    }

    [Fact]
    public void HeadStageTwoGetsOneRedsIllnessEffectAcrossReinitiation()
    {
        Room room = Scene.NewRoom();
        room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData().Set("mutant0", new MutantSaveData { Legnumber = 3, readyforending = true });
        // The flag is cleared before the player is added, so the later check shows that the add
        // set it.
        PlayerHooks.setRedsIllness = false;
        Player player = room.AddPlayer(new Vector2(300f, 30f));
        Assert.Equal(2, Scene.Module(player).headLevel);
        // Head stage 2 adds exactly one RedsIllnessEffect, tied to this player.
        Assert.Single(room.updateList.OfType<RedsIllnessEffect>());
        Assert.Same(player, room.updateList.OfType<RedsIllnessEffect>().Single().player);
        Assert.True(PlayerHooks.setRedsIllness);

        // Moving the camera rebuilds the sprites (1016 again) but must not add a second effect.
        room.game.cameras[0].MoveCamera(room);
        Assert.Equal(1016, Leaser(player).sprites.Length);
        Assert.Single(room.updateList.OfType<RedsIllnessEffect>());
    }

    /// <summary>Bends the tail against the body by the given degrees and returns the player after one frame.</summary>
    private static Player BentTail(float degrees)
    {
        Player player = Scene.NewPlayer();
        Bend(player, degrees);
        Scene.Run(player.room.game, 1, player);
        return player;
    }

    private static void Bend(Player player, float degrees)
    {
        PlayerGraphics graphics = (PlayerGraphics)player.graphicsModule;
        // On each update, tail point 0 is placed 7 units past the hip along the body's downward
        // axis. Point 1 goes 7 units further along that axis turned by the given degrees.
        player.onUpdate = p =>
        {
            Vector2 down = (p.bodyChunks[1].pos - p.bodyChunks[0].pos).normalized;
            Vector2 bent = Custom.DegToVec(Custom.VecToDeg(down) - degrees);
            graphics.tail[0].pos = p.bodyChunks[1].pos + 7f * down;
            graphics.tail[1].pos = graphics.tail[0].pos + 7f * bent;
        };
    }

    /// <summary>Nothing stays in the stock sprites' container but the player's own sprites: the replaced tail is taken out.</summary>
    private static void AssertOnlyLeasedSpritesDrawn(Player player, params Player[] others)
    {
        // All sprites leased by the listed players are collected. Any Midground child outside that
        // set, such as a leftover stock tail, fails the check.
        var leased = others.Append(player).SelectMany(p => Leaser(p).sprites);
        Assert.All(player.room.game.cameras[0].ReturnFContainer("Midground")._childNodes, n => Assert.Contains(n, leased));
    }

    private static void AssertTailUVs(TriangleMesh mesh, float shift)
    {
        // The mesh has 15 UV vertices. Their y values alternate between 0.25 on even indices and
        // 0.75 on odd ones, all moved by the same shift. The x values run from 0 at vertex 2 to 1
        // at vertex 14.
        Assert.Equal(15, mesh.UVvertices.Length);
        for (int i = 0; i < 15; i++)
        {
            Assert.Equal((i % 2 == 0 ? 0.25f : 0.75f) + shift, mesh.UVvertices[i].y, 3);
        }
        Assert.Equal(0f, mesh.UVvertices[2].x, 3);
        Assert.Equal(1f, mesh.UVvertices[14].x, 3);
    }

    /// <summary>
    /// The shift is the clamped bend divided by 360. For example, 45 gives 0.125, while 135 clamps
    /// to 90 and gives 0.25.
    /// </summary>
    [Theory]
    [InlineData(0f, 0f)]
    [InlineData(45f, 0.125f)]
    [InlineData(135f, 0.25f)]
    [InlineData(-135f, -0.25f)]
    public void TailMeshTextureFollowsTheBendClampedTo90(float bend, float shift)
    {
        Player player = BentTail(bend);
        var m = Scene.Module(player);
        // Sprite 2, the tail slot, is the mod's mesh and not the stock tail sprite.
        Assert.Same(m.tailmesh, Leaser(player).sprites[2]);
        Assert.Equal(Mathf.Clamp(bend, -90f, 90f), m.tailAngle, 2);
        AssertTailUVs(m.tailmesh, shift);
        AssertOnlyLeasedSpritesDrawn(player);
    }

    [Fact]
    public void BradaNorTailDoesTheSameForACallerThatHooksIt()
    {
        // The type is used under its name as it stands. Hook attaches its handlers, and the test
        // checks that they give the same mesh and UV shift as the mod's own tail.
        BradaNor.非对称尾巴外观 tail = new BradaNor.非对称尾巴外观();
        tail.Hook();
        try
        {
            Player player = BentTail(45f);
            Assert.Same(tail.tailmesh, Leaser(player).sprites[2]);
            Assert.Equal(45f, tail.tailAngle, 2);
            AssertTailUVs(tail.tailmesh, 0.125f);
            AssertOnlyLeasedSpritesDrawn(player);

            // A second Mutant joins and bends the other way while the first straightens: each tail keeps its own mesh and bend.
            Player second = player.room.AddPlayer(new Vector2(500f, 30f));
            Bend(second, -45f);
            Bend(player, 0f);
            Scene.Run(player.room.game, 1, player);
            AssertTailUVs((TriangleMesh)Leaser(player).sprites[2], 0f);
            AssertTailUVs((TriangleMesh)Leaser(second).sprites[2], -0.125f);
            AssertOnlyLeasedSpritesDrawn(player, second);
        }
        finally
        {
            // Its handlers are global: take them off again so the rest of the run sees the mod as shipped.
            On.PlayerGraphics.InitiateSpritesHooks.RemoveAll(h => h.Target == tail);
            On.PlayerGraphics.DrawSpritesHooks.RemoveAll(h => h.Target == tail);
            On.PlayerGraphics.UpdateHooks.RemoveAll(h => h.Target == tail);
        }
    }

    /// <summary>
    /// Reading the rows, the starting tentacle count from the options maps to food-to-hibernate as
    /// 0 to 5, 1 to 8, 2 to 12, 3 to 16 and 4 to 20. The same count is written to the new save
    /// record, and maximum food stays 24.
    /// </summary>
    [Theory]
    [InlineData(0, 5)]
    [InlineData(1, 8)]
    [InlineData(2, 12)]
    [InlineData(3, 16)]
    [InlineData(4, 20)]
    public void StorySessionSetsFoodToHibernateFromTheRecord(int legs, int food)
    {
        Scene.Reset();
        Plugin.option.Initialnumberoftentacles.Value = legs;
        RainWorldGame game = new RainWorldGame(Plugin.SlugName, true);
        Assert.Equal(24, game.session.characterStats.maxFood);
        Assert.Equal(food, game.session.characterStats.foodToHibernate);
        game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData().TryGet("mutant0", out MutantSaveData record);
        Assert.Equal(legs, record.Legnumber);
    }

    [Fact]
    public void FoodMeterIs24For5ForTheMutantAndStockForOthers()
    {
        // Maximum and hibernate food are 24 and 5 for the Mutant, while White keeps the stock 7
        // and 4, including inside a game.
        Assert.Equal(new IntVector2(24, 5), SlugcatStats.SlugcatFoodMeter(Plugin.SlugName));
        Assert.Equal(new IntVector2(7, 4), SlugcatStats.SlugcatFoodMeter(SlugcatStats.Name.White));
        Assert.Equal(4, new RainWorldGame(SlugcatStats.Name.White, true).session.characterStats.foodToHibernate);
    }

    [Fact]
    public void SelectMenuContinuePageSetsTheLimitAndTierColours()
    {
        ProcessManager manager = new ProcessManager(new RainWorld());
        // The select menu reads the record from progression data. Here 1 leg gives a limit of 8,
        // so pips 0 to 11 are coloured and pips 12 and up are grey.
        manager.rainWorld.progression.miscProgressionData.GetSlugBaseData().Set("mutant0", new MutantSaveData { Legnumber = 1 });
        SlugcatSelectMenu menu = new SlugcatSelectMenu(manager);
        SlugcatSelectMenu.SlugcatPageContinue page = new SlugcatSelectMenu.SlugcatPageContinue(menu, null, 0, Plugin.SlugName);
        HUD.FoodMeter meter = page.hud.foodMeter;
        Assert.Equal(24, meter.circles.Count);
        Assert.Equal(8, meter.survivalLimit);
        for (int i = 0; i < 24; i++)
        {
            float[] c = Tier(i, 8);
            // Both circles of every pip get a forced colour. The White page at index 1 gets none.
            AssertColor(c[0], c[1], c[2], meter.circles[i].circles[0].forceColor.Value);
            AssertColor(c[0], c[1], c[2], meter.circles[i].circles[1].forceColor.Value);
        }

        SlugcatSelectMenu.SlugcatPageContinue other = new SlugcatSelectMenu.SlugcatPageContinue(menu, null, 1, SlugcatStats.Name.White);
        Assert.Equal(7, other.hud.foodMeter.circles.Count);
        Assert.Equal(4, other.hud.foodMeter.survivalLimit);
        Assert.Null(other.hud.foodMeter.circles[0].circles[0].forceColor);
    }

    [Fact]
    public void ContinuePageShowsTheTentaclesGrownInPlay()
    {
        Player player = Scene.NewPlayer();
        // Three legs plus 20 food grows a fourth tentacle within 97 frames, and the continue page
        // built on the same manager then reads a limit of 20.
        Scene.Record(player).Legnumber = 3;
        player.AddFood(20);
        Scene.Run(player.room.game, 97, player);
        Assert.Equal(4, Scene.Record(player).Legnumber);

        SlugcatSelectMenu menu = new SlugcatSelectMenu(player.room.game.manager);
        HUD.FoodMeter meter = new SlugcatSelectMenu.SlugcatPageContinue(menu, null, 0, Plugin.SlugName).hud.foodMeter;
        Assert.Equal(20, meter.survivalLimit);
        for (int i = 0; i < 24; i++)
        {
            float[] c = Tier(i, 20);
            AssertColor(c[0], c[1], c[2], meter.circles[i].circles[0].forceColor.Value);
        }
    }

    [Fact]
    public void SleepScreenHudGets24PipsWithTierColoursAndEatenPips()
    {
        Player player = Scene.NewPlayer();
        Scene.Run(player.room.game, 1, player);
        // A default 3-leg player sets the shared player1_food to 16 after one frame. The sleep HUD
        // reuses that value as its limit.
        Assert.Equal(16, Plugin.player1_food);
        player.playerState.foodInStomach = 6;
        SleepAndDeathScreen screen = new SleepAndDeathScreen(player.room.game.manager, ProcessManager.ProcessID.SleepScreen);

        HUD.HUD hud = new HUD.HUD(player);
        hud.InitSleepHud(screen, new HUD.Map.MapData(), player.slugcatStats);
        Assert.Equal(24, hud.foodMeter.circles.Count);
        Assert.Equal(16, hud.foodMeter.survivalLimit);
        Assert.NotNull(hud.map);
        Assert.Equal(new Vector2(400f, 0f), hud.foodMeter.pos);
        for (int i = 0; i < 24; i++)
        {
            float[] c = Tier(i, 16);
            AssertColor(c[0], c[1], c[2], hud.foodMeter.circles[i].circles[0].forceColor.Value);
            // With 6 food in the stomach, every pip after index 6 is expected to be marked eaten.
            Assert.Equal(i > 6, hud.foodMeter.circles[i].eaten);
        }

        Player white = Scene.NewPlayer(true, SlugcatStats.Name.White);
        HUD.HUD stock = new HUD.HUD(white);
        // The stock HUD also accepts a null map and keeps 7 uncoloured pips with a limit of 4.
        stock.InitSleepHud(screen, null, white.slugcatStats);
        Assert.Equal(7, stock.foodMeter.circles.Count);
        Assert.Equal(4, stock.foodMeter.survivalLimit);
        Assert.Null(stock.foodMeter.circles[6].circles[0].forceColor);
    }

    [Fact]
    public void DuringPlayPipsAreRecolouredAndTheMeterFollowsTheRequirement()
    {
        Player player = Scene.NewPlayer();
        RainWorldGame game = player.room.game;
        HUD.FoodMeter meter = game.cameras[0].hud.foodMeter;
        player.playerState.foodInStomach = 5;
        // After 6 frames of play, the hibernate requirement, the meter's limit and its eat circles
        // all read 16.
        Scene.Run(game, 6, player);
        Assert.Equal(16, player.slugcatStats.foodToHibernate);
        Assert.Equal(16, meter.survivalLimit);
        Assert.Equal(16, meter.eatCircles);
        for (int i = 0; i < 24; i++)
        {
            float[] c = Tier(i, 16);
            // During play, the sprite colours are checked directly instead of forceColor, on both
            // circles of all 24 pips.
            AssertColor(c[0], c[1], c[2], meter.circles[i].circles[0].sprite.color);
            AssertColor(c[0], c[1], c[2], meter.circles[i].circles[1].sprite.color);
        }

        // The meter starts a 40-frame delay on the frame it counts down; the next frame cuts it to 7.
        player.SubtractFood(2);
        Scene.Run(game, 1, player);
        Assert.Equal(40, meter.eatCircleDelay);
        Scene.Run(game, 1, player);
        Assert.Equal(6, meter.eatCircleDelay);
    }

    [Fact]
    public void OtherSlugcatKeepsStockSpritesAndHud()
    {
        Player player = Scene.NewPlayer(true, SlugcatStats.Name.White);
        Scene.Run(player.room.game, 3, player);
        FSprite[] sprites = Leaser(player).sprites;
        // A White player keeps the 12 stock sprites and a plain tail sprite. It also keeps the
        // stock face, no illness effect and a 7-pip meter in grey.
        Assert.Equal(12, sprites.Length);
        Assert.IsNotType<TriangleMesh>(sprites[2]);
        Assert.Equal("FaceA0", sprites[9].element.name);
        Assert.Empty(player.room.updateList.OfType<RedsIllnessEffect>());
        HUD.FoodMeter meter = player.room.game.cameras[0].hud.foodMeter;
        Assert.Equal(7, meter.circles.Count);
        Assert.Equal(Color.gray.r, meter.circles[5].circles[0].sprite.color.r, 3);
    }

    /// <summary>
    /// Rows: four ';'-separated numbers are read as hue, saturation, scaleX and scaleY. Too few
    /// numbers, or text with no numbers, gives 0, 1, 1, 1. With unlock 250 the hue becomes 0.25 and
    /// the rest are kept. With unlock 0 the hue becomes 0 and the scales become 1.4 and 1.6.
    /// </summary>
    [Theory]
    [InlineData("0.3;0.7;1.2;1.4", null, 0.3f, 0.7f, 1.2f, 1.4f)]
    [InlineData("0.3;0.7", null, 0f, 1f, 1f, 1f)]
    [InlineData("DeadHeadAbstract", null, 0f, 1f, 1f, 1f)]
    [InlineData("0.3;0.7;1.2;1.4", 250, 0.25f, 0.7f, 1.2f, 1.4f)]
    [InlineData("0.3;0.7;1.2;1.4", 0, 0f, 0.7f, 1.4f, 1.6f)]
    public void DeadHeadParsesSaveDataAndSandboxUnlock(string data, int? unlock, float hue, float saturation, float scaleX, float scaleY)
    {
        Room room = Scene.NewRoom();
        DeadHeadAbstract head = Assert.IsType<DeadHeadAbstract>(ParseDeadHead(room, data, unlock));
        Assert.Equal(hue, head.hue, 3);
        Assert.Equal(saturation, head.saturation, 3);
        Assert.Equal(scaleX, head.scaleX, 3);
        Assert.Equal(scaleY, head.scaleY, 3);
    }

    [Fact]
    public void ASavedDeadHeadKeepsItsColourAndSize()
    {
        Room room = Scene.NewRoom();
        DeadHeadAbstract saved = new DeadHeadAbstract(room.world, room.GetWorldCoordinate(new Vector2(200f, 100f)), room.game.GetNewID()) { hue = 0.3f, saturation = 0.7f, scaleX = 1.2f, scaleY = 1.4f };
        // The saved string is split on "<oA>", and its field at index 3 is fed back through the
        // parser, so a round trip keeps all four values.
        DeadHeadAbstract head = (DeadHeadAbstract)ParseDeadHead(room, saved.ToString().Split("<oA>")[3]);
        Assert.Equal(0.3f, head.hue, 3);
        Assert.Equal(0.7f, head.saturation, 3);
        Assert.Equal(1.2f, head.scaleX, 3);
        Assert.Equal(1.4f, head.scaleY, 3);
    }

    [Fact]
    public void DeadHeadIsEatenInFiveBitesWithItsSpritePerBiteAndItsIconColour()
    {
        Player player = Scene.NewPlayer();
        Room room = player.room;
        RoomCamera camera = room.game.cameras[0];
        Scene.Run(room.game, 6, player);
        DeadHead head = RealizeDeadHead(room, "0.25;0.5;1;1");
        // The item takes 5 bites and is worth 3 food points.
        Assert.Equal(5, head.BitesLeft);
        Assert.Equal(3, head.FoodPoints);
        Assert.True(head.Edible);
        FSprite sprite = Leaser(camera, head).sprites[0];
        Assert.Same(camera.ReturnFContainer("Items"), sprite.container);

        player.Grab(head, 0);
        // Before each of the first four bites the sprite shows "DeadHead" plus the bite index, and
        // no food is gained.
        for (int bite = 0; bite < 4; bite++)
        {
            camera.DrawUpdate(0.5f, 1f);
            Assert.Equal("DeadHead" + bite, sprite.element.name);
            ((IPlayerEdible)head).BitByPlayer(player.grasps[0], false);
            Assert.Equal(0, player.CurrentFood);
        }
        camera.DrawUpdate(0.5f, 1f);
        Assert.Equal("DeadHead4", sprite.element.name);
        ((IPlayerEdible)head).BitByPlayer(player.grasps[0], false);
        Assert.Equal(3, player.CurrentFood);
        Assert.True(head.slatedForDeletetion);
        Assert.Null(player.grasps[0]);
        Assert.Contains(SoundID.Slugcat_Eat_Dangle_Fruit, room.soundsPlayed);
        camera.DrawUpdate(0.5f, 1f);
        Assert.DoesNotContain(camera.spriteLeasers, l => l.drawableObject == head);

        Icon icon = Content.fisobs[DeadHeadFisob.DeadHead].Icon;
        Assert.Equal("icon_DeadHead", Futile.atlasManager.GetElementWithName(icon.SpriteName(0)).name);
        // The icon colour uses the item's hue of 0.25 with a saturation of 0.65 and a lightness of
        // 0.4, not the saved saturation of 0.5.
        Color expected = Custom.HSL2RGB(0.25f, 0.65f, 0.4f);
        AssertColor(expected.r, expected.g, expected.b, icon.SpriteColor(icon.Data(head.abstractPhysicalObject)));
    }

    /// <summary>
    /// The fish targets the head only when the head is fully submerged, the fish is alive and no
    /// creature holds the head. A submersion of 0.4 is not enough.
    /// </summary>
    [Theory]
    [InlineData(1f, false, false, true)]
    [InlineData(0.4f, false, false, false)]
    [InlineData(1f, true, false, false)]
    [InlineData(1f, false, true, false)]
    public void JetFishGoesForTheHeadInWater(float submersion, bool fishDead, bool held, bool goes)
    {
        Room room = Scene.NewRoom();
        JetFish fish = (JetFish)room.AddCreature(CreatureTemplate.Type.JetFish, new Vector2(400f, 100f));
        fish.dead = fishDead;
        DeadHead head = RealizeDeadHead(room, "0.25;0.5;1;1");
        head.Submersion = submersion;
        if (held) room.AddCreature(CreatureTemplate.Type.GreenLizard, new Vector2(100f, 100f)).Grab(head, 0);
        Scene.Run(room.game, 20);
        Assert.Equal(goes ? head : null, fish.AI.goToFood);
    }

    [Fact]
    public void RibbonAimLiesOutFromTheChunkThenExtendsTheLine()
    {
        Room room = Scene.NewRoom(false, "SU_A01", SlugcatStats.Name.White);
        Player owner = room.AddPlayer(new Vector2(300f, 100f));
        owner.bodyChunks[0].pos = new Vector2(100f, 100f);
        owner.bodyChunks[1].pos = new Vector2(83f, 100f);
        // The body is level, with chunk 0 at (100, 100) and chunk 1 at (83, 100).
        Disillusion_Ribbon ribbon = new Disillusion_Ribbon(owner, 0, Vector2.zero, 90f, 4, 5f, 0.5f);

        // The first two aim points lie 7 and 10 units below chunk 0.
        Assert.Equal(new Vector2(100f, 93f), ribbon.aim(0));
        Assert.Equal(new Vector2(100f, 90f), ribbon.aim(1));
        ribbon.RibbonPointList[0, 0] = ribbon.aim(0);
        ribbon.RibbonPointList[1, 0] = ribbon.aim(1);
        // From the third point on, the aim extends the line through the two previous points by 5
        // units. From (100, 93) to (100, 90) it gives (100, 85). After a turn to (104, 87), the
        // step (4, -3) normalized and times 5 gives (108, 84).
        Assert.Equal(new Vector2(100f, 85f), ribbon.aim(2));
        ribbon.RibbonPointList[2, 0] = new Vector2(104f, 87f);
        Assert.Equal(new Vector2(108f, 84f), ribbon.aim(3));
    }
}
