/*
 * Stand-in for Rain World's objects and creatures (abstract objects, BodyChunk, PhysicalObject,
 * items, Creature, Player, SlugcatStats, creature templates and states, MoreSlugcats enums),
 * written from the mod's callers. Plain behaviour: chunks fall by gravity and stop at solid
 * tiles, creatures die, stun (the larger value wins, counted down each frame) and grab, a player
 * reads nextInput into input[0] each frame and eats.
 */
using System;
using System.Collections.Generic;
using RWCustom;
using UnityEngine;

/// <summary>
/// Imitates Rain World's physical world for the host. Abstract objects realize into physical ones,
/// and every hookable method (Update, Die, Violence, ThrowObject and the others) sends its call
/// through its On hook chain before the plain body runs, so detours wrap the stub's behaviour. Each
/// frame, chunks fall by gravity and stop at solid tiles, and creatures count down their stun. A
/// player takes nextInput as its newest input, can grab and throw, and fills its stomach up to
/// maxFood.
/// </summary>
public interface IPlayerEdible
{
    int BitesLeft { get; }
    int FoodPoints { get; }
    bool Edible { get; }
    bool AutomaticPickUp { get; }
    void BitByPlayer(Creature.Grasp grasp, bool eu);
    void ThrowByPlayer();
}

public class AbstractPhysicalObject
{
    public World world;
    public AbstractObjectType type;
    public PhysicalObject realizedObject;
    public WorldCoordinate pos;
    public EntityID ID;
    public AbstractRoom Room;
    public List<AbstractObjectStick> stuckObjects = new();

    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID)
    {
        this.world = world;
        this.type = type;
        this.realizedObject = realizedObject;
        this.pos = pos;
        this.ID = ID;
    }

    public class AbstractObjectType : ExtEnum<AbstractObjectType>
    {
        public AbstractObjectType(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly AbstractObjectType Creature = new("Creature", true);
        public static readonly AbstractObjectType Rock = new("Rock", true);
        public static readonly AbstractObjectType Spear = new("Spear", true);
        public static readonly AbstractObjectType DangleFruit = new("DangleFruit", true);
        public static readonly AbstractObjectType Mushroom = new("Mushroom", true);
        public static readonly AbstractObjectType KarmaFlower = new("KarmaFlower", true);
        public static readonly AbstractObjectType SSOracleSwarmer = new("SSOracleSwarmer", true);
        public static readonly AbstractObjectType SeedCob = new("SeedCob", true);
        public static readonly AbstractObjectType DartMaggot = new("DartMaggot", true);
        public static readonly AbstractObjectType EggBugEgg = new("EggBugEgg", true);
        public static readonly AbstractObjectType Oracle = new("Oracle", true);
    }

    public class AbstractObjectStick
    {
        public AbstractPhysicalObject A;
        public AbstractPhysicalObject B;
        public bool deactivated;

        public AbstractObjectStick(AbstractPhysicalObject A, AbstractPhysicalObject B)
        {
            this.A = A;
            this.B = B;
            A.stuckObjects.Add(this);
            B.stuckObjects.Add(this);
        }

        public void Deactivate()
        {
            deactivated = true;
            A.stuckObjects.Remove(this);
            B.stuckObjects.Remove(this);
        }
    }

    /// <summary>Makes the realized object for the stock item types; unknown types stay unrealized.</summary>
    public virtual void Realize()
    {
        if (realizedObject != null) return;
        if (type == AbstractObjectType.Spear) realizedObject = new Spear(this);
        else if (type == AbstractObjectType.Rock) realizedObject = new Rock(this);
        else if (type == AbstractObjectType.DangleFruit) realizedObject = new DangleFruit(this);
        else if (type == AbstractObjectType.Mushroom) realizedObject = new Mushroom(this);
        else if (type == AbstractObjectType.KarmaFlower) realizedObject = new KarmaFlower(this);
        else if (type == AbstractObjectType.SSOracleSwarmer) realizedObject = new OracleSwarmer(this);
        else if (type == AbstractObjectType.SeedCob) realizedObject = new SeedCob(this);
        else if (type == AbstractObjectType.DartMaggot) realizedObject = new DartMaggot(this);
        else if (type == AbstractObjectType.EggBugEgg) realizedObject = new EggBugEgg(this);
        else if (type == MoreSlugcats.MoreSlugcatsEnums.AbstractObjectType.JokeRifle) realizedObject = new JokeRifle(this);
    }

    /// <summary>Realizes and places the object in the realized room it was added to (AbstractRoom.AddEntity).</summary>
    public void RealizeInRoom()
    {
        Realize();
        if (realizedObject != null && Room != null && Room.realizedRoom != null)
        {
            realizedObject.PlaceInRoom(Room.realizedRoom);
        }
    }
}

public class AbstractConsumable : AbstractPhysicalObject
{
    public AbstractConsumable(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID) : base(world, type, realizedObject, pos, ID)
    {
    }
}

public class AbstractSpear : AbstractPhysicalObject
{
    public float hue;
    public bool explosive;

    public AbstractSpear(World world, Spear realizedObject, WorldCoordinate pos, EntityID ID, bool explosive) : base(world, AbstractObjectType.Spear, realizedObject, pos, ID)
    {
        this.explosive = explosive;
    }
}

public class AbstractCreature : AbstractPhysicalObject
{
    public CreatureTemplate creatureTemplate;
    public CreatureState state;
    public AbstractCreatureAI abstractAI;

    public AbstractCreature(World world, CreatureTemplate creatureTemplate, Creature realizedCreature, WorldCoordinate pos, EntityID ID) : base(world, AbstractObjectType.Creature, realizedCreature, pos, ID)
    {
        this.creatureTemplate = creatureTemplate;
        if (creatureTemplate.type == CreatureTemplate.Type.Slugcat) state = new PlayerState(this, 0, null, false);
        else state = new HealthState(this);
    }

    public Creature realizedCreature => realizedObject as Creature;

    public override void Realize()
    {
        if (realizedObject != null) return;
        CreatureTemplate.Type t = creatureTemplate.type;
        if (t == CreatureTemplate.Type.Slugcat) realizedObject = new Player(this, world);
        else if (t == CreatureTemplate.Type.DaddyLongLegs || t == CreatureTemplate.Type.BrotherLongLegs || t == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TerrorLongLegs || t == MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.HunterDaddy) realizedObject = new DaddyLongLegs(this, world);
        else if (t == CreatureTemplate.Type.Centipede) realizedObject = new Centipede(this, world);
        else if (t == CreatureTemplate.Type.JetFish) realizedObject = new JetFish(this, world);
        else if (t == CreatureTemplate.Type.GreenLizard || t == CreatureTemplate.Type.PinkLizard) realizedObject = new Lizard(this, world);
        else realizedObject = new Creature(this, world);
    }
}

public class AbstractCreatureAI
{
    public ArtificialIntelligence RealAI;
}

public class ArtificialIntelligence
{
    public FriendTracker friendTracker;
}

public class FriendTracker
{
    public Creature friend;
}

public class CreatureTemplate
{
    public Type type;
    public float bodySize = 1f;
    /// <summary>
    /// Every template has bodySize 1 and three meat points whatever its type, while the game sets
    /// these per creature type.
    /// </summary>
    public int meatPoints = 3;

    public CreatureTemplate(Type type)
    {
        this.type = type;
    }

    public class Type : ExtEnum<Type>
    {
        public Type(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly Type Slugcat = new("Slugcat", true);
        public static readonly Type GreenLizard = new("GreenLizard", true);
        public static readonly Type PinkLizard = new("PinkLizard", true);
        public static readonly Type JetFish = new("JetFish", true);
        public static readonly Type Centipede = new("Centipede", true);
        public static readonly Type BrotherLongLegs = new("BrotherLongLegs", true);
        public static readonly Type DaddyLongLegs = new("DaddyLongLegs", true);
    }
}

public static class StaticWorld
{
    public static readonly Dictionary<CreatureTemplate.Type, CreatureTemplate> creatureTemplates = new();

    /// <summary>One shared template per type, made on first request.</summary>
    public static CreatureTemplate GetCreatureTemplate(CreatureTemplate.Type type)
    {
        if (!creatureTemplates.TryGetValue(type, out CreatureTemplate template))
        {
            template = new CreatureTemplate(type);
            creatureTemplates[type] = template;
        }
        return template;
    }
}

public class CreatureState
{
    public AbstractCreature creature;
    public int meatLeft;

    public CreatureState(AbstractCreature creature)
    {
        this.creature = creature;
        meatLeft = creature.creatureTemplate.meatPoints;
    }
}

public class HealthState : CreatureState
{
    public float health = 1f;

    public HealthState(AbstractCreature creature) : base(creature)
    {
    }
}

public class PlayerState : HealthState
{
    public int playerNumber;
    public SlugcatStats.Name slugcatCharacter;
    public int foodInStomach;
    public int quarterFoodPoints;

    public PlayerState(AbstractCreature crit, int playerNumber, SlugcatStats.Name slugcatCharacter, bool isGhost) : base(crit)
    {
        this.playerNumber = playerNumber;
        this.slugcatCharacter = slugcatCharacter;
    }
}

public class SlugcatStats
{
    public Name name;
    public bool malnourished;
    public int maxFood;
    public int foodToHibernate;
    public float runspeedFac = 1f;
    public float bodyWeightFac = 1f;
    public float lungsFac = 1f;
    public float poleClimbSpeedFac = 1f;
    public float corridorClimbSpeedFac = 1f;
    public int throwingSkill = 1;

    /// <summary>maxFood and foodToHibernate come from SlugcatFoodMeter (hooks included).</summary>
    public SlugcatStats(Name slugcat, bool malnourished)
    {
        name = slugcat;
        this.malnourished = malnourished;
        IntVector2 meter = SlugcatFoodMeter(slugcat);
        maxFood = meter.x;
        foodToHibernate = meter.y;
    }

    /// <summary>Runs the hooks; the stock answer is (7, 4).</summary>
    public static IntVector2 SlugcatFoodMeter(Name slugcat)
    {
        // Before hooks, every slugcat gets 7 food pips with 4 needed to hibernate in this stub,
        // whereas the game gives Survivor 7 and 4, Monk 5 and 3 and Hunter 9 and 6.
        return On.SlugcatStats.SlugcatFoodMeterChain(n => new IntVector2(7, 4))(slugcat);
    }

    public class Name : ExtEnum<Name>
    {
        public Name(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly Name White = new("White", true);
        public static readonly Name Yellow = new("Yellow", true);
        public static readonly Name Red = new("Red", true);
    }
}

public class BodyChunk
{
    public PhysicalObject owner;
    public int index;
    public Vector2 pos;
    public Vector2 lastPos;
    public Vector2 vel;
    public float rad;
    public float mass;

    public BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass)
    {
        this.owner = owner;
        this.index = index;
        this.pos = pos;
        lastPos = pos;
        this.rad = rad;
        this.mass = mass;
    }

    /// <summary>Unit direction from the next chunk (or from the previous one, for the last chunk) to this one; up for a single chunk.</summary>
    public Vector2 Rotation
    {
        get
        {
            BodyChunk[] chunks = owner.bodyChunks;
            if (chunks.Length < 2) return Vector2.up;
            return index + 1 < chunks.Length ? (pos - chunks[index + 1].pos).normalized : (chunks[index - 1].pos - pos).normalized;
        }
    }

    public void HardSetPosition(Vector2 newPos)
    {
        pos = newPos;
        lastPos = newPos;
        vel = Vector2.zero;
    }

    public void MoveFromOutsideMyUpdate(bool eu, Vector2 moveTo)
    {
        pos = moveTo;
    }

    /// <summary>Gravity, then a move by vel that stops on each axis at a solid tile of the owner's room.</summary>
    public void Update()
    {
        // Collision tests only the tile under the chunk's centre and ignores rad, friction,
        // bounce, water and other objects, unlike the game's chunk physics, which keeps the whole
        // radius out of terrain.
        lastPos = pos;
        vel.y -= owner.gravity;
        Vector2 next = pos + vel;
        Room room = owner.room;
        if (room != null)
        {
            if (room.GetTile(new Vector2(next.x, pos.y)).IsSolid())
            {
                next.x = pos.x;
                vel.x = 0f;
            }
            if (room.GetTile(next).IsSolid())
            {
                next.y = pos.y;
                vel.y = 0f;
            }
        }
        pos = next;
    }
}

public class PhysicalObject : UpdatableAndDeletable
{
    public AbstractPhysicalObject abstractPhysicalObject;
    public BodyChunk[] bodyChunks;
    public BodyChunkConnection[] bodyChunkConnections = new BodyChunkConnection[0];
    public List<Creature.Grasp> grabbedBy = new();
    public GraphicsModule graphicsModule;
    public float airFriction = 0.999f;
    public float gravity = 0.9f;
    public float bounce = 0.1f;
    public float surfaceFriction = 0.5f;
    public float waterFriction = 0.9f;
    public float buoyancy = 0.9f;
    public int collisionLayer;
    public float Submersion;

    /// <summary>Starts with one chunk of radius 5; subclasses replace bodyChunks as they need.</summary>
    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject)
    {
        this.abstractPhysicalObject = abstractPhysicalObject;
        bodyChunks = new BodyChunk[] { new BodyChunk(this, 0, Vector2.zero, 5f, 0.1f) };
    }

    public BodyChunk firstChunk => bodyChunks[0];

    public class BodyChunkConnection
    {
        public BodyChunk chunk1;
        public BodyChunk chunk2;
        public float distance;

        public BodyChunkConnection(BodyChunk chunk1, BodyChunk chunk2, float distance)
        {
            this.chunk1 = chunk1;
            this.chunk2 = chunk2;
            this.distance = distance;
        }

        /// <summary>chunk2 is set at distance from chunk1; if that spot is solid, chunk1 is set at distance from chunk2 instead.</summary>
        public void Update(Room room)
        {
            Vector2 dir = (chunk2.pos - chunk1.pos).normalized;
            if (dir == Vector2.zero) dir = Vector2.down;
            Vector2 target = chunk1.pos + dir * distance;
            if (room == null || !room.GetTile(target).IsSolid())
            {
                chunk2.pos = target;
            }
            else
            {
                chunk1.pos = chunk2.pos - dir * distance;
                chunk1.vel = chunk2.vel;
            }
        }
    }

    public class Appendage
    {
        public class Pos
        {
        }
    }

    public override void Update(bool eu)
    {
        On.PhysicalObject.UpdateChain((s, e) => s.PhysicalObjectUpdateBody(e))(this, eu);
    }

    private void PhysicalObjectUpdateBody(bool eu)
    {
        foreach (BodyChunk chunk in bodyChunks)
        {
            chunk.Update();
        }
        foreach (BodyChunkConnection connection in bodyChunkConnections)
        {
            connection.Update(room);
        }
    }

    /// <summary>Puts the chunks at the middle of the object's tile, then adds it to the room.</summary>
    public virtual void PlaceInRoom(Room placeRoom)
    {
        SetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos));
        placeRoom.AddObject(this);
    }

    /// <summary>Moves all chunks (keeping their offsets) so the first chunk is at pos, at rest.</summary>
    public void SetPosition(Vector2 pos)
    {
        Vector2 delta = pos - firstChunk.pos;
        foreach (BodyChunk chunk in bodyChunks)
        {
            chunk.HardSetPosition(chunk.pos + delta);
        }
        graphicsModule?.Reset();
    }

    public virtual void HitByWeapon(Weapon weapon)
    {
    }

    public void ChangeCollisionLayer(int newLayer)
    {
        collisionLayer = newLayer;
    }
}

public class PlayerCarryableItem : PhysicalObject
{
    public PlayerCarryableItem(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
    }
}

/// <summary>Shared plain body for the stand-in's edible items: each bite takes one, the last bite feeds the player.</summary>
public class EdibleItem : PlayerCarryableItem, IPlayerEdible
{
    public int bites = 1;
    public int foodPoints = 1;

    public EdibleItem(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
    }

    public int BitesLeft => bites;
    public int FoodPoints => foodPoints;
    public bool Edible => true;
    public bool AutomaticPickUp => true;

    public void BitByPlayer(Creature.Grasp grasp, bool eu)
    {
        bites--;
        if (bites < 1)
        {
            (grasp.grabber as Player)?.ObjectEaten(this);
            grasp.Release();
            Destroy();
        }
    }

    public void ThrowByPlayer()
    {
    }
}

public class DangleFruit : EdibleItem
{
    public DangleFruit(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        bites = 3;
    }
}

public class Mushroom : EdibleItem
{
    public Mushroom(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        foodPoints = 0;
    }
}

public class KarmaFlower : EdibleItem
{
    public KarmaFlower(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
        foodPoints = 0;
    }
}

public class OracleSwarmer : EdibleItem
{
    public OracleSwarmer(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
    }
}

public class EggBugEgg : EdibleItem
{
    public EggBugEgg(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
    }

    public class AbstractBugEgg : AbstractPhysicalObject
    {
        public float hue;

        public AbstractBugEgg(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, float hue) : base(world, AbstractObjectType.EggBugEgg, realizedObject, pos, ID)
        {
            this.hue = hue;
        }
    }
}

public class SeedCob : PhysicalObject
{
    public SeedCob(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
    }
}

public class Weapon : PlayerCarryableItem
{
    public Mode mode = Mode.Free;
    public Creature thrownBy;

    public Weapon(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
    }

    public class Mode : ExtEnum<Mode>
    {
        public Mode(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly Mode Free = new("Free", true);
        public static readonly Mode Thrown = new("Thrown", true);
        public static readonly Mode StuckInCreature = new("StuckInCreature", true);
        public static readonly Mode StuckInWall = new("StuckInWall", true);
    }

    public virtual void ChangeMode(Mode newMode)
    {
        mode = newMode;
    }
}

public class Rock : Weapon
{
    public Rock(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
    }
}

public class Spear : Weapon
{
    public float spearDamageBonus = 1f;
    public PhysicalObject stuckInObject;
    public Vector2? stuckInWall;

    public Spear(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
    }

    public AbstractSpear abstractSpear => abstractPhysicalObject as AbstractSpear;

    /// <summary>Leaving StuckInCreature / StuckInWall clears stuckInObject / stuckInWall.</summary>
    public override void ChangeMode(Mode newMode)
    {
        base.ChangeMode(newMode);
        if (newMode != Mode.StuckInCreature) stuckInObject = null;
        if (newMode != Mode.StuckInWall) stuckInWall = null;
    }
}

public class JokeRifle : Weapon
{
    public Vector2 aimDir = Vector2.right;
    public int counter;
    public int timesUsed;

    public JokeRifle(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
    }

    public AbstractRifle abstractRifle => abstractPhysicalObject as AbstractRifle;

    public class AbstractRifle : AbstractPhysicalObject
    {
        public int ammo;

        public AbstractRifle(World world, JokeRifle realizedObject, WorldCoordinate pos, EntityID ID) : base(world, MoreSlugcats.MoreSlugcatsEnums.AbstractObjectType.JokeRifle, realizedObject, pos, ID)
        {
        }

        public int currentAmmo() => ammo;

        public void setCurrentAmmo(int amount)
        {
            ammo = amount;
        }
    }

    /// <summary>Counts the shot and sets a 10-frame cooldown in counter; ammo is left to the caller.</summary>
    public void Use(bool eu)
    {
        // No shot is made and no round is spent here, unlike the game's rifle, which fires
        // according to its loaded ammo.
        timesUsed++;
        counter = 10;
    }

    public static bool IsValidAmmo(PhysicalObject obj) => obj is Rock || obj is Spear;

    /// <summary>Adds one round.</summary>
    public void ReloadRifle(PhysicalObject obj)
    {
        abstractRifle?.setCurrentAmmo(abstractRifle.currentAmmo() + 1);
    }

    public override void Update(bool eu)
    {
        base.Update(eu);
        if (counter > 0) counter--;
    }
}

public class DartMaggot : PhysicalObject
{
    public BodyChunk stuckInChunk;
    public int sleepCounter;

    public DartMaggot(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
    {
    }

    public override void Update(bool eu)
    {
        On.DartMaggot.UpdateChain((s, e) => s.DartMaggotUpdateBody(e))(this, eu);
    }

    /// <summary>While stuck it rides on the chunk and its sleep counter grows.</summary>
    private void DartMaggotUpdateBody(bool eu)
    {
        base.Update(eu);
        if (stuckInChunk != null)
        {
            firstChunk.pos = stuckInChunk.pos;
            firstChunk.vel = stuckInChunk.vel;
            sleepCounter++;
        }
    }
}

public class Creature : PhysicalObject
{
    public AbstractCreature abstractCreature;
    public bool dead;
    public int stun;
    public float Hypothermia;
    public AbstractCreature killTag;
    public bool protectDeathRecursionFlag;
    public Grasp[] grasps = new Grasp[1];

    public Creature(AbstractCreature abstractCreature, World world) : base(abstractCreature)
    {
        this.abstractCreature = abstractCreature;
    }

    public CreatureState State => abstractCreature.state;
    public CreatureTemplate Template => abstractCreature.creatureTemplate;
    public BodyChunk mainBodyChunk => bodyChunks[0];

    public class Grasp
    {
        public Creature grabber;
        public PhysicalObject grabbed;
        public int graspUsed;

        public Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed)
        {
            this.grabber = grabber;
            this.grabbed = grabbed;
            this.graspUsed = graspUsed;
        }

        public void Release()
        {
            if (grabber.grasps[graspUsed] == this) grabber.grasps[graspUsed] = null;
            grabbed?.grabbedBy.Remove(this);
        }
    }

    public class DamageType : ExtEnum<DamageType>
    {
        public DamageType(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly DamageType Blunt = new("Blunt", true);
        public static readonly DamageType Stab = new("Stab", true);
        public static readonly DamageType Bite = new("Bite", true);
        public static readonly DamageType Explosion = new("Explosion", true);
        public static readonly DamageType Electric = new("Electric", true);
    }

    public override void Update(bool eu)
    {
        On.Creature.UpdateChain((s, e) => s.CreatureUpdateBody(e))(this, eu);
    }

    /// <summary>Physics (PhysicalObject.Update), then the stun counts down by one.</summary>
    private void CreatureUpdateBody(bool eu)
    {
        base.Update(eu);
        if (stun > 0) stun--;
    }

    public virtual void Die()
    {
        dead = true;
    }

    /// <summary>Keeps the larger of the current and the new stun.</summary>
    public void Stun(int st)
    {
        stun = Math.Max(stun, st);
    }

    /// <summary>Damage comes off HealthState.health (death at 0 or below); creatures without one die at damage 1 or more. stunBonus stuns.</summary>
    public void Violence(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus)
    {
        On.Creature.ViolenceChain((s, a, b, c, d, e, f, g) => s.ViolenceBody(a, b, c, d, e, f, g))(this, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
    }

    private void ViolenceBody(BodyChunk source, Vector2? directionAndMomentum, BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, DamageType type, float damage, float stunBonus)
    {
        if (State is HealthState health)
        {
            health.health -= damage;
            if (health.health <= 0f) Die();
        }
        else if (damage >= 1f)
        {
            Die();
        }
        Stun((int)stunBonus);
    }

    /// <summary>Takes obj into grasps[graspUsed] (releasing what was there).</summary>
    public bool Grab(PhysicalObject obj, int graspUsed)
    {
        if (obj == null || graspUsed < 0 || graspUsed >= grasps.Length) return false;
        ReleaseGrasp(graspUsed);
        grasps[graspUsed] = new Grasp(this, obj, graspUsed);
        obj.grabbedBy.Add(grasps[graspUsed]);
        return true;
    }

    public void ReleaseGrasp(int grasp)
    {
        grasps[grasp]?.Release();
    }

    public virtual Color ShortCutColor() => Color.white;
}

public class Player : Creature, HUD.IOwnAHUD
{
    public SlugcatStats slugcatStats;
    public InputPackage[] input = new InputPackage[10];
    public AnimationIndex animation = AnimationIndex.None;
    public BodyModeIndex bodyMode = BodyModeIndex.Default;
    public int canJump;
    public bool glowing;
    public int flipDirection = 1;

    /// <summary>The input the next Update moves into input[0] (older frames shift up).</summary>
    public InputPackage nextInput;
    /// <summary>When set, each Update's body sets animation / bodyMode to these (bodyMode only while alive and not stunned).</summary>
    public AnimationIndex nextAnimation;
    public BodyModeIndex nextBodyMode;
    /// <summary>Run inside each Update's body after the input shift, before physics (e.g. to set velocities).</summary>
    public Action<Player> onUpdate;

    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
        On.Player.ctorChain((s, a, w) => s.CtorBody(a, w))(this, abstractCreature, world);
    }

    /// <summary>Two chunks (head end first, 17 apart), stats for the PlayerState's character (or the game's), two hands, a PlayerGraphics, and room = the realized room of the abstract room.</summary>
    private void CtorBody(AbstractCreature abstractCreature, World world)
    {
        bodyChunks = new BodyChunk[] { new BodyChunk(this, 0, new Vector2(0f, 17f), 9f, 0.35f), new BodyChunk(this, 1, Vector2.zero, 8f, 0.35f) };
        bodyChunkConnections = new BodyChunkConnection[] { new BodyChunkConnection(bodyChunks[0], bodyChunks[1], 17f) };
        SlugcatStats.Name name = playerState?.slugcatCharacter ?? world?.game?.StoryCharacter;
        slugcatStats = new SlugcatStats(name, false);
        grasps = new Grasp[2];
        room = abstractCreature.Room?.realizedRoom;
        graphicsModule = new PlayerGraphics(this);
    }

    public PlayerState playerState => State as PlayerState;
    public int CurrentFood => playerState.foodInStomach;

    public struct InputPackage
    {
        public int x;
        public int y;
        public bool jmp;
        public bool pckp;
    }

    public class AnimationIndex : ExtEnum<AnimationIndex>
    {
        public AnimationIndex(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly AnimationIndex None = new("None", true);
        public static readonly AnimationIndex Flip = new("Flip", true);
        public static readonly AnimationIndex RocketJump = new("RocketJump", true);
        public static readonly AnimationIndex DeepSwim = new("DeepSwim", true);
        public static readonly AnimationIndex SurfaceSwim = new("SurfaceSwim", true);
    }

    public class BodyModeIndex : ExtEnum<BodyModeIndex>
    {
        public BodyModeIndex(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly BodyModeIndex Default = new("Default", true);
        public static readonly BodyModeIndex Stand = new("Stand", true);
        public static readonly BodyModeIndex Crawl = new("Crawl", true);
        public static readonly BodyModeIndex Swimming = new("Swimming", true);
        public static readonly BodyModeIndex Dead = new("Dead", true);
        public static readonly BodyModeIndex Stunned = new("Stunned", true);
        public static readonly BodyModeIndex CorridorClimb = new("CorridorClimb", true);
        public static readonly BodyModeIndex ClimbingOnBeam = new("ClimbingOnBeam", true);
        public static readonly BodyModeIndex WallClimb = new("WallClimb", true);
        public static readonly BodyModeIndex ZeroG = new("ZeroG", true);
    }

    public HUD.HUD.OwnerType GetOwnerType() => HUD.HUD.OwnerType.Player;

    public override void Update(bool eu)
    {
        On.Player.UpdateChain((s, e) => s.PlayerUpdateBody(e))(this, eu);
    }

    /// <summary>
    /// input shifts and input[0] = nextInput; onUpdate runs; animation = nextAnimation if set;
    /// Creature.Update (physics, stun countdown); bodyMode = Dead / Stunned / nextBodyMode;
    /// canJump = 5 with solid ground under the lower chunk, else counts down.
    /// </summary>
    private void PlayerUpdateBody(bool eu)
    {
        for (int i = input.Length - 1; i > 0; i--)
        {
            input[i] = input[i - 1];
        }
        // The newest input is whatever was put in nextInput, not a reading of a controller as in
        // the game.
        input[0] = nextInput;
        onUpdate?.Invoke(this);
        if (nextAnimation != null) animation = nextAnimation;
        base.Update(eu);
        if (dead) bodyMode = BodyModeIndex.Dead;
        else if (stun > 0) bodyMode = BodyModeIndex.Stunned;
        else if (nextBodyMode != null) bodyMode = nextBodyMode;
        BodyChunk lower = bodyChunks[bodyChunks.Length - 1];
        if (room != null && room.GetTile(lower.pos - new Vector2(0f, lower.rad + 1f)).IsSolid()) canJump = 5;
        else if (canJump > 0) canJump--;
    }

    public override void Die()
    {
        On.Player.DieChain(s => s.PlayerDieBody())(this);
    }

    private void PlayerDieBody()
    {
        base.Die();
        bodyMode = BodyModeIndex.Dead;
    }

    /// <summary>Takes obj into the hand graspUsed.</summary>
    public void SlugcatGrab(PhysicalObject obj, int graspUsed)
    {
        Grab(obj, graspUsed);
    }

    /// <summary>The held object is let go and thrown: first chunk velocity (10 * direction, 1), direction = input x or flipDirection.</summary>
    public void ThrowObject(int grasp, bool eu)
    {
        On.Player.ThrowObjectChain((s, g, e) => s.ThrowObjectBody(g, e))(this, grasp, eu);
    }

    private void ThrowObjectBody(int grasp, bool eu)
    {
        PhysicalObject obj = grasps[grasp]?.grabbed;
        if (obj == null) return;
        ReleaseGrasp(grasp);
        int dir = input[0].x != 0 ? input[0].x : flipDirection;
        obj.firstChunk.vel = new Vector2(dir * 10f, 1f);
        if (obj is Weapon weapon)
        {
            weapon.thrownBy = this;
            weapon.ChangeMode(Weapon.Mode.Thrown);
        }
    }

    /// <summary>Stock answer: a loose object that is not this player and not a living creature.</summary>
    public bool CanIPickThisUp(PhysicalObject obj)
    {
        return On.Player.CanIPickThisUpChain((s, o) => s.CanIPickThisUpBody(o))(this, obj);
    }

    private bool CanIPickThisUpBody(PhysicalObject obj)
    {
        return obj != null && obj != this && obj.grabbedBy.Count == 0 && !(obj is Creature creature && !creature.dead);
    }

    public void ObjectEaten(IPlayerEdible edible)
    {
        AddFood(edible.FoodPoints);
    }

    public void AddFood(int add)
    {
        playerState.foodInStomach = Math.Min(playerState.foodInStomach + add, slugcatStats.maxFood);
    }

    public void SubtractFood(int sub)
    {
        playerState.foodInStomach = Math.Max(playerState.foodInStomach - sub, 0);
    }

    /// <summary>Four quarters make one food pip.</summary>
    public void AddQuarterFood()
    {
        playerState.quarterFoodPoints++;
        if (playerState.quarterFoodPoints >= 4)
        {
            playerState.quarterFoodPoints -= 4;
            AddFood(1);
        }
    }

    public override Color ShortCutColor() => PlayerGraphics.JollyColor(playerState.playerNumber, 0);
}

public class Lizard : Creature
{
    public Lizard(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
    }
}

public class DaddyLongLegs : Creature
{
    public DaddyLongLegs(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
    }
}

public class Centipede : Creature
{
    public Centipede(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
    }

    /// <summary>Stock shock: a creature shocked dies.</summary>
    public void Shock(PhysicalObject shockObj)
    {
        On.Centipede.ShockChain((s, o) => s.ShockBody(o))(this, shockObj);
    }

    /// <summary>
    /// Every shocked creature dies here whatever its size, while the game's shock compares the
    /// masses of the centipede and its target and may only stun.
    /// </summary>
    private void ShockBody(PhysicalObject shockObj)
    {
        (shockObj as Creature)?.Die();
    }
}

public class JetFish : Creature
{
    public JetFishAI AI;

    public JetFish(AbstractCreature abstractCreature, World world) : base(abstractCreature, world)
    {
        AI = new JetFishAI();
    }
}

public class JetFishAI : ArtificialIntelligence
{
    public PhysicalObject goToFood;

    public bool WantToEatObject(PhysicalObject obj) => obj is IPlayerEdible;
}

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        public static class CreatureTemplateType
        {
            public static readonly CreatureTemplate.Type HunterDaddy = new("HunterDaddy", true);
            public static readonly CreatureTemplate.Type TerrorLongLegs = new("TerrorLongLegs", true);
        }

        public static class AbstractObjectType
        {
            public static readonly global::AbstractPhysicalObject.AbstractObjectType JokeRifle = new("JokeRifle", true);
            public static readonly global::AbstractPhysicalObject.AbstractObjectType SingularityBomb = new("SingularityBomb", true);
        }
    }
}
