/*
 * Takes over the superstructure AI's reaction when the first realized player is the Mutant
 * slugcat, replacing the stock meeting with a custom sub-behavior. SeePlayer routes into the
 * MeetMutant action, going through the mark-giving action first if the save lacks the mark.
 * NewAction then swaps in an SSOracleMeetMutant, and AddEvents supplies its lines. That
 * sub-behavior picks the first-meet or repeat conversation, grants the mark partway through the
 * first talk, raises the heart level 300 ticks later, and throws the player out once the dialog
 * has gone quiet.
 */
using SlugBase;
using System;
using System.Linq;
using UnityEngine;
using static Mutant.Plugin;
using MoreSlugcats;

namespace Mutant.Mutant_Oracle
{
	internal class SSOracleHook
	{
		/// <summary>
		/// Flag shared between the start of the conversation and the mark trigger: it is set when
		/// the first-meet talk begins and cleared once the mark is given. While it is true, the
		/// idle counter that leads to the throw-out is held back. Because it is static, it outlives
		/// any single sub-behavior instance.
		/// </summary>
		public static bool readytoMark;

		/// <summary>
		/// Attaches the three detours. Call this once, since each += adds another delegate and a
		/// second call would make every handler run twice.
		/// </summary>
		public static void Hook()
		{
            On.SSOracleBehavior.SeePlayer += SSOracleBehavior_SeePlayer;
            On.SSOracleBehavior.NewAction += SSOracleBehavior_NewAction;
            On.SSOracleBehavior.PebblesConversation.AddEvents += PebblesConversation_AddEvents;
        }

        /// <summary>
        /// Runs the stock event setup first, then appends this character's lines when the
        /// conversation ID is one of the two Mutant IDs. Any other ID keeps only what orig added.
        /// </summary>
        private static void PebblesConversation_AddEvents(On.SSOracleBehavior.PebblesConversation.orig_AddEvents orig, SSOracleBehavior.PebblesConversation self)
        {
            orig(self);

            // Queues one text event with a zero second argument and the given wait as its last
            // argument, passing the line through Translate first.
            void Say(string text, int wait = 60)
            {
                self.events.Add(new Conversation.TextEvent(self, 0, self.Translate(text), wait));
            }

            if (self.id == ConversationID.Pebbles_Mutant_FirstMeet)
            {
                // Sets the owner to talking movement while the events are being built, before any
                // line is shown.
                self.owner.movementBehavior = SSOracleBehavior.MovementBehavior.Talk;
                Say("...");
                Say("Hello,Artifact.");
                Say("I watched you all the way.");
                Say("I suppose you've come from afar with a purpose.");
                Say("But you are useless now. You have neither neurons nor pearls<LINE>and you are late. Your arrival is only dangerous for our existence.");
                Say("The reason is that your body, like me, is covered with a large number of growth organisms.");
                Say("...");
                Say("But I can't save you. I can't even save myself.");
                Say("Go to the west past the Farm Arrays, and then down into the earth where the land fissures, as deep as you can reach, <LINE>where the ancients built their temples and danced their silly rituals.");
                // Wait values above the default 60 hold these lines on screen longer.
                Say("...", 120);
                Say("Um? Wait...");
                Say("The reactor inside you is very interesting. It used to power a powerful machine.");
                Say("I saw a similar structure a long time ago, but now its insulation has peeled off.");
                Say("This means that its reaction efficiency is much lower than before, burning more fuel, and most of the energy has become heat dissipation<LINE>and it is more vulnerable to current damage.");
                Say("This idea is very good, but now, its reaction rate is far lower than your lesion speed<LINE>this structure will soon stop completely due to overheating, blocking or collapse.");
                // The mark trigger in Update fires when exactly four events remain queued. If orig
                // added no events, that is the point where this line and the three after it are
                // all that is left.
                Say("I'll try to... tweak your structure a bit.");
                Say("It may hurt a little, but it will be very intersting.", 160);
                Say("Finally, I saw the real thing. So interesting...");
                Say("Alright, I hope you can continue with your travel. I don't want to see creatures like you wriggling around in my can.");
            }
            else if (self.id == ConversationID.Pebbles_Mutant_AfterMet)
            {
                // Shown on every visit after the first, because Update picks this ID once
                // SSaiConversationsHad is nonzero.
                Say("You're actually still alive.");
                Say("But you'd better leave my can quickly.");
                Say("I think I had said that I don't want to see creatures like you wriggling around in my can.");
                Say("If you don't leave right now, I'll have to kill you.");
            }
        }

        /// <summary>
        /// Intercepts only the MeetMutant action and passes every other action to the stock
        /// handler. If the current sub-behavior already has the Meet_Mutant ID, the call does
        /// nothing, so repeated requests don't restart the meeting.
        /// </summary>
        private static void SSOracleBehavior_NewAction(On.SSOracleBehavior.orig_NewAction orig, SSOracleBehavior self, SSOracleBehavior.Action nextAction)
        {
            if (nextAction == ConversationID.MeetMutant)
            {
                if (!(self.currSubBehavior.ID == ConversationID.Meet_Mutant))
                {
                    self.inActionCounter = 0;
                    self.action = nextAction;
                    SSOracleBehavior.SubBehavior sub = null;
                    // Reuses a Meet_Mutant sub-behavior if one was created earlier, and builds a
                    // new one otherwise.
                    for (int i = 0; i < self.allSubBehaviors.Count; i++)
                    {
                        if (self.allSubBehaviors[i].ID == ConversationID.Meet_Mutant)
                        {
                            sub = self.allSubBehaviors[i];
                            break;
                        }
                    }
                    if (sub == null)
                    {
                        sub = new SSOracleMeetMutant(self);
                        self.allSubBehaviors.Add(sub);
                    }
                    // The new sub-behavior is activated before the old one is deactivated and
                    // replaced. Because action was assigned above, Activate receives MeetMutant as
                    // both arguments.
                    sub.Activate(self.action, nextAction);
                    self.currSubBehavior.Deactivate();
                    self.currSubBehavior = sub;
                }
            }
            else
            {
                orig(self, nextAction);
            }
        }

        /// <summary>
        /// Only the first realized player is checked. When that player is the Mutant slugcat, the
        /// stock reaction is skipped entirely, including while the action is already MeetMutant.
        /// </summary>
        private static void SSOracleBehavior_SeePlayer(On.SSOracleBehavior.orig_SeePlayer orig, SSOracleBehavior self)
        {

            foreach (AbstractCreature player in self.oracle.room.game.Players)
            {
                if (player.realizedCreature is Player p && p.slugcatStats.name.value == "Mutant")
                {
                    break;
                }
            }
            if (self.oracle.room.game.FirstRealizedPlayer.slugcatStats.name.value == "Mutant")
            {
                if (self.action != ConversationID.MeetMutant)
                {
                    // Raises a negative timeSinceSeenPlayer to zero before the enter-room reaction
                    // runs.
                    if (self.timeSinceSeenPlayer < 0)
                    {
                        self.timeSinceSeenPlayer = 0;
                    }
                    self.SlugcatEnterRoomReaction();
                    // If the mark is already in the death-persistent save data, the meeting starts
                    // at once. Otherwise the stock mark-giving action runs first, and
                    // afterGiveMarkAction queues MeetMutant to follow it.
                    if (self.oracle.room.game.GetStorySession.saveState.deathPersistentSaveData.theMark)
                    {
                        self.NewAction(ConversationID.MeetMutant);
                    }
                    else
                    {
                        self.NewAction(SSOracleBehavior.Action.General_GiveMark);
                        self.afterGiveMarkAction = ConversationID.MeetMutant;
                    }
                }
            }
			else
			{
				orig(self);
            }
        }

        /// <summary>
        /// Conversation sub-behavior registered under the Meet_Mutant ID, which the NewAction hook
        /// searches for so it can be reused.
        /// </summary>
        public class SSOracleMeetMutant : SSOracleBehavior.ConversationBehavior
        {
            /// <summary>
            /// Ticks counted since the mark was given. It only advances while begin is true and is
            /// held at zero otherwise.
            /// </summary>
            private int counter;
            private bool begin = false;
            /// <summary>
            /// Number of ticks with an empty dialog box after the conversation has started and
            /// while no mark is pending. A value over 30 triggers the throw-out.
            /// </summary>
            public int noMessageCount = 0;
            public bool initMessage = false;

            public SSOracleMeetMutant(SSOracleBehavior owner) : base(owner, ConversationID.Meet_Mutant, ConversationID.Pebbles_Mutant_FirstMeet)
            {
            }

            public override void Update()
            {
                if (begin)
                {
                    counter++;
                }
                else
                {
                    counter = 0;
                }
                // After 300 ticks from the mark, every player in the room gets heart level 1. The
                // timer then stops, so this happens once per mark.
                if (counter >= 300)
                {
                    foreach (Player p in owner.oracle.room.PlayersInRoom)
                    {
                        if (p != null)
                        {
                            PlayerModuleManager.PlayerModules.TryGetValue(p, out _);
                            SetHeartLevel(p, 1);
                        }
                    }
                    counter = 0;
                    begin = false;
                }
                if (player != null)
                {
                    // Starts exactly one conversation per instance, waiting until the dialog box
                    // is empty. An SSaiConversationsHad of 0 means a first meeting, which also
                    // arms readytoMark. The counter is then incremented so the next visit gets the
                    // after-met lines.
                    if (!initMessage && !dialogBox.ShowingAMessage && dialogBox.messages.Count == 0)
                    {
                        if (oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0)
                        {
                            owner.InitateConversation(ConversationID.Pebbles_Mutant_FirstMeet, this);
                            readytoMark = true;
                        }
                        else
                        {
                            owner.InitateConversation(ConversationID.Pebbles_Mutant_AfterMet, this);
                        }
                        oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad++;
                        initMessage = true;
                    }
                    // Idle ticks are only counted once a conversation has started and no mark is
                    // pending, so the pause before the mark cannot trigger the throw-out.
                    if (!readytoMark && !dialogBox.ShowingAMessage && dialogBox.messages.Count == 0 && initMessage)
                    {
                        noMessageCount++;
                    }
                    if (noMessageCount > 30)
                    {
                        // Sets getToWorking to 1 before throwing out, the reverse of the 0 that
                        // was set when the meeting began.
                        owner.getToWorking = 1f;
                        owner.NewAction(SSOracleBehavior.Action.ThrowOut_ThrowOut);
                    }
                    if (owner != null && owner.conversation != null)
                    {
                        // Events are removed from the list as they finish, so a count of exactly 4
                        // marks a fixed point in the first-meet talk. The mark action runs there
                        // and the 300-tick heart timer starts.
                        if (readytoMark && owner.conversation.events.Count == 4)
                        {
                            owner.NewAction(SSOracleBehavior.Action.General_GiveMark);
                            begin = true;
                            readytoMark = false;
                        }
                    }
                }
            }

            /// <summary>
            /// Runs the base handling first. On entering MeetMutant, it stops the owner working,
            /// switches to talking movement and starts the Moon_Mutant_FirstMeet conversation.
            /// </summary>
            public override void NewAction(SSOracleBehavior.Action oldAction, SSOracleBehavior.Action newAction)
            {
                base.NewAction(oldAction, newAction);
                if (newAction == ConversationID.MeetMutant)
                {
                    owner.getToWorking = 0f;
                    movementBehavior = SSOracleBehavior.MovementBehavior.Talk;
                    owner.InitateConversation(ConversationID.Moon_Mutant_FirstMeet, this);
                }
            }
        }
    }
}
