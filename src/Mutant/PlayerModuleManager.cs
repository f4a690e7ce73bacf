/*
 * Holds the per-player state for the modded character. A ConditionalWeakTable maps each Player to
 * one PlayerModule, so a module lives only as long as its player object and never keeps that
 * player alive. The module is a set of public timers, flags, counters and leg arrays that other
 * code reads and writes directly. Its constructor records only a weak reference to the player, so
 * every other field starts at its declared default.
 */
using BepInEx;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Mutant
{
    internal class PlayerModuleManager
    {
        /// <summary>
        /// Player_ctor adds one entry per Mutant player, and Add throws if the key is already
        /// present. Callers look modules up with TryGetValue, which gives null for a player that
        /// has no entry.
        /// </summary>
        public static readonly ConditionalWeakTable<Player, PlayerModule> PlayerModules = new();
        internal class PlayerModule
        {
            private WeakReference<Player> playerRef;

            public float dietimer;
            public float stuntimer;
            public float timer = 0;
            public float PutinLegtimer = 0;
            public int explosion_time;
            public int ResetingLegtimer = 0;
            public float Lightningtimer;
            public float Sparktimer;
            public float Smoketimer;
            public float ReleaseSmoketimer;
            public float HugeExplosiontimer;
            public float NoiseTimer;
            public int heartbeatTimer;

            /// <summary>
            /// These defaults stand until other code changes them; nothing in this file copies
            /// Legnumber or MaxLegNumber from the save record.
            /// </summary>
            public int MaxLegNumber = 4;
            public int LegLong = 8;
            public bool isHugeDie = false;
            public bool isExplosion = false;
            public bool isHugeExplosion = false;
            public bool isLightning;
            public bool isSpark;
            public bool isSmoke;
            public bool Reviving;
            public bool ResetingLeg;
            public bool StartRevive = false;
            public Player self;
            public int sleepReduce;
            public bool isbodyempty = false;
            /// <summary>
            /// Stays 1 unless Player_ctor finds the saved ending flag set and a heart level other
            /// than 1, in which case it becomes 2. PlayerGraphics_InitiateSprites checks for 2
            /// before adding the illness effect.
            /// </summary>
            public int headLevel = 1;
            /// <summary>
            /// Read and written as the heart level only outside story sessions; in story sessions
            /// GetHeartLevel and SetHeartLevel use the save record instead.
            /// </summary>
            public int HeartLevel = 0;
            public bool isheadempty = false;
            public bool Shocked;
            public int Legnumber = 3;
            public int CreateRevivespearTimer;
            public float ReviveCreatureTimer;
            public Creature RevivingCreature = null;
            public float addlegTimer;
            public int whiskersprite;
            public FAtlas tailAtlas;
            public TriangleMesh tailmesh;
            public float movelength;
            public float tailAngle;
            public int stuncounter = 0;
            /// <summary>
            /// Assigned by Player_ctor immediately after the module is added to the table.
            /// </summary>
            public Plugin Plugin;
            public int[] startsprite;
            public Vector2[,,] PointList;
            public Vector2[] LegTopPos;
            public int[] legmode;
            public PhysicalObject[] AimFoods;
            public PhysicalObject[] CatchItemList;
            public PlayerLonglegs.AbstractObjectOnLeg[] abstractSticks_OnLeg;
            public Vector2[] TubeLegCatchPos;
            public Vector2 Stage2_TubePos;
            public float[] HurtLegTimer;
            public float ControlTimer;
            public PhysicalObject[] HurtCreature;
            public bool isinWalkingMode = false;
            public PhysicalObject ReviveSpear;
            public Creature ReviveCreature;
            public bool legisbreak;
            public float StuckingTimer;
            //Storage
            public bool isinStorageMode;
            public int choosingIndex;
            public Vector2 StoragePlayerPos;

            public int[] physicalObjectOriginalCollisionLayers;
            /// <summary>
            /// Only the weak player reference is set here; reference-type fields such as PointList,
            /// legmode and self stay null until assigned.
            /// </summary>
            public PlayerModule(Player player)
            {
                this.playerRef = new WeakReference<Player>(player);
            }
        }
    }
}
