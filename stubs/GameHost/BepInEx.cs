/*
 * Stand-in for BepInEx (BepInPlugin, BaseUnityPlugin, ManualLogSource) and MonoMod.RuntimeDetour
 * (Hook), written from the mod's callers. A Hook registers its target method for the source
 * method; a stand-in method that can be detoured runs Hook.Chain (the detour registered last runs
 * first, each orig calling the next, the method's own body innermost).
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID;
        public string Name;
        public string Version;

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    public class BaseUnityPlugin
    {
        public BepInEx.Logging.ManualLogSource Logger;

        public BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new BepInEx.Logging.ManualLogSource(info != null ? info.Name : GetType().Name);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName;
        public List<string> lines = new();

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        private void Log(string level, object data)
        {
            string line = "[" + level + ":" + SourceName + "] " + data;
            lines.Add(line);
            Console.WriteLine(line);
        }

        public void LogError(object data) => Log("Error", data);
        public void LogMessage(object data) => Log("Message", data);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
    }
}

namespace MonoMod.RuntimeDetour
{
    public class Hook : IDisposable
    {
        private static readonly Dictionary<RuntimeMethodHandle, List<MethodInfo>> detours = new();

        public MethodBase Source;
        public MethodInfo Target;

        /// <summary>to is static: its first parameter is the orig delegate, then the instance, then the arguments.</summary>
        public Hook(MethodBase from, MethodInfo to)
        {
            Source = from;
            Target = to;
            if (!detours.TryGetValue(from.MethodHandle, out List<MethodInfo> list))
            {
                list = new List<MethodInfo>();
                detours[from.MethodHandle] = list;
            }
            list.Add(to);
        }

        public void Dispose()
        {
            if (detours.TryGetValue(Source.MethodHandle, out List<MethodInfo> list)) list.Remove(Target);
        }

        public static int CountFor(MethodBase method) => detours.TryGetValue(method.MethodHandle, out List<MethodInfo> list) ? list.Count : 0;

        /// <summary>Wraps body in every detour registered for method; wrap(detour, inner) gives the delegate that calls detour with inner as orig.</summary>
        public static TOrig Chain<TOrig, TDetour>(MethodBase method, TOrig body, Func<TDetour, TOrig, TOrig> wrap) where TDetour : Delegate
        {
            TOrig orig = body;
            if (detours.TryGetValue(method.MethodHandle, out List<MethodInfo> list))
            {
                foreach (MethodInfo to in list.ToArray())
                {
                    orig = wrap((TDetour)to.CreateDelegate(typeof(TDetour)), orig);
                }
            }
            return orig;
        }
    }
}
