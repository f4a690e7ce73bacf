/*
 * Stand-in for the SlugBase mod (character registry, SlugBaseSaveData and its extension methods,
 * the Features namespace), written from the mod's callers. GetSlugBaseData gives one store per
 * save-data object; Set keeps the object itself, so TryGet hands back the same reference.
 * RegisterAll reads "<mod folder>/slugbase/*.json" and registers each "id" as a slugcat name.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace SlugBase
{
    public class SlugBaseCharacter
    {
        public static readonly Dictionary<string, SlugBaseCharacter> Registry = new();

        public string id;
        public string path;
        public SlugcatStats.Name Name;

        public static void RegisterAll(string modFolder)
        {
            string folder = Path.Combine(modFolder, "slugbase");
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder, "*.json"))
            {
                Register(file);
            }
        }

        public static SlugBaseCharacter Register(string jsonPath)
        {
            Match match = Regex.Match(File.ReadAllText(jsonPath), "\"id\"\\s*:\\s*\"([^\"]+)\"");
            if (!match.Success) return null;
            SlugBaseCharacter character = new SlugBaseCharacter { id = match.Groups[1].Value, path = jsonPath };
            character.Name = new SlugcatStats.Name(character.id, true);
            Registry[character.id] = character;
            return character;
        }
    }
}

namespace SlugBase.Features
{
    public static class FeatureTypes
    {
    }
}

namespace SlugBase.SaveData
{
    public class SlugBaseSaveData
    {
        public readonly Dictionary<string, object> data = new();

        /// <summary>False and default(T) when the key is missing or holds another type.</summary>
        public bool TryGet<T>(string key, out T value)
        {
            if (data.TryGetValue(key, out object stored) && stored is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Set<T>(string key, T value)
        {
            data[key] = value;
        }
    }

    public static class SaveDataExtension
    {
        private static readonly ConditionalWeakTable<object, SlugBaseSaveData> stores = new();

        public static SlugBaseSaveData GetSlugBaseData(this MiscWorldSaveData data) => stores.GetValue(data, d => new SlugBaseSaveData());

        public static SlugBaseSaveData GetSlugBaseData(this PlayerProgression.MiscProgressionData data) => stores.GetValue(data, d => new SlugBaseSaveData());
    }
}
