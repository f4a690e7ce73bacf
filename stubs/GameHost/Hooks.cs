/*
 * Stand-in for MonoMod HookGen's On.* hook events over Rain World methods, written from the mod's
 * callers. Each hooked method has orig_X / hook_X delegates and an event X; the stand-in method
 * calls XChain(body)(...), which runs the handler added last first, each orig calling the next,
 * and the stand-in's own body innermost. The IL namespace only has to exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class HookChain
{
    /// <summary>Folds the handlers over the body: the first added sits next to the body, the last added runs first.</summary>
    public static TOrig Build<THook, TOrig>(List<THook> hooks, TOrig body, Func<THook, TOrig, TOrig> wrap)
    {
        TOrig orig = body;
        foreach (THook hook in hooks.ToArray())
        {
            orig = wrap(hook, orig);
        }
        return orig;
    }
}

namespace IL
{
    /// <summary>
    /// Only this empty class lives in the IL namespace, so no IL.* hook events exist in this stub.
    /// HookGen generates an IL manipulation event beside each On.* event.
    /// </summary>
    public static class ILHooksAnchor
    {
    }
}

namespace On
{
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static readonly List<hook_OnModsInit> OnModsInitHooks = new();
        public static event hook_OnModsInit OnModsInit { add { OnModsInitHooks.Add(value); } remove { OnModsInitHooks.Remove(value); } }
        public static orig_OnModsInit OnModsInitChain(orig_OnModsInit body) => HookChain.Build(OnModsInitHooks, body, (h, o) => s => h(o, s));
    }

    public static class PhysicalObject
    {
        public delegate void orig_Update(global::PhysicalObject self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::PhysicalObject self, bool eu);
        public static readonly List<hook_Update> UpdateHooks = new();
        public static event hook_Update Update { add { UpdateHooks.Add(value); } remove { UpdateHooks.Remove(value); } }
        public static orig_Update UpdateChain(orig_Update body) => HookChain.Build(UpdateHooks, body, (h, o) => (s, eu) => h(o, s, eu));
    }

    public static class Creature
    {
        public delegate void orig_Update(global::Creature self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Creature self, bool eu);
        public static readonly List<hook_Update> UpdateHooks = new();
        public static event hook_Update Update { add { UpdateHooks.Add(value); } remove { UpdateHooks.Remove(value); } }
        public static orig_Update UpdateChain(orig_Update body) => HookChain.Build(UpdateHooks, body, (h, o) => (s, eu) => h(o, s, eu));

        public delegate void orig_Violence(global::Creature self, global::BodyChunk source, Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
        public delegate void hook_Violence(orig_Violence orig, global::Creature self, global::BodyChunk source, Vector2? directionAndMomentum, global::BodyChunk hitChunk, global::PhysicalObject.Appendage.Pos hitAppendage, global::Creature.DamageType type, float damage, float stunBonus);
        public static readonly List<hook_Violence> ViolenceHooks = new();
        public static event hook_Violence Violence { add { ViolenceHooks.Add(value); } remove { ViolenceHooks.Remove(value); } }
        public static orig_Violence ViolenceChain(orig_Violence body) => HookChain.Build(ViolenceHooks, body, (h, o) => (s, a, b, c, d, e, f, g) => h(o, s, a, b, c, d, e, f, g));
    }

    public static class Player
    {
        public delegate void orig_ctor(global::Player self, global::AbstractCreature abstractCreature, global::World world);
        public delegate void hook_ctor(orig_ctor orig, global::Player self, global::AbstractCreature abstractCreature, global::World world);
        public static readonly List<hook_ctor> ctorHooks = new();
        public static event hook_ctor ctor { add { ctorHooks.Add(value); } remove { ctorHooks.Remove(value); } }
        public static orig_ctor ctorChain(orig_ctor body) => HookChain.Build(ctorHooks, body, (h, o) => (s, a, w) => h(o, s, a, w));

        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static readonly List<hook_Update> UpdateHooks = new();
        public static event hook_Update Update { add { UpdateHooks.Add(value); } remove { UpdateHooks.Remove(value); } }
        public static orig_Update UpdateChain(orig_Update body) => HookChain.Build(UpdateHooks, body, (h, o) => (s, eu) => h(o, s, eu));

        public delegate void orig_ThrowObject(global::Player self, int grasp, bool eu);
        public delegate void hook_ThrowObject(orig_ThrowObject orig, global::Player self, int grasp, bool eu);
        public static readonly List<hook_ThrowObject> ThrowObjectHooks = new();
        public static event hook_ThrowObject ThrowObject { add { ThrowObjectHooks.Add(value); } remove { ThrowObjectHooks.Remove(value); } }
        public static orig_ThrowObject ThrowObjectChain(orig_ThrowObject body) => HookChain.Build(ThrowObjectHooks, body, (h, o) => (s, g, eu) => h(o, s, g, eu));

        public delegate bool orig_CanIPickThisUp(global::Player self, global::PhysicalObject obj);
        public delegate bool hook_CanIPickThisUp(orig_CanIPickThisUp orig, global::Player self, global::PhysicalObject obj);
        public static readonly List<hook_CanIPickThisUp> CanIPickThisUpHooks = new();
        public static event hook_CanIPickThisUp CanIPickThisUp { add { CanIPickThisUpHooks.Add(value); } remove { CanIPickThisUpHooks.Remove(value); } }
        public static orig_CanIPickThisUp CanIPickThisUpChain(orig_CanIPickThisUp body) => HookChain.Build(CanIPickThisUpHooks, body, (h, o) => (s, obj) => h(o, s, obj));

        public delegate void orig_Die(global::Player self);
        public delegate void hook_Die(orig_Die orig, global::Player self);
        public static readonly List<hook_Die> DieHooks = new();
        public static event hook_Die Die { add { DieHooks.Add(value); } remove { DieHooks.Remove(value); } }
        public static orig_Die DieChain(orig_Die body) => HookChain.Build(DieHooks, body, (h, o) => s => h(o, s));
    }

    public static class DartMaggot
    {
        public delegate void orig_Update(global::DartMaggot self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::DartMaggot self, bool eu);
        public static readonly List<hook_Update> UpdateHooks = new();
        public static event hook_Update Update { add { UpdateHooks.Add(value); } remove { UpdateHooks.Remove(value); } }
        public static orig_Update UpdateChain(orig_Update body) => HookChain.Build(UpdateHooks, body, (h, o) => (s, eu) => h(o, s, eu));
    }

    public static class Centipede
    {
        public delegate void orig_Shock(global::Centipede self, global::PhysicalObject shockObj);
        public delegate void hook_Shock(orig_Shock orig, global::Centipede self, global::PhysicalObject shockObj);
        public static readonly List<hook_Shock> ShockHooks = new();
        public static event hook_Shock Shock { add { ShockHooks.Add(value); } remove { ShockHooks.Remove(value); } }
        public static orig_Shock ShockChain(orig_Shock body) => HookChain.Build(ShockHooks, body, (h, o) => (s, obj) => h(o, s, obj));
    }

    public static class PlayerGraphics
    {
        public delegate void orig_InitiateSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam);
        public delegate void hook_InitiateSprites(orig_InitiateSprites orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam);
        public static readonly List<hook_InitiateSprites> InitiateSpritesHooks = new();
        public static event hook_InitiateSprites InitiateSprites { add { InitiateSpritesHooks.Add(value); } remove { InitiateSpritesHooks.Remove(value); } }
        public static orig_InitiateSprites InitiateSpritesChain(orig_InitiateSprites body) => HookChain.Build(InitiateSpritesHooks, body, (h, o) => (s, l, c) => h(o, s, l, c));

        public delegate void orig_DrawSprites(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
        public static readonly List<hook_DrawSprites> DrawSpritesHooks = new();
        public static event hook_DrawSprites DrawSprites { add { DrawSpritesHooks.Add(value); } remove { DrawSpritesHooks.Remove(value); } }
        public static orig_DrawSprites DrawSpritesChain(orig_DrawSprites body) => HookChain.Build(DrawSpritesHooks, body, (h, o) => (s, l, c, t, p) => h(o, s, l, c, t, p));

        public delegate void orig_AddToContainer(global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::FContainer newContatiner);
        public delegate void hook_AddToContainer(orig_AddToContainer orig, global::PlayerGraphics self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::FContainer newContatiner);
        public static readonly List<hook_AddToContainer> AddToContainerHooks = new();
        public static event hook_AddToContainer AddToContainer { add { AddToContainerHooks.Add(value); } remove { AddToContainerHooks.Remove(value); } }
        public static orig_AddToContainer AddToContainerChain(orig_AddToContainer body) => HookChain.Build(AddToContainerHooks, body, (h, o) => (s, l, c, n) => h(o, s, l, c, n));

        public delegate void orig_Update(global::PlayerGraphics self);
        public delegate void hook_Update(orig_Update orig, global::PlayerGraphics self);
        public static readonly List<hook_Update> UpdateHooks = new();
        public static event hook_Update Update { add { UpdateHooks.Add(value); } remove { UpdateHooks.Remove(value); } }
        public static orig_Update UpdateChain(orig_Update body) => HookChain.Build(UpdateHooks, body, (h, o) => s => h(o, s));
    }

    public static class RoomCamera
    {
        public static class SpriteLeaser
        {
            public delegate void orig_Update(global::RoomCamera.SpriteLeaser self, float timeStacker, global::RoomCamera rCam, Vector2 camPos);
            public delegate void hook_Update(orig_Update orig, global::RoomCamera.SpriteLeaser self, float timeStacker, global::RoomCamera rCam, Vector2 camPos);
            public static readonly List<hook_Update> UpdateHooks = new();
            public static event hook_Update Update { add { UpdateHooks.Add(value); } remove { UpdateHooks.Remove(value); } }
            public static orig_Update UpdateChain(orig_Update body) => HookChain.Build(UpdateHooks, body, (h, o) => (s, t, c, p) => h(o, s, t, c, p));
        }
    }

    public static class SSOracleBehavior
    {
        public delegate void orig_SeePlayer(global::SSOracleBehavior self);
        public delegate void hook_SeePlayer(orig_SeePlayer orig, global::SSOracleBehavior self);
        public static readonly List<hook_SeePlayer> SeePlayerHooks = new();
        public static event hook_SeePlayer SeePlayer { add { SeePlayerHooks.Add(value); } remove { SeePlayerHooks.Remove(value); } }
        public static orig_SeePlayer SeePlayerChain(orig_SeePlayer body) => HookChain.Build(SeePlayerHooks, body, (h, o) => s => h(o, s));

        public delegate void orig_NewAction(global::SSOracleBehavior self, global::SSOracleBehavior.Action nextAction);
        public delegate void hook_NewAction(orig_NewAction orig, global::SSOracleBehavior self, global::SSOracleBehavior.Action nextAction);
        public static readonly List<hook_NewAction> NewActionHooks = new();
        public static event hook_NewAction NewAction { add { NewActionHooks.Add(value); } remove { NewActionHooks.Remove(value); } }
        public static orig_NewAction NewActionChain(orig_NewAction body) => HookChain.Build(NewActionHooks, body, (h, o) => (s, a) => h(o, s, a));

        public static class PebblesConversation
        {
            public delegate void orig_AddEvents(global::SSOracleBehavior.PebblesConversation self);
            public delegate void hook_AddEvents(orig_AddEvents orig, global::SSOracleBehavior.PebblesConversation self);
            public static readonly List<hook_AddEvents> AddEventsHooks = new();
            public static event hook_AddEvents AddEvents { add { AddEventsHooks.Add(value); } remove { AddEventsHooks.Remove(value); } }
            public static orig_AddEvents AddEventsChain(orig_AddEvents body) => HookChain.Build(AddEventsHooks, body, (h, o) => s => h(o, s));
        }
    }

    public static class SlugcatStats
    {
        public delegate RWCustom.IntVector2 orig_SlugcatFoodMeter(global::SlugcatStats.Name slugcat);
        public delegate RWCustom.IntVector2 hook_SlugcatFoodMeter(orig_SlugcatFoodMeter orig, global::SlugcatStats.Name slugcat);
        public static readonly List<hook_SlugcatFoodMeter> SlugcatFoodMeterHooks = new();
        public static event hook_SlugcatFoodMeter SlugcatFoodMeter { add { SlugcatFoodMeterHooks.Add(value); } remove { SlugcatFoodMeterHooks.Remove(value); } }
        public static orig_SlugcatFoodMeter SlugcatFoodMeterChain(orig_SlugcatFoodMeter body) => HookChain.Build(SlugcatFoodMeterHooks, body, (h, o) => n => h(o, n));
    }

    public static class StoryGameSession
    {
        public delegate void orig_ctor(global::StoryGameSession self, global::SlugcatStats.Name saveStateNumber, global::RainWorldGame game);
        public delegate void hook_ctor(orig_ctor orig, global::StoryGameSession self, global::SlugcatStats.Name saveStateNumber, global::RainWorldGame game);
        public static readonly List<hook_ctor> ctorHooks = new();
        public static event hook_ctor ctor { add { ctorHooks.Add(value); } remove { ctorHooks.Remove(value); } }
        public static orig_ctor ctorChain(orig_ctor body) => HookChain.Build(ctorHooks, body, (h, o) => (s, n, g) => h(o, s, n, g));
    }
}

namespace On.HUD
{
    public static class HUD
    {
        public delegate void orig_InitSleepHud(global::HUD.HUD self, global::Menu.SleepAndDeathScreen sleepAndDeathScreen, global::HUD.Map.MapData mapData, global::SlugcatStats charStats);
        public delegate void hook_InitSleepHud(orig_InitSleepHud orig, global::HUD.HUD self, global::Menu.SleepAndDeathScreen sleepAndDeathScreen, global::HUD.Map.MapData mapData, global::SlugcatStats charStats);
        public static readonly List<hook_InitSleepHud> InitSleepHudHooks = new();
        public static event hook_InitSleepHud InitSleepHud { add { InitSleepHudHooks.Add(value); } remove { InitSleepHudHooks.Remove(value); } }
        public static orig_InitSleepHud InitSleepHudChain(orig_InitSleepHud body) => HookChain.Build(InitSleepHudHooks, body, (h, o) => (s, d, m, c) => h(o, s, d, m, c));
    }

    public static class FoodMeter
    {
        public static class MeterCircle
        {
            public delegate void orig_Draw(global::HUD.FoodMeter.MeterCircle self, float timeStacker);
            public delegate void hook_Draw(orig_Draw orig, global::HUD.FoodMeter.MeterCircle self, float timeStacker);
            public static readonly List<hook_Draw> DrawHooks = new();
            public static event hook_Draw Draw { add { DrawHooks.Add(value); } remove { DrawHooks.Remove(value); } }
            public static orig_Draw DrawChain(orig_Draw body) => HookChain.Build(DrawHooks, body, (h, o) => (s, t) => h(o, s, t));
        }
    }
}

namespace On.Menu
{
    public static class SlugcatSelectMenu
    {
        public static class SlugcatPageContinue
        {
            public delegate void orig_ctor(global::Menu.SlugcatSelectMenu.SlugcatPageContinue self, global::Menu.Menu menu, global::Menu.MenuObject owner, int pageIndex, global::SlugcatStats.Name slugcatNumber);
            public delegate void hook_ctor(orig_ctor orig, global::Menu.SlugcatSelectMenu.SlugcatPageContinue self, global::Menu.Menu menu, global::Menu.MenuObject owner, int pageIndex, global::SlugcatStats.Name slugcatNumber);
            public static readonly List<hook_ctor> ctorHooks = new();
            public static event hook_ctor ctor { add { ctorHooks.Add(value); } remove { ctorHooks.Remove(value); } }
            public static orig_ctor ctorChain(orig_ctor body) => HookChain.Build(ctorHooks, body, (h, o) => (s, m, ow, i, n) => h(o, s, m, ow, i, n));
        }
    }
}
