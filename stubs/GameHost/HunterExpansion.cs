/*
 * Stand-in for the HunterExpansion mod and its frameworks (CustomOracleTx oracle behaviours,
 * HunterExpansion.CustomOracle NSH oracle, CustomDream / CustomEffects, CustomDreamTx dream
 * treatments; EmgTx only has to exist), written from the mod's callers. NSHOracleBehaviour's
 * SeePlayer, NewAction, AddConversationEvents and Update run through the MonoMod detours
 * registered for them; CustomDreamRx.EndOfCycle asks the treatments for the coming dream.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MonoMod.RuntimeDetour;

namespace CustomOracleTx
{
    /// <summary>
    /// Imitates a custom oracle framework and an NSH oracle. CustomOracleBehaviour counts frames in
    /// the current action, takes the first player in the oracle's room as seen, and each frame
    /// hands control to its one starting sub-behaviour and then to the dialog box.
    /// NSHOracleBehaviour sends SeePlayer, NewAction, AddConversationEvents and Update through
    /// Hook.Chain, passing its plain body, and its conversation gets its events from
    /// AddConversationEvents. The encounter counters and the dream treatments are plain fields and
    /// lists. EndOfCycle walks a copy of the treatment list, so a treatment added during the walk
    /// is only asked on the next call.
    /// </summary>
    public class CustomOracleBehaviour : OracleBehavior
    {
        public CustomAction action = CustomAction.General_Idle;
        public CustomMovementBehavior movementBehavior = CustomMovementBehavior.Idle;
        public CustomSubBehaviour currSubBehavior;
        public List<CustomSubBehaviour> allSubBehaviors = new();
        public int inActionCounter;
        public int timeSinceSeenPlayer = -1;
        public float getToWorking = 1f;

        public CustomOracleBehaviour(Oracle oracle) : base(oracle)
        {
            currSubBehavior = new CustomSubBehaviour(this, CustomSubBehaviour.CustomSubBehaviourID.General);
            allSubBehaviors.Add(currSubBehavior);
        }

        public class CustomAction : ExtEnum<CustomAction>
        {
            public CustomAction(string value, bool register = false) : base(value, register)
            {
            }

            public static readonly CustomAction General_Idle = new("General_Idle", true);
            public static readonly CustomAction General_GiveMark = new("General_GiveMark", true);
        }

        public class CustomMovementBehavior : ExtEnum<CustomMovementBehavior>
        {
            public CustomMovementBehavior(string value, bool register = false) : base(value, register)
            {
            }

            public static readonly CustomMovementBehavior Idle = new("Idle", true);
            public static readonly CustomMovementBehavior Talk = new("Talk", true);
            public static readonly CustomMovementBehavior KeepDistance = new("KeepDistance", true);
            public static readonly CustomMovementBehavior Investigate = new("Investigate", true);
        }

        public class CustomSubBehaviour
        {
            public CustomOracleBehaviour owner;
            public CustomSubBehaviourID ID;
            public bool active;

            public CustomSubBehaviour(CustomOracleBehaviour owner, CustomSubBehaviourID ID)
            {
                this.owner = owner;
                this.ID = ID;
            }

            public class CustomSubBehaviourID : ExtEnum<CustomSubBehaviourID>
            {
                public CustomSubBehaviourID(string value, bool register = false) : base(value, register)
                {
                }

                public static readonly CustomSubBehaviourID General = new("General", true);
            }

            public Player player => owner.player;
            public Oracle oracle => owner.oracle;
            public CustomAction action => owner.action;
            public int inActionCounter => owner.inActionCounter;

            public CustomMovementBehavior movementBehavior
            {
                get { return owner.movementBehavior; }
                set { owner.movementBehavior = value; }
            }

            public virtual void Update()
            {
            }

            public virtual void Activate(CustomAction oldAction, CustomAction newAction)
            {
                active = true;
            }

            public virtual void Deactivate()
            {
                active = false;
            }

            public virtual void NewAction(CustomAction oldAction, CustomAction newAction)
            {
            }
        }

        /// <summary>Each frame: inActionCounter++, the first player in the room is seen (SeePlayer), the sub-behaviour and the dialog box update.</summary>
        public override void Update(bool eu)
        {
            inActionCounter++;
            if (player == null && oracle.room != null && oracle.room.PlayersInRoom.Count > 0)
            {
                player = oracle.room.PlayersInRoom[0];
                SeePlayer();
            }
            if (player != null) timeSinceSeenPlayer++;
            currSubBehavior?.Update();
            dialogBox.Update();
        }

        public virtual void SeePlayer()
        {
            timeSinceSeenPlayer = 0;
        }

        /// <summary>Tells the current sub-behaviour, then switches action (a repeat of the current action does nothing).</summary>
        public virtual void NewAction(CustomAction nextAction)
        {
            if (nextAction == action) return;
            currSubBehavior?.NewAction(action, nextAction);
            action = nextAction;
            inActionCounter = 0;
        }
    }
}

namespace HunterExpansion.CustomOracle
{
    public class NSHOracleState
    {
        public int playerEncounters;
        public int playerEncountersWithMark;
        public int playerEncountersWithoutMark;
    }

    public class NSHOracleBehaviour : CustomOracleTx.CustomOracleBehaviour
    {
        private CustomSubBehaviour subBehavior;
        public NSHConversation conversation;
        public NSHOracleState State = new NSHOracleState();
        public float killFac;
        public bool setPutDown;

        public NSHOracleBehaviour(Oracle oracle) : base(oracle)
        {
        }

        public override void SeePlayer()
        {
            Hook.Chain<Action<NSHOracleBehaviour>, Action<Action<NSHOracleBehaviour>, NSHOracleBehaviour>>(MethodBase.GetCurrentMethod(), s => s.SeePlayerBody(), (to, o) => s => to(o, s))(this);
        }

        private void SeePlayerBody()
        {
            base.SeePlayer();
        }

        public override void NewAction(CustomAction nextAction)
        {
            Hook.Chain<Action<NSHOracleBehaviour, CustomAction>, Action<Action<NSHOracleBehaviour, CustomAction>, NSHOracleBehaviour, CustomAction>>(MethodBase.GetCurrentMethod(), (s, a) => s.NewActionBody(a), (to, o) => (s, a) => to(o, s, a))(this, nextAction);
        }

        private void NewActionBody(CustomAction nextAction)
        {
            base.NewAction(nextAction);
        }

        /// <summary>Stock NSH adds no lines of its own for the ids the stand-in knows.</summary>
        public void AddConversationEvents(NSHConversation conv, Conversation.ID id)
        {
            Hook.Chain<Action<NSHOracleBehaviour, NSHConversation, Conversation.ID>, Action<Action<NSHOracleBehaviour, NSHConversation, Conversation.ID>, NSHOracleBehaviour, NSHConversation, Conversation.ID>>(MethodBase.GetCurrentMethod(), (s, c, i) => s.AddConversationEventsBody(c, i), (to, o) => (s, c, i) => to(o, s, c, i))(this, conv, id);
        }

        private void AddConversationEventsBody(NSHConversation conv, Conversation.ID id)
        {
        }

        public override void Update(bool eu)
        {
            Hook.Chain<Action<NSHOracleBehaviour, bool>, Action<Action<NSHOracleBehaviour, bool>, NSHOracleBehaviour, bool>>(MethodBase.GetCurrentMethod(), (s, e) => s.UpdateBody(e), (to, o) => (s, e) => to(o, s, e))(this, eu);
        }

        /// <summary>The CustomOracleBehaviour frame, then the conversation.</summary>
        private void UpdateBody(bool eu)
        {
            base.Update(eu);
            conversation?.Update();
        }

        /// <summary>True outside story sessions, else whether the save has the mark.</summary>
        public bool canSlugUnderstandlanguage()
        {
            StoryGameSession story = oracle.room?.game.GetStorySession;
            return story == null || story.saveState.deathPersistentSaveData.theMark;
        }

        public void PlayerEncountersWithoutMark()
        {
            State.playerEncountersWithoutMark++;
        }

        public void PlayerEncountersAdd()
        {
            State.playerEncounters++;
            State.playerEncountersWithMark++;
        }

        public void InitateConversation(Conversation.ID convoId, NSHConversationBehaviour convBehav)
        {
            conversation = new NSHConversation(this, convoId, dialogBox);
        }
    }

    public class NSHConversation : Conversation
    {
        public NSHOracleBehaviour owner;

        public NSHConversation(NSHOracleBehaviour owner, ID id, HUD.DialogBox dialogBox) : base(id, dialogBox)
        {
            this.owner = owner;
            AddEvents();
        }

        public override void AddEvents()
        {
            owner.AddConversationEvents(this, id);
        }
    }

    public class NSHConversationBehaviour : CustomOracleTx.CustomOracleBehaviour.CustomSubBehaviour
    {
        public new NSHOracleBehaviour owner;

        public NSHConversationBehaviour(NSHOracleBehaviour owner) : base(owner, CustomSubBehaviourID.General)
        {
            this.owner = owner;
        }
    }
}

namespace HunterExpansion.CustomDream
{
    public static class PlayerHooks
    {
        public static bool setRedsIllness;
    }
}

namespace HunterExpansion.CustomEffects
{
    public class RedsIllnessEffect : UpdatableAndDeletable
    {
        public Player player;

        public RedsIllnessEffect(Player player, Room room)
        {
            this.player = player;
            this.room = room;
        }
    }
}

namespace CustomDreamTx
{
    public abstract class CustomNormalDreamTx
    {
        public SlugcatStats.Name focusSlugcat;

        public CustomNormalDreamTx(SlugcatStats.Name focusSlugcat)
        {
            this.focusSlugcat = focusSlugcat;
        }

        /// <summary>The dream for the end of this cycle, or null for none.</summary>
        public abstract DreamsState.DreamID GetDream(StoryGameSession session);
    }

    public static class CustomDreamRx
    {
        public static List<CustomNormalDreamTx> treatments = new();

        public static void ApplyTreatment(CustomNormalDreamTx treatment)
        {
            treatments.Add(treatment);
        }

        /// <summary>The first non-null dream from a treatment for the session's character goes to saveState.dreamsState.upcomingDream and is returned.</summary>
        public static DreamsState.DreamID EndOfCycle(StoryGameSession session)
        {
            foreach (CustomNormalDreamTx treatment in treatments.ToArray())
            {
                if (treatment.focusSlugcat != session.saveStateNumber) continue;
                DreamsState.DreamID dream = treatment.GetDream(session);
                if (dream != null)
                {
                    session.saveState.dreamsState.upcomingDream = dream;
                    return dream;
                }
            }
            return null;
        }
    }
}

namespace EmgTx
{
    public static class EmgTxAnchor
    {
    }
}
