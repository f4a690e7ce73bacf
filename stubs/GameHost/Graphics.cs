/*
 * Stand-in for Rain World's graphics side (IDrawable, GraphicsModule, PlayerGraphics, RoomCamera
 * with its sprite leasers, RoomPalette) and the visual effect objects the mod adds to rooms,
 * written from the mod's callers. No rendering: sprites are Futile stand-in nodes whose fields the
 * draw code sets; effects only keep their main arguments. The Smoke namespace only has to exist.
 */
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public interface IDrawable
{
    void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
    void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
    void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
    void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner);
}

public struct RoomPalette
{
    public Color blackColor;
}

public class GraphicsModule : IDrawable
{
    public PhysicalObject owner;

    public GraphicsModule(PhysicalObject owner, bool internalContainers)
    {
        this.owner = owner;
    }

    public virtual void Update()
    {
    }

    public virtual void Reset()
    {
    }

    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
    }

    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
    }

    public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
    {
    }

    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        if (newContatiner == null) newContatiner = rCam.ReturnFContainer("Midground");
        foreach (FSprite sprite in sLeaser.sprites)
        {
            if (sprite == null) continue;
            sprite.RemoveFromContainer();
            newContatiner.AddChild(sprite);
        }
    }
}

public class BodyPart
{
    public Vector2 pos;
    public Vector2 lastPos;
    public Vector2 vel;
}

public class TailSegment : BodyPart
{
}

public class PlayerGraphics : GraphicsModule
{
    /// <summary>
    /// Fixed colours for players 0 to 3, with player numbers outside that range clamped in
    /// JollyColor. In the game this array is filled from the co-op colour settings, so the colours
    /// here do not follow those settings.
    /// </summary>
    public static Color[][] jollyColors = new Color[][]
    {
        new Color[] { new Color(1f, 1f, 1f), new Color(0.01f, 0.01f, 0.01f), new Color(1f, 1f, 1f) },
        new Color[] { new Color(1f, 1f, 0.45f), new Color(0.01f, 0.01f, 0.01f), new Color(1f, 1f, 0.45f) },
        new Color[] { new Color(1f, 0.45f, 0.45f), new Color(0.01f, 0.01f, 0.01f), new Color(1f, 0.45f, 0.45f) },
        new Color[] { new Color(0.45f, 0.6f, 1f), new Color(0.01f, 0.01f, 0.01f), new Color(0.45f, 0.6f, 1f) }
    };

    /// <summary>Sprite element names the stock body uses for sprites 0..11 (2 is the tail).</summary>
    public static readonly string[] spriteElements = { "BodyA", "HipsA", "Futile_White", "HeadA0", "LegsA0", "PlayerArm0", "PlayerArm0", "OnTopOfTerrainHand", "OnTopOfTerrainHand", "FaceA0", "Futile_White", "pixel" };

    public Player player;
    public BodyPart head = new BodyPart();
    public TailSegment[] tail;
    public float markAlpha;

    public PlayerGraphics(PhysicalObject ow) : base(ow, false)
    {
        player = ow as Player;
        tail = new TailSegment[4];
        for (int i = 0; i < tail.Length; i++)
        {
            tail[i] = new TailSegment();
        }
        Reset();
    }

    public static Color JollyColor(int playerNumber, int colorIndex)
    {
        return jollyColors[Mathf.Clamp(playerNumber, 0, jollyColors.Length - 1)][colorIndex];
    }

    /// <summary>Head 5 above the first chunk, tail segments 7 apart straight down from the second.</summary>
    public override void Reset()
    {
        head.pos = owner.bodyChunks[0].pos + new Vector2(0f, 5f);
        head.lastPos = head.pos;
        head.vel = Vector2.zero;
        Vector2 hips = owner.bodyChunks[owner.bodyChunks.Length - 1].pos;
        for (int i = 0; i < tail.Length; i++)
        {
            tail[i].pos = hips + new Vector2(0f, -7f * (i + 1));
            tail[i].lastPos = tail[i].pos;
            tail[i].vel = Vector2.zero;
        }
    }

    public override void Update()
    {
        On.PlayerGraphics.UpdateChain(s => s.UpdateBody())(this);
    }

    /// <summary>The head follows the first chunk (+5 up); each tail segment is pulled to 7 from the one before.</summary>
    private void UpdateBody()
    {
        head.lastPos = head.pos;
        head.pos = owner.bodyChunks[0].pos + new Vector2(0f, 5f);
        Vector2 prev = owner.bodyChunks[owner.bodyChunks.Length - 1].pos;
        foreach (TailSegment segment in tail)
        {
            segment.lastPos = segment.pos;
            Vector2 dir = (segment.pos - prev).normalized;
            if (dir == Vector2.zero) dir = Vector2.down;
            segment.pos = prev + dir * 7f;
            prev = segment.pos;
        }
    }

    public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        On.PlayerGraphics.InitiateSpritesChain((s, l, c) => s.InitiateSpritesBody(l, c))(this, sLeaser, rCam);
    }

    private void InitiateSpritesBody(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
    {
        sLeaser.sprites = new FSprite[spriteElements.Length];
        for (int i = 0; i < spriteElements.Length; i++)
        {
            // Sprite 2 is a plain FSprite here, but the game's player tail is a TriangleMesh. A
            // hook that casts sprite 2 to TriangleMesh therefore gets null or an
            // InvalidCastException in this stub.
            sLeaser.sprites[i] = new FSprite(spriteElements[i], true);
        }
        AddToContainer(sLeaser, rCam, null);
    }

    public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        On.PlayerGraphics.DrawSpritesChain((s, l, c, t, p) => s.DrawSpritesBody(l, c, t, p))(this, sLeaser, rCam, timeStacker, camPos);
    }

    /// <summary>Places sprites 0..11 but 2 at body / hips / head, turned along the body, and resets the body, head and face elements.</summary>
    private void DrawSpritesBody(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        BodyChunk lower = owner.bodyChunks[owner.bodyChunks.Length - 1];
        Vector2 body = Vector2.Lerp(owner.bodyChunks[0].lastPos, owner.bodyChunks[0].pos, timeStacker) - camPos;
        Vector2 hips = Vector2.Lerp(lower.lastPos, lower.pos, timeStacker) - camPos;
        Vector2 headPos = Vector2.Lerp(head.lastPos, head.pos, timeStacker) - camPos;
        float rotation = Custom.VecToDeg(body - hips);
        for (int i = 0; i < spriteElements.Length && i < sLeaser.sprites.Length; i++)
        {
            if (i == 2 || sLeaser.sprites[i] == null) continue;
            Vector2 at = (i == 1 || i == 4) ? hips : ((i == 3 || i >= 9) ? headPos : body);
            sLeaser.sprites[i].SetPosition(at);
            sLeaser.sprites[i].rotation = rotation;
        }
        sLeaser.sprites[0].element = Futile.atlasManager.GetElementWithName(spriteElements[0]);
        sLeaser.sprites[3].element = Futile.atlasManager.GetElementWithName(spriteElements[3]);
        sLeaser.sprites[9].element = Futile.atlasManager.GetElementWithName(spriteElements[9]);
        sLeaser.sprites[11].alpha = markAlpha;
    }

    public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        On.PlayerGraphics.AddToContainerChain((s, l, c, n) => s.AddToContainerBody(l, c, n))(this, sLeaser, rCam, newContatiner);
    }

    private void AddToContainerBody(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        base.AddToContainer(sLeaser, rCam, newContatiner);
    }
}

public class RoomCamera
{
    public RainWorldGame game;
    public int cameraNumber;
    public Room room;
    public Vector2 pos;
    public HUD.HUD hud;
    public float screenShake;
    public AbstractCreature followAbstractCreature;
    public RoomPalette currentPalette;
    public List<SpriteLeaser> spriteLeasers = new();
    public Dictionary<string, FContainer> containers = new();

    public RoomCamera(RainWorldGame game, int cameraNumber)
    {
        this.game = game;
        this.cameraNumber = cameraNumber;
    }

    public class SpriteLeaser
    {
        public IDrawable drawableObject;
        public FSprite[] sprites;
        public bool deleteMeNextFrame;

        /// <summary>Initiates the drawable's sprites and applies the camera's palette.</summary>
        public SpriteLeaser(IDrawable obj, RoomCamera rCam)
        {
            drawableObject = obj;
            obj.InitiateSprites(this, rCam);
            obj.ApplyPalette(this, rCam, rCam.currentPalette);
        }

        public void Update(float timeStacker, RoomCamera rCam, Vector2 camPos)
        {
            On.RoomCamera.SpriteLeaser.UpdateChain((s, t, c, p) => s.UpdateBody(t, c, p))(this, timeStacker, rCam, camPos);
        }

        private void UpdateBody(float timeStacker, RoomCamera rCam, Vector2 camPos)
        {
            drawableObject.DrawSprites(this, rCam, timeStacker, camPos);
        }

        public void CleanSpritesAndRemove()
        {
            deleteMeNextFrame = true;
            if (sprites == null) return;
            foreach (FSprite sprite in sprites)
            {
                sprite?.RemoveFromContainer();
            }
        }
    }

    /// <summary>The named layer container, made on first request.</summary>
    public FContainer ReturnFContainer(string layerName)
    {
        if (!containers.TryGetValue(layerName, out FContainer container))
        {
            container = new FContainer();
            containers[layerName] = container;
        }
        return container;
    }

    /// <summary>Views newRoom: old sprites are removed and every drawable object in newRoom gets its sprites.</summary>
    public void MoveCamera(Room newRoom)
    {
        foreach (SpriteLeaser leaser in spriteLeasers)
        {
            leaser.CleanSpritesAndRemove();
        }
        spriteLeasers.Clear();
        room = newRoom;
        foreach (UpdatableAndDeletable obj in newRoom.updateList.ToArray())
        {
            NewObjectInRoom(obj);
        }
    }

    /// <summary>An IDrawable object, or a physical object's graphics module, gets a sprite leaser.</summary>
    public void NewObjectInRoom(UpdatableAndDeletable obj)
    {
        IDrawable drawable = obj as IDrawable ?? (obj as PhysicalObject)?.graphicsModule;
        if (drawable == null || spriteLeasers.Any(l => l.drawableObject == drawable)) return;
        spriteLeasers.Add(new SpriteLeaser(drawable, this));
    }

    /// <summary>Drops leasers of objects that left or were destroyed, draws the rest, then draws the HUD.</summary>
    public void DrawUpdate(float timeStacker, float timeSpeed)
    {
        foreach (SpriteLeaser leaser in spriteLeasers.ToArray())
        {
            UpdatableAndDeletable obj = leaser.drawableObject as UpdatableAndDeletable ?? (leaser.drawableObject as GraphicsModule)?.owner;
            if (obj != null && (obj.slatedForDeletetion || obj.room != room)) leaser.CleanSpritesAndRemove();
        }
        spriteLeasers.RemoveAll(l => l.deleteMeNextFrame);
        foreach (SpriteLeaser leaser in spriteLeasers.ToArray())
        {
            leaser.Update(timeStacker, this, pos);
        }
        spriteLeasers.RemoveAll(l => l.deleteMeNextFrame);
        hud?.Draw(timeStacker);
    }

    /// <summary>A HUD owned by the player with a food meter (maxFood, foodToHibernate), karma meter, text prompt and dialog box.</summary>
    public void FireUpSinglePlayerHUD(Player player)
    {
        // Only four parts are added here. The game's single-player HUD also builds parts such as
        // the rain meter and the map, so code that looks those up finds nothing in this stub.
        hud = new HUD.HUD(player);
        hud.AddPart(new HUD.FoodMeter(hud, player.slugcatStats.maxFood, player.slugcatStats.foodToHibernate, null, 0));
        hud.AddPart(new HUD.KarmaMeter(hud));
        hud.AddPart(new HUD.TextPrompt(hud));
        hud.AddPart(new HUD.DialogBox(hud));
    }
}

public class Spark : UpdatableAndDeletable
{
    public Vector2 pos;
    public Vector2 vel;
    public Color color;

    /// <summary>
    /// The lifetimes and the lizard argument are dropped, and nothing here moves the spark or
    /// removes it. In the game a spark flies along its velocity and deletes itself once its life
    /// runs out.
    /// </summary>
    public Spark(Vector2 pos, Vector2 vel, Color color, object lizard, int standardLifeTime, int exceptionalLifeTime)
    {
        this.pos = pos;
        this.vel = vel;
        this.color = color;
    }
}

public class ShockWave : UpdatableAndDeletable
{
    public Vector2 pos;
    public float size;

    public ShockWave(Vector2 pos, float size, float intensity, int lifeTime, bool highLayer)
    {
        this.pos = pos;
        this.size = size;
    }
}

public class Explosion : UpdatableAndDeletable
{
    public PhysicalObject sourceObject;
    public Vector2 pos;
    public float rad;
    public float damage;
    public Creature killTagHolder;

    /// <summary>
    /// Only room, source, position, radius, damage and kill tag holder are kept, and nothing here
    /// pushes, hurts or stuns anything. The game's explosion applies force, damage and stun to
    /// objects within its radius while it updates.
    /// </summary>
    public Explosion(Room room, PhysicalObject sourceObject, Vector2 pos, int lifeTime, float rad, float force, float damage, float stun, float deafen, Creature killTagHolder, float killTagHolderDmgFactor, float minStun, float backgroundNoise)
    {
        this.room = room;
        this.sourceObject = sourceObject;
        this.pos = pos;
        this.rad = rad;
        this.damage = damage;
        this.killTagHolder = killTagHolder;
    }

    public class ExplosionSmoke : UpdatableAndDeletable
    {
        public Vector2 pos;
        public Vector2 vel;

        public ExplosionSmoke(Vector2 pos, Vector2 vel, float size)
        {
            this.pos = pos;
            this.vel = vel;
        }
    }

    public class ExplosionLight : UpdatableAndDeletable
    {
        public Vector2 pos;
        public float rad;
        public Color color;

        public ExplosionLight(Vector2 pos, float rad, float alpha, int lifeTime, Color color)
        {
            this.pos = pos;
            this.rad = rad;
            this.color = color;
        }
    }
}

public class ExplosionSpikes : UpdatableAndDeletable
{
    public Vector2 pos;
    public Color color;

    public ExplosionSpikes(Room room, Vector2 pos, int spikes, float innerRad, float lifeTime, float width, float length, Color color)
    {
        this.room = room;
        this.pos = pos;
        this.color = color;
    }
}

public class ExplosiveSpear
{
    public class SpearFragment : UpdatableAndDeletable
    {
        public Vector2 pos;
        public Vector2 vel;

        public SpearFragment(Vector2 pos, Vector2 vel)
        {
            this.pos = pos;
            this.vel = vel;
        }
    }
}

public class PlayerRipple : UpdatableAndDeletable
{
    public Player player;
    public Vector2 pos;

    public PlayerRipple(Player player, Vector2 pos, Vector2 vel, float intensity, Color color)
    {
        this.player = player;
        this.pos = pos;
    }
}

public class PlayerBubble : UpdatableAndDeletable
{
    public Player player;
    public Vector2 vel;

    public PlayerBubble(Player player, Vector2 vel, float size, float life, float gravity)
    {
        this.player = player;
        this.vel = vel;
    }
}

namespace MoreSlugcats
{
    public class LightningBolt : UpdatableAndDeletable
    {
        public Vector2 from;
        public Vector2 target;
        public Color color;
        public float intensity;

        public LightningBolt(Vector2 from, Vector2 target, int type, float width)
        {
            this.from = from;
            this.target = target;
        }
    }

    public class ColdSmoke : UpdatableAndDeletable
    {
        public Vector2 pos;
        public int emissions;

        public ColdSmoke(Room room, Vector2 pos, object source)
        {
            this.room = room;
            this.pos = pos;
        }

        /// <summary>Counts the puffs.</summary>
        public void EmitSmoke(Vector2 vel, float power)
        {
            emissions++;
        }
    }
}

namespace Smoke
{
    public class SmokeSystem : UpdatableAndDeletable
    {
    }
}
