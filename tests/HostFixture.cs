/*
 * Does the host's part once per test run: BepInEx constructs the plug-in and calls OnEnable, and the
 * game calls OnModsInit. Every test class joins the "Host" collection, so the tests share these
 * static hooks and run one after another. Scene makes a game, a room with a floor and a player.
 */
using System.Collections.Generic;
using Mutant;
using SlugBase.SaveData;
using UnityEngine;
using Xunit;

[CollectionDefinition("Host")]
public class HostCollection : ICollectionFixture<HostFixture>
{
}

public class HostFixture
{
    public readonly Plugin Plugin;
    public readonly RainWorld RainWorld;

    public HostFixture()
    {
        Plugin = new Plugin();
        Plugin.OnEnable();
        RainWorld = new RainWorld();
        RainWorld.OnModsInit();
    }
}

internal static class Scene
{
    /// <summary>Every option back at its default, Time and Random fixed, the story statics cleared.</summary>
    public static void Reset()
    {
        foreach (dynamic configurable in Plugin.option.config.configurables.Values)
        {
            configurable.Value = configurable.defaultValue;
        }
        Time.deltaTime = 1f / 32f;
        Random.InitState(1);
    }

    /// <summary>A game for the character, its room "name" with a solid floor row, and the camera on it.</summary>
    public static Room NewRoom(bool story = true, string name = "SU_A01", SlugcatStats.Name character = null)
    {
        Reset();
        RainWorldGame game = new RainWorldGame(character ?? Plugin.SlugName, story);
        Room room = new Room(game, name, 48, 30);
        for (int x = 0; x < 48; x++)
        {
            room.GetTile(x, 0).Terrain = Room.Tile.TerrainType.Solid;
        }
        game.cameras[0].MoveCamera(room);
        return room;
    }

    public static Player NewPlayer(bool story = true, SlugcatStats.Name character = null)
    {
        Room room = NewRoom(story, "SU_A01", character);
        return room.AddPlayer(new Vector2(300f, 30f));
    }

    public static SlugBaseSaveData Save(Player player) => player.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData();

    public static PlayerModuleManager.PlayerModule Module(Player player)
    {
        PlayerModuleManager.PlayerModules.TryGetValue(player, out var module);
        return module;
    }

    public static MutantSaveData Record(Player player) => Save(player).ForceGet<MutantSaveData>("mutant" + player.playerState.playerNumber);

    /// <summary>Runs frames of the game and the camera, with the given input held.</summary>
    public static void Run(RainWorldGame game, int frames, Player player = null, Player.InputPackage input = default)
    {
        for (int i = 0; i < frames; i++)
        {
            if (player != null) player.nextInput = input;
            game.Update();
            game.cameras[0].DrawUpdate(0.5f, 1f);
        }
    }
}
