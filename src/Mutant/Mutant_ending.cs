/*
 * Drives two story sequences from player and creature update hooks, with all progress kept in
 * static fields. Mutant_Ascent adds a narration object once, when a player of a Mutant story run
 * falls far enough in SB_L01. Mutant_GoodEndingHook makes sure each player has a save entry and
 * clears lizards from NSH_BOX02 once readyforending is set. After an oracle flag is set and every
 * player is in that room, it locks the exits, starts a narration, shakes the camera and emits cold
 * smoke. Its Cold hook chills every creature as the narration runs down, and the game ends when
 * one narration event is left.
 */
using BepInEx.Configuration;
using BepInEx;
using MonoMod.RuntimeDetour;
using UnityEngine;
using RWCustom;
using static Mutant.StoryMode;
using On;
using HUD;
using MoreSlugcats;
using SlugBase.SaveData;
using static AbstractPhysicalObject;

namespace Mutant
{
    public static class Mutant_Ascent
    {
        public static Mutant_Narration nshNarration;
        /// <summary>
        /// Set when the narration is added; while true, no further narration is added.
        /// </summary>
        public static bool isstartAscent;
        public static void Hook()
        {
            On.Player.Update += Player_Update;
        }

        private static void Player_Update(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig.Invoke(self, eu);
            // Checked for every player on each update after the base update: room name, a chunk
            // height of -300000 or lower, and the story character's value string.
            if (self.room.abstractRoom.name == "SB_L01" && self.firstChunk.pos.y <= -300000f && self.room.world.game.StoryCharacter.value == "Mutant")
            {
                if (!isstartAscent)
                {

                    nshNarration = new Mutant_Narration(self.room);
                    self.room.AddObject(nshNarration);
                    isstartAscent = true;

                }

            }


        }

        private static class HookHolder
        {
            public static On.Player.hook_Update updateHook;
        }


    }

    internal class Mutant_GoodEndingHook
    {
        /// <summary>
        /// Shared state for both hooks. counter holds seconds from Time.deltaTime and is reused by
        /// the locked and shocked phases. The flags advance in the order hasinitdialog, locked,
        /// shocked, beganGoodEndingTalk.
        /// </summary>
        public static bool hasinitdialog;
        public static float counter;
        public static Mutant_NSHNarration nshNarration;

        public static bool locked;
        public static bool shocked;
        public static bool beganGoodEndingTalk;
        public static ColdSmoke ColdSmoke1;
        public static ColdSmoke ColdSmoke2;
        public static ColdSmoke ColdSmoke3;

        public static void Hook()
        {
            On.Player.Update += Player_Update; 
            On.Creature.Update += Cold;
        }

      

        private static void Player_Update(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig.Invoke(self, eu);
            if (self.room != null && self.room.game.IsStorySession)
            {

                StoryGameSession storyGameSession = self.room.game.GetStorySession;
                var slugdata = storyGameSession.saveState.miscWorldSaveData.GetSlugBaseData();
                // Per-player entry keyed by mutant plus the player number. When it is missing, a
                // new one with the plugin's initial leg count is stored, so later reads find it.
                if (!slugdata.TryGet("mutant" + self.playerState.playerNumber, out MutantSaveData data))
                {
                    if (data == null) data = new MutantSaveData();
                    data.Legnumber = Plugin.initialLegnumber;

                    slugdata.Set("mutant" + self.playerState.playerNumber, data);
                }

                // While readyforending is set, every lizard in NSH_BOX02's update list is
                // destroyed on each update of each player there.
                if (data.readyforending)
                {
                    if (self.room.abstractRoom.name == "NSH_BOX02")
                    {
                        foreach (var item in self.room.updateList)
                        {
                            if (item is Lizard)
                            {
                                item.Destroy();

                            }

                        }


                    }
                }




                if (Mutant.Mutant_Oracle.NSHOracleHook.FinishedGoodEndingTalk1)
                {
                    bool shouldTalkGoodEnding = true;

                    // Needs all players realized and in NSH_BOX02; a missing creature or room
                    // yields null, which fails the name comparison.
                    foreach (AbstractCreature item in self.room.world.game.Players)
                    {
                        if ((item.realizedCreature as Player)?.room?.abstractRoom.name != "NSH_BOX02")
                        {
                            shouldTalkGoodEnding = false;
                            break;
                        }


                    }
                    // Runs once: every shortcut of the room goes into the locked list, the
                    // narration is added and the two-second timer starts.
                    if (shouldTalkGoodEnding && !hasinitdialog)
                    {
                        hasinitdialog = true;
                        self.room.lockedShortcuts.Clear();
                        for (int i = 0; i < self.room.shortcutsIndex.Length; i++)
                        {
                            self.room.lockedShortcuts.Add(self.room.shortcutsIndex[i]);

                        }
                        nshNarration = new Mutant_NSHNarration(self.room);
                        self.room.AddObject(nshNarration);
                        locked = true;
                        counter = 0f;
                    }
                    if (locked)
                    {
                        // Each call adds Time.deltaTime and the hook runs once per player, so with
                        // two players the counter passes 2 in about half the real time.
                        counter += Time.deltaTime;
                        if (counter >= 2f)
                        {
                            self.room.world.game.cameras[0].screenShake = 3f; 
                            counter = 0f;
                            locked = false;
                            shocked = true;
                        }
                    }

                    // The counter is not reset here. Once it passes 2, the first call creates
                    // three emitters, and every later call emits from all three inward (right,
                    // down, left) and plays the squirt sound.
                    if (shocked)
                    {

                        counter += Time.deltaTime;
                        if (counter >= 2f)
                        { 
                            if (ColdSmoke1 is null)
                            {
                                ColdSmoke1 = new ColdSmoke(self.room, new Vector2(105f, 315f), null);
                                ColdSmoke2 = new ColdSmoke(self.room, new Vector2(465f, 635f), null);
                                ColdSmoke3 = new ColdSmoke(self.room, new Vector2(845f, 315f), null);
                                self.room.AddObject(ColdSmoke1);
                                self.room.AddObject(ColdSmoke2);
                                self.room.AddObject(ColdSmoke3);
                            }
                            else
                            {
                                ColdSmoke1.EmitSmoke(Vector2.right * 10f, 2f);
                                ColdSmoke2.EmitSmoke(Vector2.down * 10f, 2f);
                                ColdSmoke3.EmitSmoke(Vector2.left * 10f, 2f);
                                self.room.PlaySound(SoundID.Hazer_Squirt_Smoke_LOOP, self.firstChunk);
                            }
                        }
                    }

                    if (nshNarration != null && nshNarration.events.Count > 0)
                    {
                        beganGoodEndingTalk = true;
                    }

                    if (beganGoodEndingTalk)
                    {
                        // With one narration event left, the game over is requested, and again on
                        // each update while the count stays at 1.
                        if (nshNarration.events.Count == 1)
                        {
                            self.room.world.game.GoToRedsGameOver();

                        }

                    }



                }


            }

        }

        /// <summary>
        /// Applies to every creature once the talk has begun and the counter is at least 2.
        /// Hypothermia is 1 minus remaining events over 16. For example, 8 events give 0.5: stun 20
        /// with a 151-in-1000 chance per update. 3 events give 0.8125: stun 40 at the same chance.
        /// 1 event gives 0.9375: stun 100 on every update.
        /// </summary>
        static void Cold(On.Creature.orig_Update orig, Creature self, bool eu)
        {

            orig.Invoke(self, eu);

            if (beganGoodEndingTalk && counter >= 2f )
            {
                self.Hypothermia = 1f - nshNarration.events.Count / 16f;
                if (self.Hypothermia > 0.4f && self.Hypothermia < 0.7f)
                {
                    if (Random.Range(0, 1000) <= 150)
                        self.Stun(20);

                }
                else if (self.Hypothermia >= 0.7f && self.Hypothermia < 0.9f)
                {
                    if (Random.Range(0, 1000) <= 150)
                        self.Stun(40);

                }
                else if (self.Hypothermia >= 0.9f)
                {
                    self.Stun(100);
                }
            }
            else if (beganGoodEndingTalk)
            {
                // During the talk but before the counter reaches 2, such as just after the reset
                // when the shake fires, hypothermia is held at 0.
                self.Hypothermia = 0f;
            }
           

        }


    }

}
