/*
 * Adds the Mutant slugcat's extra body sprites by hooking the player graphics calls. Atlases load
 * once at mod init. InitiateSprites grows the sprite array and fills the new slots, AddToContainer
 * moves those slots into room layers, and DrawSprites positions, colors, shows or hides them every
 * frame. The three per-player hooks share one PlayerModule per player. Its whiskersprite field
 * marks where the added slots begin, and its point list, head, heart and body flags decide what is
 * drawn, so InitSprite must run before the sprites are placed or drawn.
 */
using System;
using RWCustom;
using UnityEngine;
using HunterExpansion.CustomEffects;
using HunterExpansion.CustomDream;

namespace Mutant.Mutant_Player
{
    public class Mutant_DrawSprites
    {
        /// <summary>
        /// Holds only the last atlas loaded in Mutant_SpriteInit, because each LoadAtlas call
        /// reassigns it. The sprites below find their elements by name through Futile.atlasManager,
        /// not through this field.
        /// </summary>
        private static FAtlas atlas;
        /// <summary>
        /// Each hook calls the original game method first and then does Mutant-specific work, so
        /// the game's own sprites already exist and are updated when this code runs.
        /// </summary>
        public static void Hook()
        {
            On.RainWorld.OnModsInit += Mutant_SpriteInit;
            On.PlayerGraphics.AddToContainer += AddSprites;
            On.PlayerGraphics.InitiateSprites += InitSprite;
            On.PlayerGraphics.DrawSprites += DrawSprites;
        }
        private static void Mutant_SpriteInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig(self);
            // These loads must finish before InitSprite or DrawSprites ask for elements such as
            // Mutant_Tumor, EmptyBody or the Mutant_-prefixed face names by name.
            atlas = Futile.atlasManager.LoadAtlas("atlases/Longhand");
            atlas = Futile.atlasManager.LoadAtlas("atlases/LongPattern");
            atlas = Futile.atlasManager.LoadAtlas("atlases/heart");
            atlas = Futile.atlasManager.LoadAtlas("atlases/Tumor");
            atlas = Futile.atlasManager.LoadAtlas("atlases/TumorPattern");
            atlas = Futile.atlasManager.LoadAtlas("atlases/deadhead");
            atlas = Futile.atlasManager.LoadAtlas("atlases/HugeTumor");
            atlas = Futile.atlasManager.LoadAtlas("atlases/HugeTumorPattern");
            atlas = Futile.atlasManager.LoadAtlas("atlases/Mutant/emptybody");
            atlas = Futile.atlasManager.LoadAtlas("atlases/Mutant/head");
            atlas = Futile.atlasManager.LoadAtlas("atlases/Mutant/headpup");
            atlas = Futile.atlasManager.LoadAtlas("atlases/Mutant/headleft");
            atlas = Futile.atlasManager.LoadAtlas("atlases/Mutant/headright");
            atlas = Futile.atlasManager.LoadAtlas("atlases/Mutant/face");
            atlas = Futile.atlasManager.LoadAtlas("atlases/Mutant/facepup");
            atlas = Futile.atlasManager.LoadAtlas("atlases/Mutant/faceleft");
            atlas = Futile.atlasManager.LoadAtlas("atlases/Mutant/faceright");
        }
        private static void AddSprites(On.PlayerGraphics.orig_AddToContainer orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
        {
            orig(self, sLeaser, rCam, newContainer);
            // Only the slugcat whose stats name is exactly "Mutant" is changed; every other player
            // keeps the game's layering.
            if (self.player.slugcatStats.name.value == "Mutant")
            {
                PlayerModuleManager.PlayerModule playerModule;
                // The TryGetValue result is not checked, so this needs a module to already exist
                // for the player.
                PlayerModuleManager.PlayerModules.TryGetValue(self.player, out playerModule);
                Custom.LogWarning("has Add sprite");

                FContainer midcontainer = rCam.ReturnFContainer("BackgroundShortcuts");
                FContainer frontcontainer = rCam.ReturnFContainer("Items");
                // Skips the work when whiskersprite is zero or points past the current array, for
                // example when the game adds sprites to containers before InitSprite has resized
                // the array.
                bool issprite = playerModule.whiskersprite > 0 && playerModule.whiskersprite < sLeaser.sprites.Length;
                if (issprite)
                {
                    // The four slots just below whiskersprite (heart, heart pattern, tumor, tumor
                    // pattern) all go to the Items layer.
                    frontcontainer.AddChild(sLeaser.sprites[playerModule.whiskersprite - 1]);
                    frontcontainer.AddChild(sLeaser.sprites[playerModule.whiskersprite - 2]);
                    frontcontainer.AddChild(sLeaser.sprites[playerModule.whiskersprite - 3]);
                    frontcontainer.AddChild(sLeaser.sprites[playerModule.whiskersprite - 4]);
                    // Every tentacle slot goes to the BackgroundShortcuts layer: 100 blocks of
                    // LegLong + 2 sprites. With LegLong 20 that is 2200 sprites, from
                    // whiskersprite through whiskersprite + 2199.
                    for (int i = 0; i < (playerModule.LegLong + 2) * 100; i++)
                    {
                        midcontainer.AddChild(sLeaser.sprites[playerModule.whiskersprite + i]);
                    }
                }
            }
        }
        private static void InitSprite(On.PlayerGraphics.orig_InitiateSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            orig(self, sLeaser, rCam);
            // Does nothing when the owner has no room, so no Mutant slots are added to that
            // leaser.
            if (self.player.slugcatStats.name.value == "Mutant" && self.owner.room != null)
            {
                PlayerModuleManager.PlayerModule playerModule;
                PlayerModuleManager.PlayerModules.TryGetValue(self.player, out playerModule);
                Custom.LogWarning("has Init sprite");
                // The four single sprites take the old length through old length + 3, which is
                // whiskersprite - 4 to whiskersprite - 1. Tentacle blocks start at whiskersprite.
                // Example: 12 original sprites gives whiskersprite 16 and single sprites at 12 to
                // 15.
                playerModule.whiskersprite = sLeaser.sprites.Length + 4;

                // Grows the array by 4 + (LegLong + 2) * 100. With 12 sprites and LegLong 20 the
                // new length is 16 + 2200 = 2216. Room for 100 tentacles is set aside even though
                // DrawSprites draws at most tentaclenumber of them.
                Array.Resize(ref sLeaser.sprites, playerModule.whiskersprite + (playerModule.LegLong + 2) * 100);
                playerModule.ResetingLeg = true;
                // whiskersprite - 1 holds the heart and whiskersprite - 2 its pattern. DrawSprites
                // later swaps the heart element between Mutant_Heart and Mutant_HeartTumor by
                // heart level.
                sLeaser.sprites[playerModule.whiskersprite - 1] = new FSprite("Mutant_HeartTumor", true);
                sLeaser.sprites[playerModule.whiskersprite - 1]._isOnStage = true;
                sLeaser.sprites[playerModule.whiskersprite - 2] = new FSprite("Mutant_HeartPattern", true);
                sLeaser.sprites[playerModule.whiskersprite - 2]._isOnStage = true;
                // headLevel 2 picks the huge tumor pair. DrawSprites makes the same choice every
                // frame, so a later headLevel change also updates these elements.
                if (playerModule.headLevel == 2)
                {
                    sLeaser.sprites[playerModule.whiskersprite - 3] = new FSprite("Mutant_HugeTumor", true);
                    sLeaser.sprites[playerModule.whiskersprite - 4] = new FSprite("Mutant_HugeTumorPattern", true);

                }
                else
                {
                    sLeaser.sprites[playerModule.whiskersprite - 3] = new FSprite("Mutant_Tumor", true);
                    sLeaser.sprites[playerModule.whiskersprite - 4] = new FSprite("Mutant_TumorPattern", true);
                }
                sLeaser.sprites[playerModule.whiskersprite - 3]._isOnStage = true;
                sLeaser.sprites[playerModule.whiskersprite - 4]._isOnStage = true;

                // Builds tentacle j in the block starting at whiskersprite + j * (LegLong + 2).
                // Offsets 0 to LegLong - 3 are arm segments, followed by the hand, point, hand
                // pattern and point pattern. Example with LegLong 20: block 1 starts at
                // whiskersprite + 22, with arms at offsets 0 to 17, hand 18, point 19, hand
                // pattern 20 and point pattern 21.
                for (int j = 0; j < 100; j++)
                {
                    // Each tentacle gets LegLong - 2 arm segments. anchorY 0.1 puts the pivot near
                    // one end of the sprite, so rotation and the scaleY stretch in DrawSprites act
                    // from that end.
                    for (int i = 0; i < playerModule.LegLong - 2; i++)
                    {
                        sLeaser.sprites[playerModule.whiskersprite + i + j * (playerModule.LegLong + 2)] = new FSprite("Mutant_LLArm", true);
                        sLeaser.sprites[playerModule.whiskersprite + i + j * (playerModule.LegLong + 2)].scaleX = 1.2f;
                        sLeaser.sprites[playerModule.whiskersprite + i + j * (playerModule.LegLong + 2)].scaleY = 1f;
                        sLeaser.sprites[playerModule.whiskersprite + i + j * (playerModule.LegLong + 2)].anchorX = 0.5f;
                        sLeaser.sprites[playerModule.whiskersprite + i + j * (playerModule.LegLong + 2)].anchorY = 0.1f;
                        // Color index 2 is a jolly color slot, which GetPlayerColor blends toward
                        // white by hypothermia.
                        sLeaser.sprites[playerModule.whiskersprite + i + j * (playerModule.LegLong + 2)].color = GetPlayerColor(self.owner as Player, 2);
                        sLeaser.sprites[playerModule.whiskersprite + i + j * (playerModule.LegLong + 2)]._isOnStage = true;
                    }
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 2 + j * (playerModule.LegLong + 2)] = new FSprite("Mutant_LLHand", true);
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 2 + j * (playerModule.LegLong + 2)].scaleX = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 2 + j * (playerModule.LegLong + 2)].scaleY = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 2 + j * (playerModule.LegLong + 2)].anchorX = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 2 + j * (playerModule.LegLong + 2)].anchorY = 0.1f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 2 + j * (playerModule.LegLong + 2)]._isOnStage = true;
                    // The point and point pattern use a centred anchor (0.5, 0.5), unlike the 0.1
                    // anchorY of the hand sprites, so they turn about their middle.
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 1 + j * (playerModule.LegLong + 2)] = new FSprite("Mutant_LLPoint", true);
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 1 + j * (playerModule.LegLong + 2)].scaleX = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 1 + j * (playerModule.LegLong + 2)].scaleY = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 1 + j * (playerModule.LegLong + 2)].anchorX = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 1 + j * (playerModule.LegLong + 2)].anchorY = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong - 1 + j * (playerModule.LegLong + 2)]._isOnStage = true;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + j * (playerModule.LegLong + 2)] = new FSprite("Mutant_HandPattern", true);
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + j * (playerModule.LegLong + 2)].scaleX = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + j * (playerModule.LegLong + 2)].scaleY = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + j * (playerModule.LegLong + 2)].anchorX = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + j * (playerModule.LegLong + 2)].anchorY = 0.1f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + j * (playerModule.LegLong + 2)]._isOnStage = true;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + 1 + j * (playerModule.LegLong + 2)] = new FSprite("Mutant_PointPattern", true);
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + 1 + j * (playerModule.LegLong + 2)].scaleX = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + 1 + j * (playerModule.LegLong + 2)].scaleY = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + 1 + j * (playerModule.LegLong + 2)].anchorX = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + 1 + j * (playerModule.LegLong + 2)].anchorY = 0.5f;
                    sLeaser.sprites[playerModule.whiskersprite + playerModule.LegLong + 1 + j * (playerModule.LegLong + 2)]._isOnStage = true;
                }
                // With the huge tumor, a RedsIllnessEffect is added to the room only if the room's
                // update list does not already hold one, so sprites set up again do not stack
                // effects.
                if (playerModule.headLevel == 2)
                {
                    bool found = false;
                    foreach (UpdatableAndDeletable updatableAndDeletable in self.owner.room.updateList)
                    {
                        if (updatableAndDeletable is RedsIllnessEffect)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        PlayerHooks.setRedsIllness = true;
                        RedsIllnessEffect effect = new RedsIllnessEffect(self.owner as Player, self.owner.room);
                        self.owner.room.AddObject(effect);
                    }
                }
                // Runs AddToContainer again now that the array is resized. The AddSprites hook
                // then moves the new slots into their layers, which it could not do during the
                // earlier call inside orig because the slots did not exist yet.
                self.AddToContainer(sLeaser, rCam, null);
            }
        }
        private static void DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            orig(self, sLeaser, rCam, timeStacker, camPos);
            if (self.player.slugcatStats.name.value == "Mutant")
            {
                PlayerModuleManager.PlayerModule playerModule;
                PlayerModuleManager.PlayerModules.TryGetValue(self.owner as Player, out playerModule);
                int tentaclenumber;
                // In story mode the tentacle count comes from save data stored per player under
                // "mutant" plus the player number, such as "mutant0" for player 0. In any other
                // mode the module's Legnumber is used.
                if (self.owner.room != null && self.owner.room.game.IsStorySession)
                {
                    StoryGameSession storyGameSession = self.owner.room.game.GetStorySession;
                    global::SlugBase.SaveData.SlugBaseSaveData data = global::SlugBase.SaveData.SaveDataExtension.GetSlugBaseData(storyGameSession.saveState.miscWorldSaveData);
                    MutantSaveData mydata;
                    // When the key is missing, a new record is made with Plugin.initialLegnumber
                    // and written back, so later frames read the stored value. This happens inside
                    // drawing, so the first draw of a new save creates the entry.
                    if (!data.TryGet<MutantSaveData>("mutant" + (self.owner as Player).playerState.playerNumber.ToString(), out mydata))
                    {
                        if (mydata == null) mydata = new MutantSaveData();
                        mydata.Legnumber = Plugin.initialLegnumber;
                        data.Set<MutantSaveData>("mutant" + (self.owner as Player).playerState.playerNumber.ToString(), mydata);
                    }
                    tentaclenumber = mydata.Legnumber;
                }
                else
                {
                    tentaclenumber = playerModule.Legnumber;
                }
                // Reads the facing from sprite 9's element name before the Mutant_ prefix is
                // added. A name containing "Right" then draws its Mutant_ counterpart mirrored
                // with scaleX -1. The prefixed name must exist in a loaded atlas.
                bool facesRight = sLeaser.sprites[9].element.name.Contains("Right");
                sLeaser.sprites[9].element = Futile.atlasManager.GetElementWithName("Mutant_" + sLeaser.sprites[9].element.name);
                if (facesRight)
                {
                    sLeaser.sprites[9].scaleX = -1f;
                }
                else
                {
                    sLeaser.sprites[9].scaleX = 1f;
                }
                // Sprites 3 and 9 are hidden when the head is empty or at headLevel 2. In the
                // headLevel 2 case the huge tumor is still placed from sprite 3's position.
                if (playerModule.isheadempty || playerModule.headLevel == 2)
                {
                    sLeaser.sprites[3].isVisible = false;
                    sLeaser.sprites[9].isVisible = false;
                }
                else
                {
                    sLeaser.sprites[3].isVisible = true;
                    sLeaser.sprites[9].isVisible = true;
                }
                // An empty body swaps sprite 0's element to EmptyBody and hides sprite 1. The else
                // branch only shows sprite 1 again.
                if (playerModule.isbodyempty)
                {
                    sLeaser.sprites[0].element = Futile.atlasManager.GetElementWithName("EmptyBody");
                    sLeaser.sprites[1].isVisible = false;
                }
                else
                {
                    sLeaser.sprites[1].isVisible = true;
                }
                // Counts up once per draw, before HeartBeat reads it. HeartBeat sets it to -2 once
                // it passes 60, so a beat cycle runs through the values -1 to 61, which is 63
                // draws. At other heart levels it keeps counting, and the first HeartBeat call
                // above 60 resets it.
                playerModule.heartbeatTimer++;
                // Heart level 1 shows the plain heart at full scale with no pattern. Level 2 shows
                // the tumor heart and its pattern, both pulsing. Any other level, or an empty
                // body, hides both.
                if (Plugin.GetHeartLevel(self.owner as Player) == 1 && !playerModule.isbodyempty)
                {
                    sLeaser.sprites[playerModule.whiskersprite - 1].element = Futile.atlasManager.GetElementWithName("Mutant_Heart");
                    sLeaser.sprites[playerModule.whiskersprite - 1].isVisible = true;
                    sLeaser.sprites[playerModule.whiskersprite - 2].isVisible = false;
                    Vector2 heartPos = sLeaser.sprites[0].GetPosition();
                    // Moves the heart 12 units against sprite 0's rotation direction so it follows
                    // the body as it turns. At rotation 0, DegToVec gives (0, 1), so the heart
                    // sits 12 units below the body sprite.
                    heartPos -= 12f * Custom.DegToVec(sLeaser.sprites[0].rotation);
                    sLeaser.sprites[playerModule.whiskersprite - 1].SetPosition(heartPos);
                    sLeaser.sprites[playerModule.whiskersprite - 1].rotation = sLeaser.sprites[0].rotation;
                    sLeaser.sprites[playerModule.whiskersprite - 1].color = GetPlayerColor(self.owner as Player, 0);
                    // Setting scale back to 1 clears any pulse left over from heart level 2.
                    sLeaser.sprites[playerModule.whiskersprite - 1].scale = 1f;
                }
                else if (Plugin.GetHeartLevel(self.owner as Player) == 2 && !playerModule.isbodyempty)
                {
                    sLeaser.sprites[playerModule.whiskersprite - 1].element = Futile.atlasManager.GetElementWithName("Mutant_HeartTumor");
                    sLeaser.sprites[playerModule.whiskersprite - 1].isVisible = true;
                    sLeaser.sprites[playerModule.whiskersprite - 2].isVisible = true;
                    Vector2 heartPos = sLeaser.sprites[0].GetPosition();
                    heartPos -= 12f * Custom.DegToVec(sLeaser.sprites[0].rotation);
                    sLeaser.sprites[playerModule.whiskersprite - 1].SetPosition(heartPos);
                    sLeaser.sprites[playerModule.whiskersprite - 1].rotation = sLeaser.sprites[0].rotation;
                    sLeaser.sprites[playerModule.whiskersprite - 1].color = GetPlayerColor(self.owner as Player, 2);
                    // The heart and its pattern each get one HeartBeat call per draw. Both read
                    // the same timer, so their scales change together.
                    HeartBeat(sLeaser.sprites[playerModule.whiskersprite - 1], self.owner as Player);
                    sLeaser.sprites[playerModule.whiskersprite - 2].SetPosition(heartPos);
                    sLeaser.sprites[playerModule.whiskersprite - 2].rotation = sLeaser.sprites[0].rotation;
                    sLeaser.sprites[playerModule.whiskersprite - 2].color = GetPatternColor(self.owner as Player);
                    HeartBeat(sLeaser.sprites[playerModule.whiskersprite - 2], self.owner as Player);



                }
                else
                {
                    sLeaser.sprites[playerModule.whiskersprite - 1].isVisible = false;
                    sLeaser.sprites[playerModule.whiskersprite - 2].isVisible = false;
                }
                // The tumor pair is drawn only while the head is not empty, and is otherwise
                // hidden.
                if (!playerModule.isheadempty)
                {
                    if (playerModule.headLevel == 2)
                    {
                        sLeaser.sprites[playerModule.whiskersprite - 3].element = Futile.atlasManager.GetElementWithName("Mutant_HugeTumor");
                        sLeaser.sprites[playerModule.whiskersprite - 4].element = Futile.atlasManager.GetElementWithName("Mutant_HugeTumorPattern");
                    }
                    else
                    {
                        sLeaser.sprites[playerModule.whiskersprite - 3].element = Futile.atlasManager.GetElementWithName("Mutant_Tumor");
                        sLeaser.sprites[playerModule.whiskersprite - 4].element = Futile.atlasManager.GetElementWithName("Mutant_TumorPattern");

                    }
                    Vector2 tumorPos = sLeaser.sprites[3].GetPosition();
                    // headLevel 1 moves the tumor 22 units along the body rotation and 20 against
                    // the perpendicular (rotation + 90). Every other level, including the huge
                    // tumor at 2, uses 19 and 7. At rotation 0 and headLevel 1 that is (0, 22)
                    // minus (20, 0): 20 left of and 22 above sprite 3.
                    if (playerModule.headLevel == 1)
                    {
                        tumorPos += 22f * Custom.DegToVec(sLeaser.sprites[0].rotation);
                        tumorPos -= 20f * Custom.DegToVec(sLeaser.sprites[0].rotation + 90f);
                    }
                    else
                    {
                        tumorPos += 19f * Custom.DegToVec(sLeaser.sprites[0].rotation);
                        tumorPos -= 7f * Custom.DegToVec(sLeaser.sprites[0].rotation + 90f);
                    }

                    // The pattern shares the tumor's position and rotation so the two layers stay
                    // lined up. Only their colors differ.
                    sLeaser.sprites[playerModule.whiskersprite - 3].SetPosition(tumorPos);
                    sLeaser.sprites[playerModule.whiskersprite - 3].rotation = sLeaser.sprites[0].rotation;
                    sLeaser.sprites[playerModule.whiskersprite - 3].color = GetPlayerColor(self.owner as Player, 2);
                    sLeaser.sprites[playerModule.whiskersprite - 4].SetPosition(tumorPos);
                    sLeaser.sprites[playerModule.whiskersprite - 4].rotation = sLeaser.sprites[0].rotation;
                    sLeaser.sprites[playerModule.whiskersprite - 4].color = GetPatternColor(self.owner as Player);
                    sLeaser.sprites[playerModule.whiskersprite - 3].isVisible = true;
                    sLeaser.sprites[playerModule.whiskersprite - 4].isVisible = true;



                }
                else
                {
                    sLeaser.sprites[playerModule.whiskersprite - 3].isVisible = false;
                    sLeaser.sprites[playerModule.whiskersprite - 4].isVisible = false;
                }

                // At most 4 tentacles are drawn unless ManyTentacles is set, which allows all 100
                // reserved blocks. The stored count is capped by this, so a count of 6 without the
                // option draws 4.
                int TotalTentacle=4;
                if (playerModule.Plugin.ManyTentacles) TotalTentacle = 100;

                for (int j = 0; j < 100; j++)
                {
                    if (j < tentaclenumber && j < TotalTentacle)
                    {
                        // Walks LegLong - 1 chain points per tentacle. Each position is a Lerp
                        // from PointList index 1 to index 0 by timeStacker, so index 1 shows at
                        // timeStacker 0 and index 0 at 1. Blocks are addressed through the
                        // module's startsprite[j].
                        for (int i = 0; i < playerModule.LegLong - 1; i++)
                        {
                            Vector2 vector = Vector2.Lerp(playerModule.PointList[j, i, 1], playerModule.PointList[j, i, 0], timeStacker) - camPos;
                            // At i = LegLong - 2 this places the hand slot at offset LegLong - 2
                            // like a segment. It keeps the scale set in InitSprite because the
                            // scaleY branch skips that i.
                            sLeaser.sprites[playerModule.startsprite[j] + i].SetPosition(vector);
                            // a is the on-screen vector to the next point and sets the rotation.
                            // The loop bound keeps i + 1 at most LegLong - 1.
                            Vector2 a = Vector2.Lerp(playerModule.PointList[j, i + 1, 1], playerModule.PointList[j, i + 1, 0], timeStacker) - camPos - vector;
                            sLeaser.sprites[playerModule.startsprite[j] + i].rotation = Custom.VecToDeg(a);
                            sLeaser.sprites[playerModule.startsprite[j] + i].color = GetPlayerColor(self.owner as Player, 2);

                            // When the leg is broken, the tentacle at index 3 hides every segment
                            // from 10 - StuckingTimer onward. For example, StuckingTimer 4 hides i
                            // >= 6, and a larger timer moves the cut toward the base. The same
                            // test hides the tip sprites below.
                            if (playerModule.legisbreak && j == 3 && i >= 10f - playerModule.StuckingTimer)
                            {
                                sLeaser.sprites[playerModule.startsprite[j] + i].isVisible = false;
                            }
                            else
                            {
                                sLeaser.sprites[playerModule.startsprite[j] + i].isVisible = true;
                            }
                            // The point and point pattern (offsets LegLong - 1 and LegLong + 1)
                            // take the last arm segment's position and rotation, colored with
                            // index 3.
                            if (i == playerModule.LegLong - 3)
                            {
                                sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong - 1].SetPosition(vector);
                                sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong - 1].rotation = Custom.VecToDeg(a);
                                sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong - 1].color = GetPlayerColor(self.owner as Player, 3);
                                
                                sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong + 1].SetPosition(vector);
                                sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong + 1].rotation = Custom.VecToDeg(a);
                                sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong + 1].color = GetPlayerColor(self.owner as Player, 3);

                                if (playerModule.legisbreak && j == 3 && i >= 10f - playerModule.StuckingTimer)
                                {
                                    sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong - 1].isVisible = false;
                                    sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong + 1].isVisible = false;
                                }
                                else
                                {
                                    sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong - 1].isVisible = true;
                                    sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong + 1].isVisible = true;
                                }                            
                            }
                            // The hand pattern at offset LegLong follows the final chain point,
                            // the same point the hand slot is placed at.
                            if (i == playerModule.LegLong - 2)
                            {
                                sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong].SetPosition(vector);
                                sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong].rotation = Custom.VecToDeg(a);
                                sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong].color = GetPlayerColor(self.owner as Player, 3);
                                if (playerModule.legisbreak && j == 3 && i >= 10f - playerModule.StuckingTimer)
                                {
                                    sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong].isVisible = false;
                                }
                                else
                                {
                                    sLeaser.sprites[playerModule.startsprite[j] + playerModule.LegLong].isVisible = true;
                                }
                            }
                            else if (i < playerModule.LegLong - 2)
                            {
                                // Arm segments stretch to span the gap between neighbouring
                                // points: a gap of 17 units gives scaleY 1, and 8.5 gives 0.5.
                                // This uses index 0 positions without interpolation.
                                sLeaser.sprites[playerModule.startsprite[j] + i].scaleY = Custom.Dist(playerModule.PointList[j, i + 1, 0], playerModule.PointList[j, i, 0]) / 17f;

                            }
                        }
                    }
                    else
                    {
                        // Tentacles past the drawn count are hidden in full, all LegLong + 2
                        // sprites. Checking only the first sprite skips blocks that are already
                        // hidden.
                        if (sLeaser.sprites[playerModule.startsprite[j]].isVisible)
                        {
                            for (int i = 0; i < playerModule.LegLong + 2; i++)
                            {
                                sLeaser.sprites[playerModule.startsprite[j] + i].isVisible = false;
                            }
                        }
                    }
                }




            }
        }
        /// <summary>
        /// Fades the pattern by the module's stuncounter: below 50 it goes from clear to gray, and
        /// from 50 to 100 from gray to the pattern color. Color.Lerp clamps, so 100 or more gives
        /// the full color. Example: 25 gives gray at alpha 0.5, and 75 gives halfway between gray
        /// and the color. With no module it returns the plain pattern color.
        /// </summary>
        public static UnityEngine.Color GetPatternColor(Player self)
        {
            PlayerModuleManager.PlayerModule playerModule;
            if (PlayerModuleManager.PlayerModules.TryGetValue(self, out playerModule))
            {

                float stun = playerModule.stuncounter;
                UnityEngine.Color color = Tryget3Color(self);
                if (!(stun < 50f))
                {
                    return UnityEngine.Color.Lerp(UnityEngine.Color.gray, color, (stun - 50f) / 50f);
                }
                return UnityEngine.Color.Lerp(UnityEngine.Color.clear, UnityEngine.Color.gray, stun / 50f);
            }
            else return Tryget3Color(self);
        }
        /// <summary>
        /// Uses jolly color slot 3 when the player's jollyColors entry has more than three colors,
        /// and slot 0 otherwise.
        /// </summary>
        public static UnityEngine.Color Tryget3Color(Player self)
        {                
                bool hasFourthColor = PlayerGraphics.jollyColors[self.playerState.playerNumber].Length > 3;
                if (!hasFourthColor)
                {
                    return PlayerGraphics.JollyColor(self.playerState.playerNumber, 0);
                }
                else
                {
                    return PlayerGraphics.JollyColor(self.playerState.playerNumber, 3);
                }
            
        }
        /// <summary>
        /// Blends a jolly color toward white by the player's Hypothermia, clamped by Color.Lerp, so
        /// 0.5 gives the halfway color. Index 3 goes through Tryget3Color, so players with three or
        /// fewer colors fall back to slot 0.
        /// </summary>
        public static UnityEngine.Color GetPlayerColor(Player self, int index)
        {
            if (index == 3)
            {          
                return UnityEngine.Color.Lerp(Tryget3Color(self),UnityEngine.Color.white, self.Hypothermia);
            }
            else
            {
                return UnityEngine.Color.Lerp(PlayerGraphics.JollyColor(self.playerState.playerNumber, index), UnityEngine.Color.white, self.Hypothermia);
            }


        }
        /// <summary>
        /// Steps the sprite's scale by the module's heartbeatTimer. A negative timer resets it to
        /// 1. Values 0 to 14 grow it by 0.01 per call, 15 to 30 shrink it by 0.01, and 31 to 60
        /// hold it. Above 60 the timer is set to -2. Starting from 1, fifteen growth calls reach
        /// 1.15 and sixteen shrink calls leave 0.99 until the next reset. With no module the sprite
        /// is not changed.
        /// </summary>
        public static void HeartBeat(FSprite fSprite, Player self)
        {
            PlayerModuleManager.PlayerModule playerModule;
            if (PlayerModuleManager.PlayerModules.TryGetValue(self, out playerModule))
            {
                if (playerModule.heartbeatTimer < 0)
                {
                    fSprite.scale = 1f;
                    return;
                }
                if (playerModule.heartbeatTimer < 15)
                {
                    fSprite.scale += 0.01f;
                    return;
                }
                if (!(playerModule.heartbeatTimer > 30))
                {
                    fSprite.scale -= 0.01f;
                    return;
                }
                if (playerModule.heartbeatTimer > 60)
                {
                    playerModule.heartbeatTimer = -2;
                }
            }
        }
    }
}
