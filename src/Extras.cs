/*
 * Wraps a mod-init hook so the resource loader runs once, after the game's own init. Loader
 * exceptions are logged, and the flag is already set, so the loader is not retried.
 */
using IL;
using RWCustom;
using System;
using UnityEngine;
using static HUD.FoodMeter;

static class Extras
{
    static bool _initialized;

    public static On.RainWorld.hook_OnModsInit WrapInit(Action<RainWorld> loadResources)
    {
        return (orig, self) =>
        {
            orig(self);
            try
            {
                if (!_initialized)
                {
                    _initialized = true;
                    loadResources(self);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        };
    }
}
