/*
 * Does the host's part for the mod, in order: BepInEx constructs Mutant.Plugin and calls OnEnable,
 * the game calls OnModsInit, a story session for the Mutant starts, a Mutant player is put in a
 * room, and frames of update and drawing run. Prints the tentacle count, food and heart level.
 */
using System;
using Mutant;
using SlugBase.SaveData;
using UnityEngine;

new Plugin().OnEnable();
new RainWorld().OnModsInit();

RainWorldGame game = new RainWorldGame(Plugin.SlugName);
Room room = new Room(game, "SU_A01", 48, 20);
for (int x = 0; x < 48; x++)
{
    room.GetTile(x, 0).Terrain = Room.Tile.TerrainType.Solid;
}
Player player = room.AddPlayer(new Vector2(300f, 40f));
game.cameras[0].MoveCamera(room);
player.AddFood(20);

for (int frame = 0; frame < 300; frame++)
{
    game.Update();
    game.cameras[0].DrawUpdate(0.5f, 1f);
}

game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData().TryGet("mutant0", out MutantSaveData record);
Console.WriteLine($"Tentacles: {record.Legnumber}");
Console.WriteLine($"Food: {player.CurrentFood}, to hibernate: {player.slugcatStats.foodToHibernate}");
Console.WriteLine($"Heart level: {Plugin.GetHeartLevel(player)}");
