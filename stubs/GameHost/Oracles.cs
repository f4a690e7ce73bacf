/*
 * Stand-in for Rain World's oracles (Oracle, SSOracleBehavior with its sub-behaviours and
 * PebblesConversation) and conversations (Conversation, TextEvent), written from the mod's
 * callers. A behaviour sees the first player in the oracle's room (SeePlayer), updates its
 * sub-behaviour, conversation and own dialog box each frame; a conversation uses up one event at
 * a time: a text event shows its message for its linger frames, then is removed, and an empty
 * conversation is slated for deletion.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs an oracle as a weightless object whose update drives its behaviour. SSOracleBehavior keeps
/// the action, the counters and the conversation, and NewAction resets inActionCounter, so the
/// 30-frame mark check counts from the switch to General_GiveMark. SeePlayer, NewAction and
/// PebblesConversation.AddEvents go through On hooks before their bodies run. A conversation
/// reaches the screen only through the dialog box it was given.
/// </summary>
public class Oracle : PhysicalObject
{
    public OracleBehavior oracleBehavior;

    /// <summary>Floats (gravity 0); set oracleBehavior (e.g. new SSOracleBehavior(oracle)) and add it to the room.</summary>
    public Oracle(AbstractPhysicalObject abstractPhysicalObject, Room room) : base(abstractPhysicalObject)
    {
        this.room = room;
        // oracleBehavior is left unset here, while the game's Oracle constructor creates the
        // behaviour itself.
        gravity = 0f;
    }

    public override void Update(bool eu)
    {
        base.Update(eu);
        oracleBehavior?.Update(eu);
    }
}

public class OracleBehavior
{
    public Oracle oracle;
    public Player player;
    public HUD.DialogBox dialogBox = new HUD.DialogBox(null);

    public OracleBehavior(Oracle oracle)
    {
        this.oracle = oracle;
    }

    public virtual void Update(bool eu)
    {
    }
}

public class SSOracleBehavior : OracleBehavior
{
    public Action action = Action.General_Idle;
    public Action afterGiveMarkAction;
    public MovementBehavior movementBehavior = MovementBehavior.Idle;
    public SubBehavior currSubBehavior;
    public List<SubBehavior> allSubBehaviors = new();
    public int inActionCounter;
    public int timeSinceSeenPlayer = -1;
    public float getToWorking = 1f;
    public PebblesConversation conversation;
    public int enterRoomReactions;

    public SSOracleBehavior(Oracle oracle) : base(oracle)
    {
        currSubBehavior = new SubBehavior(this, SubBehavior.SubBehavID.General);
        allSubBehaviors.Add(currSubBehavior);
    }

    public class Action : ExtEnum<Action>
    {
        public Action(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly Action General_Idle = new("General_Idle", true);
        public static readonly Action General_GiveMark = new("General_GiveMark", true);
        public static readonly Action ThrowOut_ThrowOut = new("ThrowOut_ThrowOut", true);
    }

    public class MovementBehavior : ExtEnum<MovementBehavior>
    {
        public MovementBehavior(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly MovementBehavior Idle = new("Idle", true);
        public static readonly MovementBehavior Talk = new("Talk", true);
        public static readonly MovementBehavior KeepDistance = new("KeepDistance", true);
        public static readonly MovementBehavior Investigate = new("Investigate", true);
    }

    public class SubBehavior
    {
        public SSOracleBehavior owner;
        public SubBehavID ID;
        public bool active;

        public SubBehavior(SSOracleBehavior owner, SubBehavID ID)
        {
            this.owner = owner;
            this.ID = ID;
        }

        public class SubBehavID : ExtEnum<SubBehavID>
        {
            public SubBehavID(string value, bool register = false) : base(value, register)
            {
            }

            public static readonly SubBehavID General = new("General", true);
        }

        public Player player => owner.player;
        public Oracle oracle => owner.oracle;
        public HUD.DialogBox dialogBox => owner.dialogBox;

        public MovementBehavior movementBehavior
        {
            get { return owner.movementBehavior; }
            set { owner.movementBehavior = value; }
        }

        public virtual void Update()
        {
        }

        public virtual void Activate(Action oldAction, Action newAction)
        {
            active = true;
        }

        public virtual void Deactivate()
        {
            active = false;
        }

        public virtual void NewAction(Action oldAction, Action newAction)
        {
        }
    }

    public class ConversationBehavior : SubBehavior
    {
        public Conversation.ID convoID;

        public ConversationBehavior(SSOracleBehavior owner, SubBehavID ID, Conversation.ID convoID) : base(owner, ID)
        {
            this.convoID = convoID;
        }
    }

    public class PebblesConversation : Conversation
    {
        public SSOracleBehavior owner;
        public ConversationBehavior convBehav;

        public PebblesConversation(SSOracleBehavior owner, ConversationBehavior convBehav, ID id, HUD.DialogBox dialogBox) : base(id, dialogBox)
        {
            this.owner = owner;
            this.convBehav = convBehav;
            AddEvents();
        }

        public override void AddEvents()
        {
            On.SSOracleBehavior.PebblesConversation.AddEventsChain(s => s.AddEventsBody())(this);
        }

        /// <summary>
        /// Adds no events, unlike the game's Pebbles conversation, which fills in its lines for
        /// each conversation id.
        /// </summary>
        private void AddEventsBody()
        {
        }
    }

    /// <summary>
    /// Each frame: inActionCounter++; the first player in the room is seen (SeePlayer); the
    /// mark is given 30 frames into General_GiveMark (then afterGiveMarkAction follows); the
    /// sub-behaviour, the conversation and the dialog box update.
    /// </summary>
    public override void Update(bool eu)
    {
        inActionCounter++;
        if (player == null && oracle.room != null && oracle.room.PlayersInRoom.Count > 0)
        {
            player = oracle.room.PlayersInRoom[0];
            SeePlayer();
        }
        if (player != null) timeSinceSeenPlayer++;
        if (action == Action.General_GiveMark && inActionCounter == 30)
        {
            StoryGameSession story = oracle.room?.game.GetStorySession;
            if (story != null) story.saveState.deathPersistentSaveData.theMark = true;
            if (afterGiveMarkAction != null)
            {
                Action next = afterGiveMarkAction;
                afterGiveMarkAction = null;
                NewAction(next);
            }
        }
        currSubBehavior?.Update();
        conversation?.Update();
        dialogBox.Update();
    }

    public void SeePlayer()
    {
        On.SSOracleBehavior.SeePlayerChain(s => s.SeePlayerBody())(this);
    }

    private void SeePlayerBody()
    {
        timeSinceSeenPlayer = 0;
        SlugcatEnterRoomReaction();
    }

    public void SlugcatEnterRoomReaction()
    {
        enterRoomReactions++;
    }

    public void NewAction(Action nextAction)
    {
        On.SSOracleBehavior.NewActionChain((s, a) => s.NewActionBody(a))(this, nextAction);
    }

    /// <summary>Tells the current sub-behaviour, then switches action (a repeat of the current action does nothing).</summary>
    private void NewActionBody(Action nextAction)
    {
        if (nextAction == action) return;
        currSubBehavior?.NewAction(action, nextAction);
        action = nextAction;
        inActionCounter = 0;
    }

    public void InitateConversation(Conversation.ID convoId, ConversationBehavior convBehav)
    {
        conversation = new PebblesConversation(this, convBehav, convoId, dialogBox);
    }
}

public class Conversation
{
    public ID id;
    public List<DialogueEvent> events = new();
    public HUD.DialogBox dialogBox;
    public bool paused;
    public bool slatedForDeletion;

    public Conversation(ID id, HUD.DialogBox dialogBox)
    {
        this.id = id;
        this.dialogBox = dialogBox;
    }

    public class ID : ExtEnum<ID>
    {
        public ID(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly ID None = new("None", true);
    }

    public abstract class DialogueEvent
    {
        public Conversation owner;
        public int initialWait;
        public int age;
        public bool isActivated;

        protected DialogueEvent(Conversation owner, int initialWait)
        {
            this.owner = owner;
            this.initialWait = initialWait;
        }

        public virtual void Activate()
        {
            isActivated = true;
        }

        public virtual void Update()
        {
            if (!isActivated && age >= initialWait) Activate();
            age++;
        }

        public virtual bool IsOver => isActivated;
    }

    public class TextEvent : DialogueEvent
    {
        public string text;
        public int textLinger;

        public TextEvent(Conversation owner, int initialWait, string text, int textLinger) : base(owner, initialWait)
        {
            this.text = text;
            this.textLinger = textLinger;
        }

        public override void Activate()
        {
            base.Activate();
            owner.dialogBox?.NewMessage(text, textLinger);
        }

        /// <summary>Over textLinger frames after it started (at least one frame).</summary>
        public override bool IsOver => isActivated && age > initialWait + textLinger;
    }

    public virtual void AddEvents()
    {
    }

    /// <summary>
    /// Returns the text unchanged, while the game's version passes it through the in-game
    /// translator for the chosen language.
    /// </summary>
    public string Translate(string s)
    {
        return s;
    }

    public void Interrupt(string text, int extraLinger)
    {
        dialogBox?.Interrupt(text, extraLinger);
    }

    /// <summary>Unless paused: the first event updates and is removed once over; with no events left the conversation is slated for deletion.</summary>
    public void Update()
    {
        if (paused || slatedForDeletion) return;
        if (events.Count == 0)
        {
            Destroy();
            return;
        }
        events[0].Update();
        if (events[0].IsOver) events.RemoveAt(0);
    }

    public void Destroy()
    {
        slatedForDeletion = true;
    }
}
