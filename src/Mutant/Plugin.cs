/*
 * Entry point of the mod. OnEnable attaches the hooks, and Mod_Init registers the options
 * interface once, after the game's own mod init has run. Player_ctor gives each new Mutant player
 * a PlayerModule and, in story sessions, loads or creates its save record under "mutant" plus the
 * player number. GetHeartLevel and SetHeartLevel send heart state to that record in story sessions
 * and to the module otherwise. The nested ConversationID, MutantCustomAction and
 * MutantCustomSubBehaviourID classes hold extensible enum values for oracle dialogue and
 * behaviour; RegisterValues creates them and UnregisterValues releases them.
 */
using BepInEx;
using CustomOracleTx;
using HunterExpansion.CustomDream;
using HunterExpansion.CustomEffects;
using Mutant.Mutant_Dream;
using Mutant.Mutant_Oracle;
using Mutant.Mutant_Player;
using RWCustom;
using SlugBase.SaveData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mutant
{
    /// <summary>
    /// The mod ID serves as both GUID and display name, and Mod_Init registers the options
    /// interface under the same ID.
    /// </summary>
    [BepInPlugin(MOD_ID, MOD_ID, "0.1.268")]
    public class Plugin : BaseUnityPlugin
    {
        private const string MOD_ID = "Mutant_WalkingCorps";
        /// <summary>
        /// Guards Mod_Init so the options object is created and registered only on the first
        /// OnModsInit call.
        /// </summary>
        private bool isloaded = false;
        public static int player1_food;
        public Plugin()
        {

        }

        /// <summary>
        /// Each setting property reads through the static option on every access and caches
        /// nothing. option is null until Mod_Init runs, so these properties must not be read before
        /// the game's mod init. Throwingbonus, Tentaclebonus, autofeed and SecondControlLevel
        /// return the configurable's string value, not a number or flag.
        /// </summary>
        public bool cantwitching => option.twitchingCheckBox.Value;
        public string Throwingbonus => option.throwingbonus.Value;
        public string Tentaclebonus => option.Tentaclebonus.Value;
        public bool electrocution => option.electrocutionCheckBox.Value;
        public bool Immune => option.ImmuneanesthesiaCheckBox.Value;
        public string autofeed => option.autoSearchFoodCheckBox.Value;
        public bool fastkill => option.fastKillCheckBox.Value;
        public bool generateshatred => option.hatredCheckBox.Value;
        public bool Traction => option.forcedTractionCheckBox.Value;
        public string SecondControlLevel => option.ControllevelSlider.Value;
        public bool OldTentacleclimbing => option.OldTentacleclimbingCheckBox.Value;
        public int maxLegnumber => option.LegsNumberSlider.Value;
        /// <summary>
        /// Static so that Player_ctor, GetHeartLevel and SetHeartLevel can use it as the starting
        /// Legnumber when they create a save record.
        /// </summary>
        public static int initialLegnumber => option.Initialnumberoftentacles.Value;
        public int revivelegsnumber => option.ReviveNumberSlider.Value;
        public bool ManyTentacles => option.manytentaclesCheckBox.Value;
        public bool HeatSpear => option.HeatspearCheckBox.Value;
        public bool AllTentaclesStorage => option.AllTentaclesCheckBox.Value;
        public bool AllTentaclesHurt => option.AllHurtCheckBox.Value;
        public bool autogun => option.gunCheckBox.Value;
        /// <summary>
        /// Runs when BepInEx enables the component. Hooks are attached here, but option values only
        /// become readable later, once Mod_Init has run inside RainWorld.OnModsInit.
        /// </summary>
        public void OnEnable()
        {
            On.RainWorld.OnModsInit += Mod_Init;
            On.RainWorld.OnModsInit += RainWorld_OnModsInit;
            Fisobs.Core.Content.Register(new DeadHeadFisob());
            On.Player.ctor += Player_ctor;
            Mutant_Hook.Hook();
            Mutant_FoodBar.Hook();
            Mutant_GoodEndingHook.Hook();
            Mutant_Ascent.Hook();
            Mutant_DrawSprites.Hook();
            On.PlayerGraphics.InitiateSprites += PlayerGraphics_InitiateSprites;
            SSOracleHook.Hook();
        }

        /// <summary>
        /// Runs before the original InitiateSprites and records player 0 as OriginalPlayer, so that
        /// field holds the player-0 body whose sprites were set up most recently. For a player at
        /// head stage 2, it scans the room's update list and adds a RedsIllnessEffect only if the
        /// room has none yet. Rebuilding the sprites in the same room therefore does not stack
        /// effects.
        /// </summary>
        private void PlayerGraphics_InitiateSprites(On.PlayerGraphics.orig_InitiateSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            Player player = self.owner as Player;
            if (player.playerState.playerNumber == 0) OriginalPlayer = player;
            if (player is not null && player.slugcatStats.name.value == "Mutant")
            {
                if (PlayerModuleManager.PlayerModules.TryGetValue(player, out var playerModule))
                {
                    if (playerModule.headLevel == 2)
                    {
                        // found becomes true at the first RedsIllnessEffect, and the loop
                        // stops there.
                        bool found = false;
                        foreach (var o in player.room.updateList)
                        {

                            if (o is RedsIllnessEffect)
                            {
                                found = true;
                                break;
                            }


                        }
                        if (!found)
                        {
                            // Raised only on the path where a new effect is actually added.
                            PlayerHooks.setRedsIllness = true;
                            RedsIllnessEffect effect = new(player, player.room);
                            player.room.AddObject(effect);
                        }

                    }
                }

            }
            // The original runs on every path, for any slugcat and any head stage.
            orig(self, sLeaser, rCam);
        }

        private void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig(self);
            if (!IsInit)
            {
                IsInit = true;
                try
                {
                    MutantEnums.RegisterAllEnumExtensions();
                    CustomDreamTx.CustomDreamRx.ApplyTreatment(new MutantDreamRegistry());
                }
                catch { }
            }
        }
        public bool IsInit;

        /// <summary>
        /// Constructed with false as the second argument, so this name is not registered with the
        /// extensible enum.
        /// </summary>
        public static SlugcatStats.Name SlugName = new("Mutant", false);
        private void SpriteLeaser_Update(On.RoomCamera.SpriteLeaser.orig_Update orig, RoomCamera.SpriteLeaser self, float timeStacker, RoomCamera rCam, Vector2 camPos)
        {
            if (self.drawableObject is GraphicsModule)
            {
                if (PausedObject.Contains((self.drawableObject as GraphicsModule).owner))
                {
                    orig.Invoke(self, 1f, rCam, camPos);
                }
                else
                {
                    orig.Invoke(self, timeStacker, rCam, camPos);
                }
            }
            else
            {
                orig.Invoke(self, timeStacker, rCam, camPos);
            }
        }
        public static List<UpdatableAndDeletable> PausedObject = new List<UpdatableAndDeletable>();
        private void PhysicalObject_Update(On.PhysicalObject.orig_Update orig, PhysicalObject self, bool eu)
        {
            if (PausedObject.Contains(self) && self.grabbedBy.Count > 0) PausedObject.Remove(self);

            if (!PausedObject.Contains(self))
            {
                orig(self, eu);
            }

            PausedObject.RemoveAll(item => item == null);

        }


        /// <summary>
        /// The original is called first so the game's own initialisation finishes. Then, on the
        /// first call only, MutantOptions is created and registered with MachineConnector under
        /// MOD_ID. If registration throws, the error is logged and isloaded stays true, so
        /// registration is not tried again.
        /// </summary>
        private void Mod_Init(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig(self);
            if (isloaded == false)
            {
                isloaded = true;
                option = new MutantOptions();
                try
                {
                    MachineConnector.SetRegisteredOI(MOD_ID, option);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex);
                    Logger.LogMessage("WHOOPS");
                }
            }
        }
        /// <summary>
        /// Shared by every setting property and by the static initialLegnumber.
        /// </summary>
        internal static MutantOptions option;
        /// <summary>
        /// Static and never cleared here, so it keeps the last player-0 body seen by the sprite
        /// hook.
        /// </summary>
        public static Player OriginalPlayer;



        /// <summary>
        /// After the original constructor runs, a player whose slugcat name value is "Mutant" gets
        /// its module. The module is added first and then fetched back so that Plugin can be set.
        /// </summary>
        private void Player_ctor(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world)
        {
            orig.Invoke(self, abstractCreature, world);
            if (self.slugcatStats.name.value == "Mutant")
            {
                // Called on every Mutant player construction, not once per session.
                NSHOracleHook.Init();
                PlayerModuleManager.PlayerModules.Add(self, new PlayerModuleManager.PlayerModule(self));
                // The TryGetValue straight after Add always finds the entry, so playerModule is
                // non-null below.
                PlayerModuleManager.PlayerModules.TryGetValue(self, out var playerModule);
                playerModule.Plugin = this;
                // Save data is touched only when the player is already in a room of a story
                // session; otherwise headLevel stays at its default of 1.
                if (self.room != null && self.room.game.IsStorySession)
                {
                    StoryGameSession storyGame = self.room.game.GetStorySession;
                    SlugBaseSaveData saveData = storyGame.saveState.miscWorldSaveData.GetSlugBaseData();
                    // The key is "mutant" plus the player number, so player 0 uses "mutant0". A
                    // failed TryGet leaves Data at its default, hence the null check. The fresh
                    // record gets Legnumber from the initial tentacle setting and is stored, while
                    // HeartLevel stays 0 and readyforending stays false.
                    if (!saveData.TryGet("mutant" + self.playerState.playerNumber, out MutantSaveData Data))
                    {
                        if (Data == null) Data = new MutantSaveData();
                        Data.Legnumber = initialLegnumber;
                        saveData.Set("mutant" + self.playerState.playerNumber, Data);
                    }
                    // Stage 2 needs the ending flag and any heart level except 1. For example,
                    // readyforending true with HeartLevel 0 gives stage 2, with HeartLevel 1 it
                    // gives stage 1, and readyforending false always gives stage 1.
                    if (Data.readyforending)
                    {
                        // Reads the same key again; the record was made sure of above, so it is
                        // not created twice.
                        if (Plugin.GetHeartLevel(self) == 1)
                        {
                            playerModule.headLevel = 1;
                        }
                        else
                        {
                            playerModule.headLevel = 2;
                        }
                    }
                    else
                    {
                        playerModule.headLevel = 1;
                    }

                }
            }
        }
        /// <summary>
        /// In a story session with a room, returns HeartLevel from this player's save record, first
        /// creating and storing a record with HeartLevel 0 if none exists. Otherwise it returns the
        /// module's HeartLevel, which needs a module for this player, because TryGetValue leaves
        /// playerModule null when there is none.
        /// </summary>
        public static int GetHeartLevel(Player self)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var playerModule);
            if (self.room != null && self.room.game.IsStorySession)
            {

                StoryGameSession storyGame = self.room.game.GetStorySession;
                SlugBaseSaveData saveData = storyGame.saveState.miscWorldSaveData.GetSlugBaseData();
                if (!saveData.TryGet("mutant" + self.playerState.playerNumber, out MutantSaveData Data))
                {
                    if (Data == null) Data = new MutantSaveData();
                    Data.Legnumber = initialLegnumber;
                    Data.HeartLevel = 0;
                    saveData.Set("mutant" + self.playerState.playerNumber, Data);
                }
                return Data.HeartLevel;
            }
            else
            {
                return playerModule.HeartLevel;
            }
        }
        /// <summary>
        /// Follows the same routing as GetHeartLevel. In a story session, a missing record is first
        /// created with Legnumber from the initial setting and HeartLevel 0 and then stored; the
        /// level is then assigned and the record stored again. Outside story sessions the level
        /// goes to the module's HeartLevel, which needs a registered module.
        /// </summary>
        public static void SetHeartLevel(Player self, int level)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var playerModule);
            if (self.room != null && self.room.game.IsStorySession)
            {
                StoryGameSession storyGame = self.room.game.GetStorySession;
                SlugBaseSaveData saveData = storyGame.saveState.miscWorldSaveData.GetSlugBaseData();
                if (!saveData.TryGet("mutant" + self.playerState.playerNumber, out MutantSaveData Data))
                {
                    if (Data == null) Data = new MutantSaveData();
                    Data.Legnumber = initialLegnumber;
                    Data.HeartLevel = 0;
                    saveData.Set("mutant" + self.playerState.playerNumber, Data);
                }
                Data.HeartLevel = level;
                saveData.Set("mutant" + self.playerState.playerNumber, Data);
            }
            else
            {
                playerModule.HeartLevel = level;
            }
        }

        /// <summary>
        /// Writes at warning level through Custom.LogWarning with the prefix "[Mutant]" and no
        /// separator, so Log("x") prints "[Mutant]x".
        /// </summary>
        public static void Log(string txt)
        {
            Custom.LogWarning($"[{nameof(Mutant)}]" + txt);
        }
        /// <summary>
        /// Same as Log, but the prefix is "[Mutant=&gt;HunterExpansion]".
        /// </summary>
        public static void LogRePlaceHunterExpansion(string txt)
        {
            Custom.LogWarning($"[{nameof(Mutant)}=>{nameof(HunterExpansion)}]" + txt);
        }

        /// <summary>
        /// Static holders for the oracle action, the sub-behaviour ID and the conversation IDs.
        /// Each stays null until RegisterValues runs, and passing true to each constructor
        /// registers the value with its extensible enum.
        /// </summary>
        public class ConversationID
        {
            public static bool registered;
            public static SSOracleBehavior.Action MeetMutant;
            public static SSOracleBehavior.SubBehavior.SubBehavID Meet_Mutant;
            public static Conversation.ID Pebbles_Mutant_FirstMeet;
            public static Conversation.ID Pebbles_Mutant_AfterMet;

            public static Conversation.ID Moon_Mutant_FirstMeet;
            public static Conversation.ID Moon_Mutant_AfterMet;

            public static Conversation.ID NSH_Mutant_Talk0;
            public static Conversation.ID NSH_Mutant_TalkWithHunter;
            public static Conversation.ID NSH_Mutant_TalkWithAliveHunter;
            public static Conversation.ID NSH_Mutant_Talk1;
            public static Conversation.ID NSH_Mutant_Talk2;
            public static Conversation.ID NSH_Mutant_Talk3;
            public static Conversation.ID NSH_Mutant_Talk4;
            public static Conversation.ID NSH_Mutant_Talk5_badend;
            public static Conversation.ID NSH_Mutant_Talk5_goodend;
            public static void RegisterValues()
            {
                // Once registered is set, repeat calls return at once, so each name is created only
                // once per registration cycle.
                if (registered) return;
                MeetMutant = new("MeetMutant", true);
                Meet_Mutant = new("Meet_Mutant", true);
                Pebbles_Mutant_FirstMeet = new("Pebbles_Mutant_FirstMeet", true);
                Pebbles_Mutant_AfterMet = new("Pebbles_Mutant_AfterMet", true);

                Moon_Mutant_FirstMeet = new("Moon_Mutant_FirstMeet", true);
                Moon_Mutant_AfterMet = new("Moon_Mutant_AfterMet", true);
                registered = true;
                NSH_Mutant_TalkWithHunter= new("NSH_Mutant_TalkWithHunter", true);
                NSH_Mutant_TalkWithAliveHunter = new("NSH_Mutant_TalkWithAliveHunter", true);
                NSH_Mutant_Talk0 = new("NSH_Mutant_Talk0", true);
                NSH_Mutant_Talk1 = new("NSH_Mutant_Talk1", true);
                NSH_Mutant_Talk2 = new("NSH_Mutant_Talk2", true);
                NSH_Mutant_Talk3 = new("NSH_Mutant_Talk3", true);
                NSH_Mutant_Talk4 = new("NSH_Mutant_Talk4", true);
                NSH_Mutant_Talk5_badend = new("NSH_Mutant_Talk5_badend", true);
                NSH_Mutant_Talk5_goodend = new("NSH_Mutant_Talk5_goodend", true);


            }

            /// <summary>
            /// Does nothing unless registration has happened. Because it clears registered at the
            /// end, a later RegisterValues call creates the values again.
            /// </summary>
            public static void UnregisterValues()
            {
                if (registered == false) return;


                MeetMutant.Unregister();
                MeetMutant = null;
                Meet_Mutant.Unregister();
                Meet_Mutant = null;
                Pebbles_Mutant_FirstMeet.Unregister();
                Pebbles_Mutant_FirstMeet = null;
                Pebbles_Mutant_AfterMet.Unregister();
                Pebbles_Mutant_AfterMet = null;

                Moon_Mutant_FirstMeet.Unregister();
                Moon_Mutant_FirstMeet = null;

                Moon_Mutant_AfterMet.Unregister();
                Moon_Mutant_AfterMet = null;

                NSH_Mutant_Talk0.Unregister();
                NSH_Mutant_Talk1.Unregister();
                NSH_Mutant_Talk2.Unregister();
                NSH_Mutant_Talk3.Unregister();
                NSH_Mutant_Talk4.Unregister();
                NSH_Mutant_Talk5_badend.Unregister();
                NSH_Mutant_Talk5_goodend.Unregister();
                NSH_Mutant_TalkWithHunter.Unregister();
                NSH_Mutant_TalkWithAliveHunter.Unregister();
                registered = false;
            }

        }
        /// <summary>
        /// Holds CustomOracleBehaviour actions for the NSH meeting sequence: an entry action, an
        /// init step, one action per talk stage, both ending variants and the two hunter variants.
        /// </summary>
        public class MutantCustomAction
        {
            public static bool registered;
            public static CustomOracleBehaviour.CustomAction NSHMeetMutant;
            public static CustomOracleBehaviour.CustomAction MeetMutant_Init;
            public static CustomOracleBehaviour.CustomAction MeetMutant_Talk0;
            public static CustomOracleBehaviour.CustomAction MeetMutant_Talk1;
            public static CustomOracleBehaviour.CustomAction MeetMutant_Talk2;
            public static CustomOracleBehaviour.CustomAction MeetMutant_Talk3;
            public static CustomOracleBehaviour.CustomAction MeetMutant_Talk4;
            public static CustomOracleBehaviour.CustomAction MeetMutant_Talk5_badeng;
            public static CustomOracleBehaviour.CustomAction MeetMutant_Talk5_goodeng;
            public static CustomOracleBehaviour.CustomAction MeetMutant_WithHunter;
            public static CustomOracleBehaviour.CustomAction MeetMutant_WithAliveHunter;
            /// <summary>
            /// Each action is created with registration enabled, in the same order as the fields
            /// are declared.
            /// </summary>
            public static void RegisterValues()
            {
                if (registered) return;
                registered = true;
                NSHMeetMutant = new("NSHMeetMutant", true);
                MeetMutant_Init = new("MeetMutant_Init", true);
                MeetMutant_Talk0 = new("MeetMutant_Talk0", true);
                MeetMutant_Talk1 = new("MeetMutant_Talk1", true);
                MeetMutant_Talk2 = new("MeetMutant_Talk2", true);
                MeetMutant_Talk3 = new("MeetMutant_Talk3", true);
                MeetMutant_Talk4 = new("MeetMutant_Talk4", true);
                MeetMutant_Talk5_badeng = new("MeetMutant_Talk5_badeng", true);
                MeetMutant_Talk5_goodeng = new("MeetMutant_Talk5_goodeng", true);
                MeetMutant_WithHunter = new("MeetMutant_WithHunter", true);
                MeetMutant_WithAliveHunter = new("MeetMutant_WithAliveHunter", true);

            }
            public static void UnregisterValues()
            {
                if (registered == true)
                {
                    registered = false;
                    NSHMeetMutant.Unregister();
                    MeetMutant_Init.Unregister();
                    MeetMutant_Talk0.Unregister();
                    MeetMutant_Talk1.Unregister();
                    MeetMutant_Talk2.Unregister();
                    MeetMutant_Talk3.Unregister();
                    MeetMutant_Talk4.Unregister();
                    MeetMutant_Talk5_badeng.Unregister();
                    MeetMutant_Talk5_goodeng.Unregister();
                    MeetMutant_WithHunter.Unregister();
                    MeetMutant_WithAliveHunter.Unregister();
                }

            }
        }
        /// <summary>
        /// Single custom sub-behaviour ID for the NSH meeting. Its flag is flipped before the value
        /// is created or unregistered, so a second call in the same direction does nothing.
        /// </summary>
        public class MutantCustomSubBehaviourID
        {
            public static bool registered;
            public static CustomOracleBehaviour.CustomSubBehaviour.CustomSubBehaviourID NSHMeet_Mutant;
            public static void RegisterValues()
            {
                if (registered == false)
                {
                    registered = true;
                    NSHMeet_Mutant = new("NSHMeet_Mutant", true);
                }

            }
            public static void UnregisterValues()
            {
                if (registered == true)
                {
                    registered = false;
                    NSHMeet_Mutant.Unregister();
                }
            }
        }
    }
}
