/*
 * Stand-in for Rain World's game and world state (RainWorld, ProcessManager, RainWorldGame, game
 * sessions and save state, World, AbstractRoom, Room with its tile grid, UpdatableAndDeletable,
 * RWCustom helpers), written from the mod's callers. Plain state: a room keeps an update list and
 * a grid of 20-pixel tiles, a game keeps its rooms, players, cameras and a story session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class RainWorld
{
    public PlayerProgression progression;

    public RainWorld()
    {
        progression = new PlayerProgression(this);
    }

    /// <summary>Runs the OnModsInit hooks; the body registers SlugBase characters found in Futile.modFolder.</summary>
    public void OnModsInit()
    {
        On.RainWorld.OnModsInitChain(s => s.OnModsInitBody())(this);
    }

    private void OnModsInitBody()
    {
        if (Futile.modFolder != null)
        {
            SlugBase.SlugBaseCharacter.RegisterAll(Futile.modFolder);
        }
    }
}

public class PlayerProgression
{
    public RainWorld rainWorld;
    public MiscProgressionData miscProgressionData = new MiscProgressionData();

    public PlayerProgression(RainWorld rainWorld)
    {
        this.rainWorld = rainWorld;
    }

    public class MiscProgressionData
    {
    }
}

public class ProcessManager
{
    public RainWorld rainWorld;

    public ProcessManager(RainWorld rainWorld)
    {
        this.rainWorld = rainWorld;
    }

    public class ProcessID : ExtEnum<ProcessID>
    {
        public ProcessID(string value, bool register = false) : base(value, register)
        {
        }

        public static readonly ProcessID SleepScreen = new("SleepScreen", true);
        public static readonly ProcessID SlugcatSelect = new("SlugcatSelect", true);
    }
}

public static class ModManager
{
    public static bool CoopAvailable;
}

public class RainWorldGame
{
    public RainWorld rainWorld;
    public ProcessManager manager;
    public GameSession session;
    public World world;
    public RoomCamera[] cameras;
    public List<AbstractCreature> Players = new();
    public SlugcatStats.Name StoryCharacter;
    public bool goneToRedsGameOver;
    public int nextEntityNumber = 1;

    /// <summary>
    /// A game for the given character: a StoryGameSession (its ctor hooks run) when story is
    /// true, a plain GameSession otherwise. Makes one camera, cameras[0], with no room yet.
    /// </summary>
    public RainWorldGame(SlugcatStats.Name storyCharacter, bool story = true)
    {
        rainWorld = new RainWorld();
        manager = new ProcessManager(rainWorld);
        StoryCharacter = storyCharacter;
        world = new World(this);
        cameras = new RoomCamera[] { new RoomCamera(this, 0) };
        if (story)
        {
            session = new StoryGameSession(storyCharacter, this);
        }
        else
        {
            session = new GameSession(this);
            session.characterStats = new SlugcatStats(storyCharacter, false);
        }
    }

    public bool IsStorySession => session is StoryGameSession;
    public StoryGameSession GetStorySession => session as StoryGameSession;

    public Player FirstRealizedPlayer
    {
        get
        {
            foreach (AbstractCreature ac in Players)
            {
                if (ac.realizedCreature is Player p) return p;
            }
            return null;
        }
    }

    public EntityID GetNewID()
    {
        return new EntityID(-1, nextEntityNumber++);
    }

    /// <summary>One frame: every realized room updates, then each camera's HUD.</summary>
    public void Update()
    {
        foreach (AbstractRoom abstractRoom in world.abstractRooms.ToArray())
        {
            abstractRoom.realizedRoom?.Update();
        }
        foreach (RoomCamera camera in cameras)
        {
            camera.hud?.Update();
        }
    }

    /// <summary>End of a successful cycle: asks the dream framework for the coming dream.</summary>
    public void Win(bool malnourished = false)
    {
        // Only picks the coming dream and advances cycleNumber. The game's Win also saves progress
        // and switches the process manager to the sleep screen, and neither happens here.
        if (session is StoryGameSession story)
        {
            CustomDreamTx.CustomDreamRx.EndOfCycle(story);
            story.saveState.cycleNumber++;
        }
    }

    public void GoToRedsGameOver()
    {
        goneToRedsGameOver = true;
    }
}

public class GameSession
{
    public RainWorldGame game;
    public SlugcatStats characterStats;

    public GameSession(RainWorldGame game)
    {
        this.game = game;
    }
}

public class StoryGameSession : GameSession
{
    public SlugcatStats.Name saveStateNumber;
    public SaveState saveState;

    public StoryGameSession(SlugcatStats.Name saveStateNumber, RainWorldGame game) : base(game)
    {
        On.StoryGameSession.ctorChain((s, n, g) => s.CtorBody(n, g))(this, saveStateNumber, game);
    }

    private void CtorBody(SlugcatStats.Name saveStateNumber, RainWorldGame game)
    {
        this.game = game;
        this.saveStateNumber = saveStateNumber;
        saveState = new SaveState(saveStateNumber);
        characterStats = new SlugcatStats(saveStateNumber, false);
    }
}

public class SaveState
{
    public SlugcatStats.Name saveStateNumber;
    public int cycleNumber;
    public MiscWorldSaveData miscWorldSaveData = new MiscWorldSaveData();
    public DeathPersistentSaveData deathPersistentSaveData = new DeathPersistentSaveData();
    public DreamsState dreamsState = new DreamsState();

    public SaveState(SlugcatStats.Name saveStateNumber)
    {
        this.saveStateNumber = saveStateNumber;
    }
}

public class MiscWorldSaveData
{
    public int SSaiConversationsHad;
}

public class DeathPersistentSaveData
{
    public bool theMark;
    public bool reinforcedKarma;
}

public class DreamsState
{
    public DreamID upcomingDream;

    public class DreamID : ExtEnum<DreamID>
    {
        public DreamID(string value, bool register = false) : base(value, register)
        {
        }
    }
}

public struct WorldCoordinate
{
    public int room;
    public int x;
    public int y;
    public int abstractNode;

    public WorldCoordinate(int room, int x, int y, int abstractNode)
    {
        this.room = room;
        this.x = x;
        this.y = y;
        this.abstractNode = abstractNode;
    }

    public override string ToString() => room + "." + x + "." + y + "." + abstractNode;
}

public struct EntityID
{
    public int spawner;
    public int number;

    public EntityID(int spawner, int number)
    {
        this.spawner = spawner;
        this.number = number;
    }

    public override string ToString() => "ID." + spawner + "." + number;
}

public class World
{
    public RainWorldGame game;
    public List<AbstractRoom> abstractRooms = new();

    public World(RainWorldGame game)
    {
        this.game = game;
    }

    /// <summary>
    /// The index here is the room's position in abstractRooms, starting at 0, as the Room ctor
    /// assigns it. The game's World offsets room numbers by its firstRoomIndex.
    /// </summary>
    public AbstractRoom GetAbstractRoom(int index) => index >= 0 && index < abstractRooms.Count ? abstractRooms[index] : null;
    public AbstractRoom GetAbstractRoom(string name) => abstractRooms.FirstOrDefault(r => r.name == name);
}

public class AbstractRoom
{
    public string name;
    public int index;
    public World world;
    public Room realizedRoom;
    public List<AbstractCreature> creatures = new();
    public List<AbstractPhysicalObject> entities = new();

    public AbstractRoom(string name, World world, int index)
    {
        this.name = name;
        this.world = world;
        this.index = index;
    }

    public void AddEntity(AbstractPhysicalObject ent)
    {
        if (!entities.Contains(ent)) entities.Add(ent);
        if (ent is AbstractCreature ac && !creatures.Contains(ac)) creatures.Add(ac);
        ent.Room = this;
        ent.pos.room = index;
    }
}

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;

    public virtual void Update(bool eu)
    {
    }

    public virtual void Destroy()
    {
        slatedForDeletetion = true;
    }
}

public class Room
{
    public const float TileSize = 20f;

    public RainWorldGame game;
    public World world;
    public AbstractRoom abstractRoom;
    public int Width;
    public int Height;
    public Tile[,] Tiles;
    public List<UpdatableAndDeletable> updateList = new();
    public List<IntVector2> lockedShortcuts = new();
    public IntVector2[] shortcutsIndex = new IntVector2[0];
    public List<SoundID> soundsPlayed = new();
    public List<Noise.InGameNoise> noises = new();
    public bool lastEu;

    /// <summary>A realized room of width x height air tiles, registered in game.world.</summary>
    public Room(RainWorldGame game, string name, int width, int height)
    {
        this.game = game;
        world = game.world;
        abstractRoom = new AbstractRoom(name, world, world.abstractRooms.Count);
        abstractRoom.realizedRoom = this;
        world.abstractRooms.Add(abstractRoom);
        Width = width;
        Height = height;
        Tiles = new Tile[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Tiles[x, y] = new Tile();
            }
        }
    }

    public class Tile
    {
        public TerrainType Terrain = TerrainType.Air;

        public enum TerrainType
        {
            Air,
            Solid
        }

        public bool IsSolid() => Terrain == TerrainType.Solid;
    }

    public List<Player> PlayersInRoom => updateList.OfType<Player>().ToList();
    public FloatRect RoomRect => new FloatRect(0f, 0f, Width * TileSize, Height * TileSize);

    /// <summary>Tiles outside the grid give the nearest edge tile.</summary>
    public Tile GetTile(int x, int y) => Tiles[Mathf.Clamp(x, 0, Width - 1), Mathf.Clamp(y, 0, Height - 1)];
    public Tile GetTile(Vector2 pos) => GetTile(Mathf.FloorToInt(pos.x / TileSize), Mathf.FloorToInt(pos.y / TileSize));
    public IntVector2 GetTilePosition(Vector2 pos) => new IntVector2(Mathf.FloorToInt(pos.x / TileSize), Mathf.FloorToInt(pos.y / TileSize));
    public WorldCoordinate GetWorldCoordinate(Vector2 pos) => new WorldCoordinate(abstractRoom.index, Mathf.FloorToInt(pos.x / TileSize), Mathf.FloorToInt(pos.y / TileSize), -1);
    public Vector2 MiddleOfTile(int x, int y) => new Vector2((x + 0.5f) * TileSize, (y + 0.5f) * TileSize);
    public Vector2 MiddleOfTile(WorldCoordinate pos) => MiddleOfTile(pos.x, pos.y);

    public void AddObject(UpdatableAndDeletable obj)
    {
        if (!updateList.Contains(obj)) updateList.Add(obj);
        obj.room = this;
        foreach (RoomCamera camera in game.cameras)
        {
            if (camera.room == this) camera.NewObjectInRoom(obj);
        }
    }

    /// <summary>
    /// One frame: each object in the update list updates (objects added during the frame too),
    /// destroyed ones are removed, and when a camera views this room every graphics module updates.
    /// </summary>
    public void Update()
    {
        lastEu = !lastEu;
        for (int i = 0; i < updateList.Count; i++)
        {
            UpdatableAndDeletable obj = updateList[i];
            if (!obj.slatedForDeletetion && obj.room == this) obj.Update(lastEu);
        }
        updateList.RemoveAll(o => o.slatedForDeletetion || o.room != this);
        if (game.cameras.Any(c => c.room == this))
        {
            foreach (PhysicalObject obj in updateList.OfType<PhysicalObject>().ToArray())
            {
                obj.graphicsModule?.Update();
            }
        }
    }

    /// <summary>
    /// Each PlaySound overload only appends the id to soundsPlayed, so callers can check which
    /// sounds fired. Nothing is played and no emitter is returned, unlike the game.
    /// </summary>
    public void PlaySound(SoundID soundId, BodyChunk chunk)
    {
        soundsPlayed.Add(soundId);
    }

    public void PlaySound(SoundID soundId, Vector2 pos)
    {
        soundsPlayed.Add(soundId);
    }

    public void PlaySound(SoundID soundId, float pan, float vol, float pitch)
    {
        soundsPlayed.Add(soundId);
    }

    /// <summary>
    /// Darkness and LightSourceExposure always give 0 here, so every position counts as fully lit
    /// and unexposed. In the game both come from the room's lighting.
    /// </summary>
    public float Darkness(Vector2 pos) => 0f;
    public float LightSourceExposure(Vector2 pos) => 0f;

    public void ScreenMovement(Vector2? pos, Vector2 bump, float shake)
    {
        foreach (RoomCamera camera in game.cameras)
        {
            if (camera.room == this) camera.screenShake = Mathf.Max(camera.screenShake, shake);
        }
    }

    public void InGameNoise(Noise.InGameNoise noise)
    {
        noises.Add(noise);
    }

    /// <summary>
    /// Adds a player creature at pos: its PlayerState gets the next player number and the given
    /// character (the game's StoryCharacter by default), it joins game.Players, is realized
    /// (the Player ctor hooks run with room already set) and placed here. The first player
    /// gets cameras[0].hud and is followed by that camera.
    /// </summary>
    public Player AddPlayer(Vector2 pos, SlugcatStats.Name character = null)
    {
        AbstractCreature ac = new AbstractCreature(world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.Slugcat), null, GetWorldCoordinate(pos), game.GetNewID());
        ac.state = new PlayerState(ac, game.Players.Count, character ?? game.StoryCharacter, false);
        game.Players.Add(ac);
        abstractRoom.AddEntity(ac);
        ac.RealizeInRoom();
        Player player = ac.realizedCreature as Player;
        player.SetPosition(pos);
        if (game.cameras[0].hud == null)
        {
            game.cameras[0].followAbstractCreature = ac;
            game.cameras[0].FireUpSinglePlayerHUD(player);
        }
        return player;
    }

    public Creature AddCreature(CreatureTemplate.Type type, Vector2 pos)
    {
        AbstractCreature ac = new AbstractCreature(world, StaticWorld.GetCreatureTemplate(type), null, GetWorldCoordinate(pos), game.GetNewID());
        abstractRoom.AddEntity(ac);
        ac.RealizeInRoom();
        ac.realizedCreature?.SetPosition(pos);
        return ac.realizedCreature;
    }

    /// <summary>Adds a realized item (Spear, Rock, DangleFruit, ... ; JokeRifle gets an AbstractRifle).</summary>
    public PhysicalObject AddItem(AbstractPhysicalObject.AbstractObjectType type, Vector2 pos)
    {
        AbstractPhysicalObject apo;
        if (type == AbstractPhysicalObject.AbstractObjectType.Spear) apo = new AbstractSpear(world, null, GetWorldCoordinate(pos), game.GetNewID(), false);
        else if (type == MoreSlugcats.MoreSlugcatsEnums.AbstractObjectType.JokeRifle) apo = new JokeRifle.AbstractRifle(world, null, GetWorldCoordinate(pos), game.GetNewID());
        else apo = new AbstractPhysicalObject(world, type, null, GetWorldCoordinate(pos), game.GetNewID());
        abstractRoom.AddEntity(apo);
        apo.RealizeInRoom();
        apo.realizedObject?.SetPosition(pos);
        return apo.realizedObject;
    }
}

public struct FloatRect
{
    public float left;
    public float bottom;
    public float right;
    public float top;

    public FloatRect(float left, float bottom, float right, float top)
    {
        this.left = left;
        this.bottom = bottom;
        this.right = right;
        this.top = top;
    }

    public enum CornerLabel
    {
        A,
        B,
        C,
        D
    }

    public FloatRect Grow(float f) => new FloatRect(left - f, bottom - f, right + f, top + f);

    /// <summary>A = left-top, B = right-top, C = right-bottom, D = left-bottom.</summary>
    public Vector2 GetCorner(CornerLabel corner)
    {
        switch (corner)
        {
            case CornerLabel.A: return new Vector2(left, top);
            case CornerLabel.B: return new Vector2(right, top);
            case CornerLabel.C: return new Vector2(right, bottom);
            default: return new Vector2(left, bottom);
        }
    }
}

public class Noise
{
    public struct InGameNoise
    {
        public Vector2 pos;
        public float strength;
        public PhysicalObject sourceObject;
        public float interesting;

        public InGameNoise(Vector2 pos, float strength, PhysicalObject sourceObject, float interesting)
        {
            this.pos = pos;
            this.strength = strength;
            this.sourceObject = sourceObject;
            this.interesting = interesting;
        }
    }
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x;
        public int y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => "(" + x + ", " + y + ")";
    }

    public static class Custom
    {
        /// <summary>0 degrees points up, 90 right.</summary>
        public static Vector2 DegToVec(float ang)
        {
            float rad = ang * Mathf.Deg2Rad;
            return new Vector2(Mathf.Sin(rad), Mathf.Cos(rad));
        }

        public static float VecToDeg(Vector2 v)
        {
            return Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg;
        }

        public static Vector2 RNV()
        {
            return DegToVec(UnityEngine.Random.value * 360f);
        }

        public static float Dist(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static int IntClamp(int val, int inclMin, int inclMax) => val < inclMin ? inclMin : (val > inclMax ? inclMax : val);

        public static Color HSL2RGB(float h, float s, float l)
        {
            if (s <= 0f) return new Color(l, l, l);
            float q = l < 0.5f ? l * (1f + s) : l + s - l * s;
            float p = 2f * l - q;
            return new Color(HueToRgb(p, q, h + 1f / 3f), HueToRgb(p, q, h), HueToRgb(p, q, h - 1f / 3f));
        }

        private static float HueToRgb(float p, float q, float t)
        {
            t -= Mathf.Floor(t);
            if (t < 1f / 6f) return p + (q - p) * 6f * t;
            if (t < 0.5f) return q;
            if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
            return p;
        }

        public static void LogWarning(string text)
        {
            Console.WriteLine(text);
        }

        /// <summary>The point where the segment from a to b leaves rect (b if it stays inside), as a zero-size rect.</summary>
        public static FloatRect RectCollision(Vector2 a, Vector2 b, FloatRect rect)
        {
            float t = 1f;
            Vector2 d = b - a;
            if (d.x > 0f) t = Math.Min(t, (rect.right - a.x) / d.x);
            if (d.x < 0f) t = Math.Min(t, (rect.left - a.x) / d.x);
            if (d.y > 0f) t = Math.Min(t, (rect.top - a.y) / d.y);
            if (d.y < 0f) t = Math.Min(t, (rect.bottom - a.y) / d.y);
            Vector2 p = a + d * Math.Max(0f, t);
            return new FloatRect(p.x, p.y, p.x, p.y);
        }
    }
}
