/*
 * Registers and unregisters the mod's extensible enum values in one place.
 * RegisterAllEnumExtensions runs the four RegisterValues calls only while the static flag is
 * clear. UnregisterAllEnumExtensions runs the matching UnregisterValues calls and clears the flag,
 * so a later register call registers again.
 */
using System;
using BepInEx;
using MonoMod.RuntimeDetour;
using MoreSlugcats;
using UnityEngine;
using RWCustom;
using Random = UnityEngine.Random;
using SlugBase;
using SlugBase.Features;
using static SlugBase.Features.FeatureTypes;

using Fisobs.Core;
using Fisobs.Creatures;
using Fisobs.Properties;
using Fisobs.Items;
using Fisobs.Sandbox;
using Color = UnityEngine.Color;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Vector4 = UnityEngine.Vector4;
using Mathf = UnityEngine.Mathf;
using static Mutant.Plugin;
using Smoke;
using EmgTx;
using System.Runtime.CompilerServices;
using System.Security.Permissions;




namespace Mutant
{
    public class MutantEnums
    {
        public static bool registered = false;

        public static void RegisterAllEnumExtensions()
        {

            // Guards against registering the same values twice when this is called more than once.
            if (!registered)
            {
                registered = true;

                Plugin.ConversationID.RegisterValues();
                Plugin.MutantCustomAction.RegisterValues();
                Plugin.MutantCustomSubBehaviourID.RegisterValues();
                Mutant.Mutant_Dream.DreamID.RegisterValues();
            }
        }

        public static void UnregisterAllEnumExtensions()
        {
            // Only one ExtEnum with the same name can exist at a time, so our own values are unregistered here.

            Plugin.ConversationID.UnregisterValues();
            Plugin.MutantCustomAction.UnregisterValues();
            Plugin.MutantCustomSubBehaviourID.UnregisterValues();
            Mutant.Mutant_Dream.DreamID.UnregisterValues();
            // Cleared last so a following RegisterAllEnumExtensions call is not skipped.
            registered = false;


        }

        /// <summary>
        /// A null argument does nothing; otherwise the value's own Unregister is called.
        /// </summary>
        public static void Unregister<T>(ExtEnum<T> extEnum) where T : ExtEnum<T> // This is just a shortcut
        {
            if (extEnum != null)
            {
                extEnum.Unregister();
            }
        }
    }
}
