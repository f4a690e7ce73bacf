/*
 * Replaces parts of NSHOracleBehaviour with a separate dialogue storyline when the story character
 * is "Mutant", using MonoMod runtime hooks that Init installs. SeePlayerHook starts the
 * MeetMutant_Init action. NewActionHook then swaps in an NSHOracleMeetMutant sub-behaviour, stored
 * in the behaviour's private subBehavior field, and AddConversationEventsHook routes dialogue
 * building to that sub-behaviour. NSHOracleMeetMutant.Update picks a conversation from the saved
 * encounter count and runs frame-by-frame scripts: one kills a Red slugcat, and one plays out the
 * bad ending. UpdateHook makes the oracle shake off grabs while a conversation exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mutant.Mutant_Player;
using SlugBase.SaveData;
using UnityEngine;
using static Mutant.Plugin;
using CustomOracleTx;
using static CustomOracleTx.CustomOracleBehaviour;
using RWCustom;
using HunterExpansion.CustomOracle;
using MonoMod.RuntimeDetour;

namespace Mutant.Mutant_Oracle
{

    /// <summary>
    /// Each public static method here is a hook target. MonoMod calls it in place of the matching
    /// NSHOracleBehaviour method and passes the original as the first argument, which the hook may
    /// call or skip.
    /// </summary>
    internal class NSHOracleHook
    {
        //*****************************
        //MeetMutantTalk
        //*****************************
        public static Hook hook_SeePlayerHook;
        /// <summary>
        /// Handles of the installed detours, kept in static fields. Each one stays null when its
        /// reflection lookup in Init finds nothing.
        /// </summary>
        public static Hook hook_NewActionHook;
        public static Hook hook_AddConversationEventsHook;
        public static Hook hook_UpdateHook;

        /// <summary>
        /// Set to true once the good-ending conversation has no events left. Because it is static,
        /// it is shared by every NSHOracleMeetMutant instance and outlives any one of them.
        /// </summary>
        public static bool FinishedGoodEndingTalk1;

        public static void Init()
        {
            // The custom IDs are registered before any hook is created, so every action and
            // conversation ID compared inside the hooks already exists when a hook first fires.
            Plugin.ConversationID.RegisterValues();
            Plugin.MutantCustomAction.RegisterValues();
            Plugin.MutantCustomSubBehaviourID.RegisterValues();
            // Both sides are looked up by name. If either lookup returns null, the hook is skipped
            // without an error and the original method runs unmodified.
            MethodInfo seePlayer = typeof(NSHOracleBehaviour).GetMethod("SeePlayer", BindingFlags.Instance | BindingFlags.Public);
            MethodInfo seePlayerHook = typeof(NSHOracleHook).GetMethod("SeePlayerHook", BindingFlags.Public | BindingFlags.Static);
            if (seePlayer != null && seePlayerHook != null)
            {
                hook_SeePlayerHook = new Hook(seePlayer, seePlayerHook);
            }

            MethodInfo newAction = typeof(NSHOracleBehaviour).GetMethod("NewAction", BindingFlags.Instance | BindingFlags.Public);
            MethodInfo newActionHook = typeof(NSHOracleHook).GetMethod("NewActionHook", BindingFlags.Static | BindingFlags.Public);
            if (newAction != null && newActionHook != null)
            {
                hook_NewActionHook = new Hook(newAction, newActionHook);
            }

            // Passing explicit parameter types selects a single overload. A name-only GetMethod
            // throws AmbiguousMatchException when more than one overload shares the name.
            MethodInfo addConversationEvents = typeof(NSHOracleBehaviour).GetMethod(
                     "AddConversationEvents",
                     System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                     null,
                     new Type[] { typeof(NSHConversation), typeof(Conversation.ID) },
                     null);
            MethodInfo addConversationEventsHook = typeof(NSHOracleHook).GetMethod(
                     "AddConversationEventsHook",
                     System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            if (addConversationEvents != null && addConversationEventsHook != null)
            {
                hook_AddConversationEventsHook = new Hook(addConversationEvents, addConversationEventsHook);
            }

            MethodInfo update = typeof(NSHOracleBehaviour).GetMethod("Update", BindingFlags.Instance | BindingFlags.Public);
            MethodInfo updateHook = typeof(NSHOracleHook).GetMethod("UpdateHook", BindingFlags.Static | BindingFlags.Public);
            if (update != null && updateHook != null)
            {
                hook_UpdateHook = new Hook(update, updateHook);
            }

        }

        /// <summary>
        /// The original runs first, so the normal frame update has finished before the grab check
        /// reacts to its state.
        /// </summary>
        public static void UpdateHook(Action<NSHOracleBehaviour, bool> orig, NSHOracleBehaviour self, bool eu)
        {
            orig(self,eu);
            // The check only acts while a conversation object exists; grabs at any other time are
            // left alone.
            if (self.oracle.grabbedBy.Count > 0&&self.conversation!=null)
            {
                // The loop walks a ToArray snapshot, so it does not depend on grabbedBy staying
                // unchanged while each grasp is released.
                foreach(var grasp in self.oracle.grabbedBy.ToArray())
                    grasp.Release();
                // The conversation is paused and then interrupted with the warning line (linger
                // 60). This happens on every frame the oracle is found grabbed during a
                // conversation.
                self.conversation.paused = true;
                self.conversation.Interrupt(self.conversation.Translate("I know what you want to do, but it is a very unpleasant experience for any existence like us.<LINE>So please don't do this again."), 60);
            }
        }
        /// <summary>
        /// This hook builds the dialogue for a conversation ID. It hands the work to
        /// NSHOracleMeetMutant when that type is the active stored sub-behaviour; in every other
        /// case, including an exception, it calls the original.
        /// </summary>
        public static void AddConversationEventsHook(Action<NSHOracleBehaviour, NSHConversation, Conversation.ID> orig, NSHOracleBehaviour self, NSHConversation conv, Conversation.ID id)
            {

            try
            {
                // A null behaviour returns without calling the original, so no events are added.
                if (self == null) return;

                // When the slugcat cannot understand the language, the encounter is recorded
                // through PlayerEncountersWithoutMark. Processing does not stop there, so dialogue
                // is still built below.
                if (!self.canSlugUnderstandlanguage())
                {
                    self.PlayerEncountersWithoutMark();
                }

                // subBehavior is non-public, so it is read through reflection. Each fallback below
                // leaves the original dialogue path in place when the field or its value is
                // missing.
                var subField = typeof(NSHOracleBehaviour).GetField("subBehavior", BindingFlags.Instance | BindingFlags.NonPublic);

                if (subField == null)
                {
                    orig(self, conv, id);
                    return;
                }

                var sub = subField.GetValue(self) as CustomOracleBehaviour.CustomSubBehaviour;

                if (sub == null)
                {
                    orig(self, conv, id);
                    return;
                }

                // For the Mutant sub-behaviour, the original is skipped entirely, so only the
                // sub-behaviour's own lines are queued for the conversation.
                if (sub is NSHOracleMeetMutant mutantSub)
                {
                    mutantSub.AddConversationEvents(conv, id);
                    return;
                }
                else
                {
                    orig(self, conv, id);
                    return;
                }
            }
            catch (Exception)
            {
                // An exception from the reflection lookup or from the sub-behaviour's dialogue
                // builder lands here and falls back to the original method.
                orig(self, conv, id);
                return;
            }

        }



        /// <summary>
        /// This hook only intercepts MeetMutant_Init and MeetMutant_Talk0 and installs the Mutant
        /// sub-behaviour for them. All other actions, including the later Mutant talks, go to the
        /// original NewAction.
        /// </summary>
        public static void NewActionHook(Action<NSHOracleBehaviour, CustomOracleBehaviour.CustomAction> orig, NSHOracleBehaviour self, CustomOracleBehaviour.CustomAction nextAction)
        { 
            bool isMutantAction = nextAction == MutantCustomAction.MeetMutant_Init || nextAction == MutantCustomAction.MeetMutant_Talk0;
            if (isMutantAction)
            {

                // Requesting the current action again is a no-op. Without this check, the
                // sub-behaviour would be re-activated and the frame counter reset.
                if (nextAction == self.action) return;
                LogRePlaceHunterExpansion("new action: " + nextAction.ToString() + " (from " + self.action.ToString()+")");
                var subField = typeof(NSHOracleBehaviour).GetField("subBehavior", BindingFlags.Instance | BindingFlags.NonPublic);
                CustomOracleBehaviour.CustomSubBehaviour sub = subField.GetValue(self) as CustomOracleBehaviour.CustomSubBehaviour;
                // The outgoing sub-behaviour is told about the transition while self.action still
                // holds the old action.
                self.currSubBehavior.NewAction(self.action, nextAction);
                // The Mutant sub-behaviour is created once per oracle behaviour. It is stored in
                // the private field and added to allSubBehaviors, so later transitions reuse the
                // same instance and its flags.
                if (sub == null)
                {
                    sub = new NSHOracleMeetMutant(self);
                    subField.SetValue(self, sub);
                    self.allSubBehaviors.Add(sub);
                }
                // Activate receives the old and new actions before self.action is overwritten. The
                // previous sub-behaviour is deactivated only after the new one is active.
                sub.Activate(self.action, nextAction);
                self.currSubBehavior.Deactivate();
                self.currSubBehavior = sub;
                // Resetting inActionCounter to zero restarts the 20-frame wait that the Init
                // branch of Update checks.
                self.inActionCounter = 0;
                self.action = nextAction;

            }
            else
            {
                orig(self, nextAction);


            }
        }
        public static void SeePlayerHook(Action<NSHOracleBehaviour> orig, NSHOracleBehaviour self)
        {
            // The story character is compared by string value. For any other character, the
            // original SeePlayer runs unchanged.
            if (self.player.room.world.game.StoryCharacter.value == "Mutant")
            {
                LogRePlaceHunterExpansion("Oracle see player");

                // This calls self.NewAction, which is itself hooked, so the request reaches the
                // MeetMutant_Init branch of NewActionHook.
                self.NewAction(MutantCustomAction.MeetMutant_Init);
            }
            else orig(self);
        }


        /// <summary>
        /// This sub-behaviour drives every Mutant meeting. Its Update chooses the next talk action
        /// and runs the scripted events tied to conversation progress; NewAction starts the
        /// matching conversation; AddConversationEvents fills that conversation with lines.
        /// </summary>
        public class NSHOracleMeetMutant : NSHConversationBehaviour
        {
            /// <summary>
            /// While true, KillPlayerUpdate runs every frame during the alive-Red conversation. It
            /// is set when two events remain and cleared once the Red slugcat is dead.
            /// </summary>
            bool begin = false;
            /// <summary>
            /// While true, BadEndUpdate runs every frame. It is set when one bad-ending event
            /// remains and cleared when BadEndCounter reaches 600.
            /// </summary>
            bool endkillingbegin = false;
            public int goodendingcounter = 0;

            /// <summary>
            /// The number of BadEndUpdate calls made so far. The bad-ending timeline is keyed to
            /// exact values of this counter.
            /// </summary>
            int BadEndCounter=0;
            /// <summary>
            /// These one-shot flags make sure the shockwave and the illness effect are each added
            /// only once, even though the event count can stay at the same value for many frames.
            /// </summary>
            bool shockwaveadded = false;
            bool illnessadded = false;

            public NSHOracleMeetMutant(NSHOracleBehaviour owner) : base(owner)
            {
            }
            /// <summary>
            /// This runs each frame after the base update. Most branches react to the number of
            /// events left in the owner's conversation, so their effects line up with specific
            /// spoken lines.
            /// </summary>
            public override void Update()
            {
                base.Update();
                // Nothing happens unless there is a player, the oracle is in a room, and the
                // session is a story session.
                if (!(player != null && oracle.room != null && oracle.room.world.game.session is StoryGameSession)) return;
                // This second guard checks the session's character stats name, not the story
                // character that SeePlayerHook tested.
                if (oracle.room.world.game.session.characterStats.name.value != "Mutant") return;


                var State = owner.State;
                // After SeePlayerHook switches to Init, this branch picks the real conversation
                // from playerEncountersWithMark, which acts as a visit counter stored in the
                // oracle state.
                if (action == MutantCustomAction.MeetMutant_Init)
                {
                    // Each choice waits until more than 20 frames have passed in the Init action.
                    if (State.playerEncountersWithMark==0 && inActionCounter > 20)
                    {
                        {
                            bool hasDeadHunter = false;
                            bool hasAliveHunter = false;
                            // The scan stops at the first Red player. That player's dead or alive
                            // state alone decides which hunter flag is set.
                            foreach (AbstractCreature absplayer in oracle.room.world.game.Players)                          
                            {
                                if ((absplayer.realizedCreature as Player)?.slugcatStats.name == SlugcatStats.Name.Red)
                                {

                                    if ((absplayer.realizedCreature as Player).dead)
                                    {
                                        hasDeadHunter = true; break;
                                    }
                                    else
                                    {
                                        hasAliveHunter = true; break;
                                    }
                                }
                            }


                            // A HunterDaddy creature in the oracle's update list also counts as a
                            // dead hunter being present.
                            foreach (var daddy in oracle.room.updateList.OfType<DaddyLongLegs>())
                            {
                                if (daddy.Template.type== MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy)
                                {
                                    hasDeadHunter = true; break;
                                }
                            }
                            // An alive Red slugcat takes priority over any dead-hunter evidence.
                            // If neither is found, the plain first talk (Talk0) is used.
                            if (hasAliveHunter)
                            {
                                owner.NewAction(MutantCustomAction.MeetMutant_WithAliveHunter);
                            }
                            else if (hasDeadHunter)
                            {
                                owner.NewAction(MutantCustomAction.MeetMutant_WithHunter);
                            }
                            else
                            {
                                owner.NewAction(MutantCustomAction.MeetMutant_Talk0);
                            }
                            // Incrementing the encounter count means the next visit takes the next
                            // branch. For example, the count goes from 0 to 1, so the next visit
                            // starts Talk1.
                            owner.PlayerEncountersAdd();
                        }
                    }
                    else if (State.playerEncountersWithMark==1 && inActionCounter > 20)
                    {
                        owner.NewAction(MutantCustomAction.MeetMutant_Talk1);
                        owner.PlayerEncountersAdd();


                    }
                    else if (State.playerEncountersWithMark == 2 && inActionCounter > 20)
                    {

                        owner.NewAction(MutantCustomAction.MeetMutant_Talk2);
                        owner.PlayerEncountersAdd();


                    }
                    else if (State.playerEncountersWithMark==3 && inActionCounter > 20)
                    {
                        owner.NewAction(MutantCustomAction.MeetMutant_Talk3);
                        owner.PlayerEncountersAdd();


                    } 
                    else if (State.playerEncountersWithMark==4 && inActionCounter > 20)
                    {
                        owner.NewAction(MutantCustomAction.MeetMutant_Talk4);
                        owner.PlayerEncountersAdd();


                    }                    
                    else if (State.playerEncountersWithMark == 5 && inActionCounter > 20)
                    {
                        // Count 5 does not increment, so every later visit repeats one of the two
                        // endings. The bad ending is chosen only for a Mutant slugcat that has a
                        // player module and a heart level other than 1; for example, heart level 2
                        // leads to the bad ending.
                        if (player.slugcatStats.name.value == "Mutant" && PlayerModuleManager.PlayerModules.TryGetValue(player, out _) && GetHeartLevel(player) != 1)
                        {
                            owner.NewAction(MutantCustomAction.MeetMutant_Talk5_badeng);

                        }
                        else
                        {
                            owner.NewAction(MutantCustomAction.MeetMutant_Talk5_goodeng);

                        }
                    }

                }
                else if (action == MutantCustomAction.MeetMutant_WithAliveHunter)
                {
                    // The kill routine only runs once begin has been set near the end of this
                    // conversation.
                    if (begin) KillPlayerUpdate();

                    // The alive-Red conversation queues 11 events. The shockwave fires when 10
                    // remain, the illness effect starts at 9, and the kill routine starts at 2.
                    if (owner.conversation?.events.Count == 10 && !shockwaveadded)
                    {
                        shockwaveadded = true;
                        oracle.room.AddObject(new ShockWave(oracle.firstChunk.pos, 1000, 1000, 5, false));
                    }
                    // The illness effect is attached to the first Red player found. If no Red
                    // player is found, the flag is still marked, so the effect is never tried
                    // again.
                    if (owner.conversation?.events.Count == 9 && !illnessadded)
                    {
                        illnessadded = true;
                        Player hunter = null;
                        foreach (AbstractCreature absplayer in oracle.room.world.game.Players)
                        {
                            if ((absplayer.realizedCreature as Player)?.slugcatStats.name == SlugcatStats.Name.Red)
                            {
                                hunter = absplayer.realizedCreature as Player;
                                break;
                            }
                        }
                        if (hunter != null)
                        {
                            // The static illness flag is raised here and lowered again in
                            // KillPlayerUpdate once the hunter is dead.
                            HunterExpansion.CustomDream.PlayerHooks.setRedsIllness = true;
                            HunterExpansion.CustomEffects.RedsIllnessEffect effect = new HunterExpansion.CustomEffects.RedsIllnessEffect(hunter, oracle.room);
                            oracle.room.AddObject(effect);

                        }

                    }

                    if(owner.conversation?.events.Count == 2)
                    {
                        begin = true;
                    }


                }
                else if (action == MutantCustomAction.MeetMutant_Talk4)
                {
                    // When Talk4 has no events left, every story-session player is marked as ready
                    // for the ending in SlugBase save data. This repeats each frame until the
                    // cleanup below clears the conversation.
                    if (owner.conversation?.events.Count == 0)
                    {
                        foreach (AbstractCreature absplayer in oracle.room.world.game.Players)
                        {
                            if ((absplayer.realizedCreature as Player)?.room != null && (absplayer.realizedCreature as Player).room.game.IsStorySession)
                            {
                                // The save data comes from the player's own room game, which this
                                // branch has just confirmed is a story session.
                                StoryGameSession storycurrentGameSession = (absplayer.realizedCreature as Player).room.game.GetStorySession;
                                var slugBaseData = storycurrentGameSession.saveState.miscWorldSaveData.GetSlugBaseData();

                                // Each player has a separate save key built from the player
                                // number; for example, player 0 uses "mutant0".
                                if (!slugBaseData.TryGet("mutant" + (absplayer.realizedCreature as Player).playerState.playerNumber.ToString(), out MutantSaveData savedata))
                                {

                                    // When TryGet fails, savedata may be null, so a fresh record
                                    // is created and seeded with initialLegnumber before the flag
                                    // is set.
                                    if (savedata == null) savedata = new MutantSaveData();
                                    savedata.Legnumber = initialLegnumber;


                                }

                                // Writing the same flag and key again on later frames changes
                                // nothing, which keeps the repeated per-frame run harmless.
                                savedata.readyforending = true;

                                slugBaseData.Set("mutant" + (absplayer.realizedCreature as Player).playerState.playerNumber.ToString(), savedata);




                            }
                        }
                        // After Talk4, the oracle goes back to working and its movement switches
                        // to idle.
                        owner.getToWorking = 1f;
                        movementBehavior = CustomMovementBehavior.Idle;

                    }
                }

                else if (action == MutantCustomAction.MeetMutant_Talk5_badeng)
                {
                    // The bad-ending sequence starts once the conversation's final line is reached
                    // and keeps running until BadEndUpdate clears endkillingbegin.
                    if (endkillingbegin)
                    {
                        BadEndUpdate();
                    }



                    // The bad-ending conversation queues 14 events. A count of 1 means only "Good
                    // night, my little messenger." remains.
                    if (owner.conversation.events.Count == 1)
                    {
                        endkillingbegin = true;
                    }


                }
                else if (action == MutantCustomAction.MeetMutant_Talk5_goodeng)
                {
                    // The good-ending flag is raised once the good-ending conversation has run out
                    // of events.
                    if (owner.conversation.events.Count == 0)
                    {
                        FinishedGoodEndingTalk1 = true;
                    }
                }
                // Every talk action except the two endings is cleaned up here once its
                // conversation is slated for deletion. The oracle returns to working, and its
                // movement goes back to idle.
                if ((action == MutantCustomAction.MeetMutant_Talk0 || action == MutantCustomAction.MeetMutant_WithHunter || action == MutantCustomAction.MeetMutant_WithAliveHunter || 
                    action == MutantCustomAction.MeetMutant_Talk1 || action == MutantCustomAction.MeetMutant_Talk2 || action == MutantCustomAction.MeetMutant_Talk3 || action == MutantCustomAction.MeetMutant_Talk4) 
                    && owner.conversation != null && owner.conversation.slatedForDeletion)
                {

                    owner.conversation = null;
                    owner.getToWorking = 1f;
                    movementBehavior = CustomMovementBehavior.Idle;
                }


            }
            /// <summary>
            /// This is called on each action change. It sets whether the oracle keeps working, sets
            /// the movement style, and starts the conversation whose ID matches the new action; the
            /// conversation's lines come from AddConversationEvents.
            /// </summary>
            public override void NewAction(CustomOracleBehaviour.CustomAction oldAction, CustomOracleBehaviour.CustomAction newAction)
            {
                base.NewAction(oldAction, newAction);
                if (newAction == MutantCustomAction.MeetMutant_Talk0)
                {
                    // A getToWorking value of 0 pulls the oracle off its work for the talk. The
                    // idle branches below set it back to 1.
                    owner.getToWorking = 0f;
                    movementBehavior = CustomMovementBehavior.Talk;
                    owner.InitateConversation(Plugin.ConversationID.NSH_Mutant_Talk0, this);

                }
                else if (newAction == MutantCustomAction.MeetMutant_WithHunter)
                {
                    owner.getToWorking = 0f;
                    // Only the dead-hunter conversation keeps its distance instead of approaching
                    // to talk.
                    movementBehavior = CustomMovementBehavior.KeepDistance;
                    owner.InitateConversation(Plugin.ConversationID.NSH_Mutant_TalkWithHunter, this);

                }
                else if (newAction == MutantCustomAction.MeetMutant_WithAliveHunter)
                {
                    owner.getToWorking = 0f;
                    movementBehavior = CustomMovementBehavior.Talk;
                    owner.InitateConversation(Plugin.ConversationID.NSH_Mutant_TalkWithAliveHunter, this);
                }
                else if (newAction == MutantCustomAction.MeetMutant_Talk1)
                {
                    owner.getToWorking = 0f;
                    movementBehavior = CustomMovementBehavior.Talk;
                    owner.InitateConversation(Plugin.ConversationID.NSH_Mutant_Talk1, this);

                }
                else if (newAction == MutantCustomAction.MeetMutant_Talk2)
                {
                    owner.getToWorking = 0f;
                    movementBehavior = CustomMovementBehavior.Talk;
                    owner.InitateConversation(Plugin.ConversationID.NSH_Mutant_Talk2, this);


                }
                else if (newAction == MutantCustomAction.MeetMutant_Talk3)
                {
                    owner.getToWorking = 0f;
                    movementBehavior = CustomMovementBehavior.Talk;
                    owner.InitateConversation(Plugin.ConversationID.NSH_Mutant_Talk3, this);

                }
                else if (newAction == MutantCustomAction.MeetMutant_Talk4)
                {
                    owner.getToWorking = 0f;
                    movementBehavior = CustomMovementBehavior.Talk;
                    owner.InitateConversation(Plugin.ConversationID.NSH_Mutant_Talk4, this);


                }

                else if (newAction == MutantCustomAction.MeetMutant_Talk5_badeng)
                {
                    owner.getToWorking = 0f;
                    movementBehavior = CustomMovementBehavior.Talk;
                    owner.InitateConversation(Plugin.ConversationID.NSH_Mutant_Talk5_badend, this);

                }
                else if (newAction == MutantCustomAction.MeetMutant_Talk5_goodeng)
                {
                    // The good ending is the only talk that leaves getToWorking at 1 while a
                    // conversation starts.
                    owner.getToWorking = 1f;
                    movementBehavior = CustomMovementBehavior.Talk;
                    owner.InitateConversation(Plugin.ConversationID.NSH_Mutant_Talk5_goodend, this);

                }
                else if (newAction == CustomOracleBehaviour.CustomAction.General_GiveMark)
                {
                    owner.getToWorking = 0f;

                }
                else if (newAction == CustomOracleBehaviour.CustomAction.General_Idle)
                {
                    owner.getToWorking = 1f;
                }
            }
            /// <summary>
            /// This fills the conversation with text lines for the given ID. Every line uses an
            /// initial wait of 0 and a linger of 60 except two in the alive-Red conversation.
            /// Update's event-count thresholds depend on how many lines each branch queues.
            /// </summary>
            public void AddConversationEvents(NSHConversation conv, Conversation.ID id)
            {
                // heartnumber is 0 unless a player with a module has heart level 1 (value 1) or
                // heart level 2 (value -1). With several players, the last matching one wins; for
                // example, players at levels 1 then 2 give -1.
                int heartnumber = 0;
                foreach (AbstractCreature absplayer in conv.owner.oracle.room.world.game.Players)
                {
                    if (absplayer.realizedCreature is Player && PlayerModuleManager.PlayerModules.TryGetValue(absplayer.realizedCreature as Player, out _))
                    {
                        if (Plugin.GetHeartLevel(absplayer.realizedCreature as Player) == 1)
                        {
                            heartnumber = 1;
                        }
                        else if(Plugin.GetHeartLevel(absplayer.realizedCreature as Player) == 2)
                        {
                            heartnumber = -1;
                        }
                    }
                }
                  // Talk0 is the only conversation whose content depends on heartnumber.
                  if (id == Plugin.ConversationID.NSH_Mutant_Talk0)
                {
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Little Messenger, how did you come back?"), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Oh... You look terrible!"), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("..."), 60));
                    // The switch adds one line for each heart case (two for -1), so the total
                    // length of Talk0 varies with the heart level.
                    switch (heartnumber)
                    {
                        case -1:
                            conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Even far beyond my imagination..."), 60));
                            conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("..."), 60));
                            break;
                        case 1:
                            conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("It seems that someone once blasted your body violently. Although it looks very painful, it really works."), 60));

                            break;
                        default:
                            conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("As bad as when you left..."), 60));
                            break;


                    }

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I'm sorry<LINE>I just hope you can have a means to protect yourself when facing the brutal natural environment..."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Now that you have chosen to come back to me, I will be responsible for my experiment<LINE>I caused the mistakes in your body, and I wont't longer ignore you once again."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("If you expect my reward...<LINE>congratulations, brave little Messenger, you have done it."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Now you can take a good look inside me, but please understand that I don't want you to go too deep or leave here."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("After all, it is easy for the creature in your body to become a devil."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Also, I don't expect you to control yourself, but at least don't eat too recklessly, OK?<LINE>this is also for your health. I don't want to see things like that happen again."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("If you need me, I will always be here, my little messenger."), 60));
                }
                else if (id == Plugin.ConversationID.NSH_Mutant_TalkWithHunter)
                {

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Little Messenger, how did you come back?"), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Oh... You brought me a gift..."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("The creature you brought back is actually your successor."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I'm sorry it didn't accent. Of course, this regret also includes you, my little messenger<LINE>after that, you were already on the brink of death, but you didn't choose to accent."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Now that you have chosen to come back to me, I will be responsible for my experiment<LINE>I caused the mistakes in your body, and I wont't longer ignore you once again."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("You brought your successor back. Can I take your task as completed? Thank you, brave little messenger."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Even if the task is not completed, it doesn't matter. I'll learn a lesson."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Now you can take a good look inside me, but please understand that I can't let you go too deep or leave here."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("After all, it is easy for the creature in your body to become a devil."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Please put it at will, but it's better not to be too remote. When the time is right, I will let you live in another way."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("If you need me, I will always be here. If you want, you can look at me more."), 60));
                }
                else if (id == Plugin.ConversationID.NSH_Mutant_TalkWithAliveHunter)
                {
                    // This list has 11 events. Update counts down against it to add the shockwave
                    // at 10, the illness at 9, and to start the kill routine at 2.
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Little Messenger, how did you come back?"), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("You also brought me an... Unusual guest."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("A guest ... who is unlikely to show up here."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I mean,if my mmmmeeeeemory is not wrooooooong..."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("........."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I see."), 60));
                    // This line and the next use a linger of 0 instead of 60.
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I seeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeeee"), 0));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("e҉̖̭͕̮̃́̍͢͡ŗ̵̘̗͕̰͗̎͠ͅr̵̤͔͍̄̉̄͜͝o̸̡̮̥̯͇͆̾̾̔͡r̵̨̞͉͖̳̓̌͝/̵̡͖̙̬̳̎͗͞/̷̧͎̱̟͉̓́̌̃́͞e҉̡̣̲͊̋͋͠r̶̨̖͖҇̋͌r҈̳̪͍̫̒͐͋̎͢͞ͅȍ̵͇̮̭͎̤͌̓͐͜͝r̴̨̘̖͋̀̕/̷̡̫͇͉̊̐̀̄̐͞/̶̩̝͍̅̑̔̋͜͠e̷̘̗̲̯͒̍̇͢͠r̷͚̝̪̥҇̀͒̏̌͗͢ṙ̵̨̩̯̌̐͝o̷̧̠̝̗̓̌͞r̷̨̦̱̙͓̥͛̿͝"), 0));


                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Start reality dissociation fix..."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Repair the paradox of world time..."), 60));


                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Fix completed."), 60));
                }
                else if (id == Plugin.ConversationID.NSH_Mutant_Talk1)
                {

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Hello, little messenger."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("What do you think?"), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("If there are some bad memories for you, you can go to my shell to rela.,<LINE>You can also go to my boxroom to have a look, or go to the Multistage Amplifierr to play."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I won't stop you now."), 60));

                }
                else if (id == Plugin.ConversationID.NSH_Mutant_Talk2)
                {

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Hello, little messenger."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("How much do you know about your corruption?"), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("They are created by me with a specific set of permutations. As you can see, they are highly integrated with organisms.<LINE>But at the cost, it requires more energy."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("And they are very restless."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I hope I won't be infected like five pebbles.<LINE>And I won't try it again in the future."), 60));




                }
                else if (id == Plugin.ConversationID.NSH_Mutant_Talk3)
                {
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Hello, little messenger."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Sometimes I still think of those mistakes before."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("When the index is higher than expected for the first time, when corruption erupts from your head for the first time, and finally the tentacles grow out for the first time,<LINE>instead of stopping, I implanted a biomass reactor into your body."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I think corruption and biomass reactors are the source of your pain. One makes you feel pain day and night, and the other makes you want to die."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I didn't know what I had done until you lay on the ground motionless at last."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("At that time, your body was full of neurons, and corruption was digesting neurons and eroding your body."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I had no choice."), 60));

                }
                else if (id == Plugin.ConversationID.NSH_Mutant_Talk4)
                {
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Hello, little messenger."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Do you know about your successor?"), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("After you, I learned a lesson. When I created it, I strengthened it strictly according to the simulated dose."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("This makes it less fortified than you, and makes it impossible to use biomass reactors."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("It will be burnt to ashes."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("That's why it's shorter than you."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("But at least it suffered much less than you."), 60));






                }
                else if (id == Plugin.ConversationID.NSH_Mutant_Talk5_badend)
                {
                    // This list has 14 events. Update starts BadEndUpdate when one event remains.
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("......"), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Is it still too late..."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("The medical plan is still under development, but you can't wait for that time."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("How much consciousness do you have? Can you still control your body? Or...<LINE>from the beginning to the end, it is corruption that controls your body?"), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I am too optimistic about your situation."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("No, this is my dereliction of duty."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("It was me who tortured you when you were in great pain"), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("It was me who gave you up when you needed help most"), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("It was me who forced you to stay in the world when you needed a relief."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I have to admit that I am as selfish as my maker."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("..."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("..."), 60));

                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I can't let you stay here anymore."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Good night, my little messenger."), 60));

                }
                else if (id == Plugin.ConversationID.NSH_Mutant_Talk5_goodend)
                {
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Hello, little messenger."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("I have created a room for you only."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("Go and see your new home. It's deep in my collection box."), 60));
                    conv.events.Add(new Conversation.TextEvent(conv, 0, conv.Translate("If you still want to walk around, please help yourself."), 60));


                }
            }

            /// <summary>
            /// This runs every frame while begin is true. It charges the owner's killFac until the
            /// first Red player dies, then removes the illness effect and stops itself.
            /// </summary>
            public void KillPlayerUpdate()
            {
                Player hunter = null;
                foreach (AbstractCreature absplayer in oracle.room.world.game.Players)
                {
                    if ((absplayer.realizedCreature as Player)?.slugcatStats.name == SlugcatStats.Name.Red)
                    {
                        hunter = absplayer.realizedCreature as Player;
                        break;
                    }
                }
                // With no Red player present, nothing happens and begin stays set.
                if (hunter == null) return;
                // Charging continues while the hunter is alive and in the oracle's room. The
                // killFac check above 0.5 also lets a charge that is already past halfway keep
                // going.
                if ((!hunter.dead || owner.killFac > 0.5f) && hunter.room == oracle.room)
                {
                    // Adding 0.025 per frame means killFac reaches about 1 after roughly 40
                    // frames.
                    owner.killFac += 0.025f;

                    // On reaching 1, the hunter is knocked in a random direction at speed 12,
                    // surrounded by 20 white sparks, and killed. killFac then goes back to 0.
                    if (owner.killFac >= 1f )
                    {
                        hunter.mainBodyChunk.vel += Custom.RNV() * 12f;
                        for (int i = 0; i < 20; i++)
                        {
                            oracle.room.AddObject(new Spark(hunter.mainBodyChunk.pos, Custom.RNV() * UnityEngine.Random.value * 40f, new Color(1f, 1f, 1f), null, 30, 120));
                        }
                        hunter.Die();


                        // Because killFac is reset after the kill, the next frame sees a dead
                        // hunter with killFac 0 and takes the cleanup branch.
                        owner.killFac = 0f;
                    }
                }
                else
                {
                    // Once the hunter is dead, every RedsIllnessEffect in the room is destroyed,
                    // the static illness flag is lowered, and begin is cleared, so this routine is
                    // not called again.
                    if (hunter.dead)
                    {
                        foreach (var effects in oracle.room.updateList)
                        {
                            if (effects is HunterExpansion.CustomEffects.RedsIllnessEffect)
                            {
                                effects.Destroy();
                            }
                        }
                        HunterExpansion.CustomDream.PlayerHooks.setRedsIllness = false;
                        begin = false;
                    }
                    // When the routine is not charging, killFac decays by 20% per frame; for
                    // example, 0.5 falls to 0.4 and then to 0.32.
                    owner.killFac *= 0.8f;
                    movementBehavior = CustomMovementBehavior.KeepDistance;
                }
                return;


            }

            /// <summary>
            /// This runs once per frame after the bad-ending talk reaches its last line.
            /// BadEndCounter counts the frames. At 30 a sound plays, from 31 to 439 the player is
            /// pulled in, hits land at 300 and 370, the player dies at 440 and the game goes to the
            /// Reds game over, and the routine ends at 600.
            /// </summary>
            public void BadEndUpdate()
            {
                // The list only ever holds this behaviour's own player, so each loop below runs
                // once.
                List<Player> players = new List<Player>();
                players.Add(player);
                // From frame 31 to frame 439, the player is stunned each frame and pulled toward
                // tile (24, 14).
                if (BadEndCounter > 30&& BadEndCounter<440)
                {
                    movementBehavior = CustomMovementBehavior.Investigate;
                    foreach (var player in players)
                    {
                        player.Stun(20);
                        // The pull direction is clamped to length 40 and divided by 40, then
                        // scaled by 3.2 and by a ramp. For example, at counter 90 the ramp is
                        // InverseLerp(20, 160, 90) = 0.5, so the pull adds up to 1.6 speed per
                        // frame.
                        player.mainBodyChunk.vel += Vector2.ClampMagnitude(oracle.room.MiddleOfTile(24, 14) - player.mainBodyChunk.pos, 40f) / 40f * 3.2f * Mathf.InverseLerp(20f, 160f, (float)BadEndCounter);
                    }
                }
                // The telekinesis sound marks the start of the pull.
                if (BadEndCounter == 30)
                {
                    oracle.room.PlaySound(SoundID.SS_AI_Give_The_Mark_Telekenisis, 0,1,1);
                }

                // The first hit at frame 300 stuns the player, adds white and player-coloured
                // sparks, and plays a boom.
                if (BadEndCounter == 300)
                {

                    foreach (var player in players)
                    {
                        player.Stun(40);
                        for (int j = 0; j < 20; j++)
                        {
                            oracle.room.AddObject(new Spark(player.mainBodyChunk.pos, Custom.RNV() * UnityEngine.Random.value * 40f, new Color(1f, 1f, 1f), null, 30, 120));
                            oracle.room.AddObject(new Spark(player.mainBodyChunk.pos, Custom.RNV() * UnityEngine.Random.value * 40f, PlayerGraphics.JollyColor(player.playerState.playerNumber,0), null, 30, 120));
                        }
                        if (player.slugcatStats.name.value == "Mutant")
                        {
                            PlayerModuleManager.PlayerModules.TryGetValue(player, out var module);
                            // For a Mutant player, a singularity bomb object is created at the
                            // player's position, added to the room's abstract room, and realized
                            // there.
                            var bomb = new AbstractPhysicalObject(oracle.room.world, MoreSlugcats.MoreSlugcatsEnums.AbstractObjectType.SingularityBomb, null, player.abstractCreature.pos, oracle.room.world.game.GetNewID());
                            oracle.room.abstractRoom.AddEntity(bomb);
                            bomb.RealizeInRoom();

                            // The module is marked with an empty body, and the heart level is set
                            // to 0.
                            module.isbodyempty = true;

                            Plugin.SetHeartLevel(player, 0);
                        }
                    }
                    oracle.room.PlaySound(SoundID.SS_AI_Give_The_Mark_Boom, 0, 1, 1);
                }
                // The second hit at frame 370 repeats the stun and sparks.
                if (BadEndCounter == 370)
                {

                    foreach (var player in players)
                    {
                        player.Stun(40);
                        for (int j = 0; j < 20; j++)
                        {
                            oracle.room.AddObject(new Spark(player.mainBodyChunk.pos, Custom.RNV() * UnityEngine.Random.value * 40f, new Color(1f, 1f, 1f), null, 30, 120));
                            oracle.room.AddObject(new Spark(player.mainBodyChunk.pos, Custom.RNV() * UnityEngine.Random.value * 40f, PlayerGraphics.JollyColor(player.playerState.playerNumber, 0), null, 30, 120));
                        }
                        if (player.slugcatStats.name.value == "Mutant")
                        {

                            PlayerModuleManager.PlayerModules.TryGetValue(player, out var module);

                            // For a Mutant player, ReduceLeg is called with -1 and the module is
                            // marked with an empty head.
                            Mutant_Hook.ReduceLeg(player, -1);
                            module.isheadempty = true;
                        }
                    }
                    oracle.room.PlaySound(SoundID.SS_AI_Give_The_Mark_Boom, 0, 1, 1);
                }
                // At frame 440, the player is stunned and killed, and the game then jumps to the
                // Reds game over.
                if (BadEndCounter == 440)
                {
                    foreach (var player in players)
                    {
                        player.Stun(40);
                        for (int j = 0; j < 20; j++)
                        {
                            oracle.room.AddObject(new Spark(player.mainBodyChunk.pos, Custom.RNV() * UnityEngine.Random.value * 40f, new Color(1f, 1f, 1f), null, 30, 120));
                        }
                        player.Die();

                        // The first camera's HUD text prompt has gameOverMode turned off right
                        // after the death.
                        player.room.world.game.cameras[0].hud.textPrompt.gameOverMode = false;

                    }
                    oracle.room.PlaySound(SoundID.SS_AI_Give_The_Mark_Boom, 0, 1, 1);

                    owner.oracle.room.world.game.GoToRedsGameOver();
                }
                // From frame 401 to 579, unless the owner's setPutDown is already set, the
                // player's body chunks are pushed upward each frame.
                if (BadEndCounter > 400 && BadEndCounter < 580 && players.Count != 0 && !owner.setPutDown)
                {
                    foreach (var player in players)
                    {
                        // By frame 401, InverseLerp(300, 380, counter) is already 1, so the main
                        // chunk gains 0.85 upward speed per frame and the second chunk gains 0.8.
                        player.mainBodyChunk.vel += 0.8f * Vector2.up + 0.05f * Vector2.up * Mathf.InverseLerp(300f, 380f, (float)BadEndCounter);
                        player.bodyChunks[1].vel += 0.8f * Vector2.up;
                        // Once the main chunk is at height 95 or lower, setPutDown is set, and
                        // that ends the upward push on later frames.
                        if (player.mainBodyChunk.pos.y <= 95f)
                        {
                            owner.setPutDown = true;
                        }


                    }
                }
                // After frame 400, the oracle switches to the talk movement and the player's mark
                // is kept visible.
                if (BadEndCounter > 400 && players.Count != 0)
                {
                    movementBehavior = CustomMovementBehavior.Talk;
                    foreach (var player in players)
                    {
                        // The ramp here is (500 - counter) / 200 clamped to [0, 1]; for example,
                        // counter 450 gives 0.25. Because of Mathf.Max, this ramp never lowers an
                        // alpha that is already higher.
                        if (player.graphicsModule != null) (player.graphicsModule as PlayerGraphics).markAlpha = Mathf.Max((player.graphicsModule as PlayerGraphics).markAlpha, Mathf.InverseLerp(500f, 300f, (float)BadEndCounter));
                    }
                }
                // At frame 600, the conversation is unpaused if it exists, and clearing
                // endkillingbegin stops all further calls.
                if (BadEndCounter >= 600)
                {
                    if (owner.conversation != null) owner.conversation.paused = false;
                    endkillingbegin = false;
                }
                    // The counter advances after all checks, so the first call sees 0 and each
                    // exact-frame event fires only once.
                    BadEndCounter++;
     
            }
        }
    }
}
