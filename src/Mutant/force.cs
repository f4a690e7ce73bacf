/*
 * Extension that reads a named SlugBase save value and returns default(T) whenever TryGet reports
 * no value, instead of failing.
 */
using SlugBase.SaveData;
namespace Mutant
{
    public static class force
    {
        public static T ForceGet<T>(this SlugBaseSaveData self, string name)
        {
            if (self.TryGet(name, out T result))
            {
                return result;
            }
            else
            {
                return default(T);
            }
        }
    }
}
