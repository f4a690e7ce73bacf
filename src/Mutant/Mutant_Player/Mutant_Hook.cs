/*
 * Hooks player, creature and graphics methods so that a slugcat named "Mutant" is shaped by how
 * many tentacles it has, a count the code calls Legnumber. That count changes its stats, throws,
 * jumps, food limits and death. Most handlers first read Legnumber: in a story session from
 * SlugBase misc-world save data under the key "mutant" plus the player number (created from
 * initialLegnumber when missing), otherwise from the per-player module in
 * PlayerModuleManager.PlayerModules. That module also holds the timers and flags the handlers
 * share. RevivePlayer turns a death into a revive by setting StartRevive and Reviving, which
 * Player_Revive then plays out over several seconds. Electric hits set Shocked, which routes death
 * into a delayed large explosion run by Player_ElectricityDie and ParticleEffect. The graphics
 * hooks swap the tail sprite for a textured mesh whose UVs shift with the tail's angle.
 */
using UnityEngine;
using RWCustom;
using Fisobs;
using System;
using SlugBase.SaveData;
using SlugBase;
using BepInEx;
using System.Security.Policy;
using MoreSlugcats;
using System.Runtime.ConstrainedExecution;
using Menu;
using static Mutant.Mutant_Player.Mutant_Hook;
using Random = UnityEngine.Random;

namespace Mutant.Mutant_Player
{
    /// <summary>
    /// Static holder of handlers. None of them does anything until Hook attaches it to the game's
    /// On.* events.
    /// </summary>
    class Mutant_Hook
    {
        // 옵션 읽기용 
        public static bool cantwitching { get { return Plugin.option.twitchingCheckBox.Value; } } //catchnerf
		/// <summary>
		/// Compared against OptionInterface.Translate of each label in Player_Throw. The stored
		/// string must equal the translated label for a branch to run, and a value matching no
		/// label leaves throws unchanged.
		/// </summary>
		public static string Throwingbonus { get { return Plugin.option.throwingbonus.Value; } }
		/// <summary>
		/// Compared the same way in Player_Strength and skillupdate, which choose the jump changes
		/// and the stat table from it.
		/// </summary>
		public static string Tentaclebonus { get { return Plugin.option.Tentaclebonus.Value; } }
		/// <summary>
		/// When true, a shock during a revive kills the player (Player_Revive), and RevivePlayer
		/// sends a shocked death straight to the large explosion.
		/// </summary>
		public static bool electrocution { get { return Plugin.option.electrocutionCheckBox.Value; } }
		/// <summary>
		/// Enables the dart maggot handling in Player_DartMaggot for Mutant players.
		/// </summary>
		public static bool Immune { get { return Plugin.option.ImmuneanesthesiaCheckBox.Value; } }
		/// <summary>
		/// Upper bound on tentacles when ManyTentacles is off. Player_Update_1 trims any excess
		/// with ReduceLeg. AddLeg refuses to grow past 4 in that mode, so a slider value above 4 is
		/// never reached by growth.
		/// </summary>
		public static int maxLegnumber { get { return Plugin.option.LegsNumberSlider.Value; } } //maxlegnumber
		/// <summary>
		/// Written into fresh save data (or the module default path) the first time a player's key
		/// is missing.
		/// </summary>
		public static int initialLegnumber { get { return Plugin.option.Initialnumberoftentacles.Value; } } //initiallegnumber
		/// <summary>
		/// Used twice in RevivePlayer and Player_Revive: as the minimum tentacle count needed to
		/// revive, and as the number removed when a revive completes.
		/// </summary>
		public static int revivelegsnumber { get { return Plugin.option.ReviveNumberSlider.Value; } } //revive
		/// <summary>
		/// Raises the growth cap from 4 (or maxLegnumber) to 100, changes the food thresholds for
		/// growth, and disables the full-stomach death timer in Player_Update_1.
		/// </summary>
		public static bool ManyTentacles { get { return Plugin.option.manytentaclesCheckBox.Value; } }
		/// <summary>
		/// When true, the revive finale in Player_Revive swaps one spear stuck in the player for a
		/// newly spawned one.
		/// </summary>
		public static bool HeatSpear { get { return Plugin.option.HeatspearCheckBox.Value; } }
        /// <summary>
        /// Switches tentacle storage from the single slot 0 to a chooser over every slot, entered
        /// through EnterStorageMode.
        /// </summary>
        public static bool AllTentaclesStorage {get { return Plugin.option.AllTentaclesCheckBox.Value; } }


        /// <summary>
        /// Attaches every handler. Handlers that call orig first act on the state vanilla Update
        /// produced. Player_Revive, Player_DartMaggot, Centipede_Shock and UpdateLongleg do their
        /// work before orig instead, so vanilla code sees their changes in the same frame.
        /// </summary>
        public static void Hook()
        {
            On.Player.Update += Player_Revive;
            On.Player.Update += Player_Update_1;
            On.Player.Update += Player_Strength;
            On.Player.Update += Player_Catch;
            On.Player.Update += Player_Tube;
            On.Player.Update += Player_ReviveCreature;
            On.Player.Update += Player_skill;
            On.Player.Update += Player_ElectricityDie;
			On.Player.ThrowObject += Player_Throw;
            On.Player.CanIPickThisUp += Player_CanIPickThisUp;
			On.DartMaggot.Update += Player_DartMaggot;
			On.Centipede.Shock += Centipede_Shock;
			On.Creature.Violence += Creature_Violence;


			// Die is intercepted so that a Mutant with enough tentacles starts reviving instead of
			// dying.
			On.Player.Die += RevivePlayer;


			// Tentacle physics runs from its own Update hook, separate from the gameplay handlers
			// above.
			On.Player.Update += UpdateLongleg;
			On.PlayerGraphics.InitiateSprites += PlayerGraphics_InitiateSprites;
            On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;
            On.PlayerGraphics.Update += PlayerGraphics_Update;
        }

        /// <summary>
        /// For Mutant players, refuses pickup of objects currently stored in tentacles so a hand
        /// does not grab them back by accident. Oracles and seed cobs are made pickable. Every
        /// other case defers to the vanilla rule.
        /// </summary>
        public static bool Player_CanIPickThisUp(On.Player.orig_CanIPickThisUp orig, Player self, PhysicalObject obj)
        {
            if (self != null && self.slugcatStats.name.value == "Mutant")
            {
                PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
               
				// In storage mode every slot up to index 99 is checked, so CatchItemList is
				// expected to hold at least 100 entries.
				if (AllTentaclesStorage)
				{
					for (int i = 0;i<100;i++)
					{
						if(obj == mod.CatchItemList[i]) return false;
					}
				}
				else
				{
					// With a single storage slot, the stored item can only be taken back while
					// holding up. Player_Catch then sees it in a hand with y == 1 and calls
					// ReleaseToLeg.
					if (obj == mod.CatchItemList[0])
					{

						if (self.input[0].y > 0)
						{
							return true;
						}
						return false;
					}
				}


				// Returns true for these two types before vanilla gets a say, overriding whatever
				// orig would answer.
				if (obj is Oracle || obj is SeedCob)
				{
					return true;
				}
			}
			return orig(self, obj);
		}
		/// <summary>
		/// Runs vanilla damage first, then turns any electric damage on a Mutant into death.
		/// </summary>
		public static void Creature_Violence(On.Creature.orig_Violence orig, Creature self, BodyChunk source, Vector2? directionAndMomentum, 
			BodyChunk hitChunk, PhysicalObject.Appendage.Pos hitAppendage, Creature.DamageType type, float damage, float stunBonus)
		{
			orig(self, source, directionAndMomentum, hitChunk, hitAppendage, type, damage, stunBonus);
			if (self != null && self is Player && (self as Player).slugcatStats.name.value == "Mutant")
			{
				if(type == Creature.DamageType.Electric)
				{
					// Shocked is set before Die so that RevivePlayer, reached through Die, already
					// sees the flag and chooses the shock path rather than a revive.
					if (PlayerModuleManager.PlayerModules.TryGetValue(self as Player, out PlayerModuleManager.PlayerModule mod))
					{ 
						mod.Shocked = true;
						self.Die();
					}
				}
			}
		}
		/// <summary>
		/// Marks a Mutant as Shocked before the vanilla shock runs. If that shock kills the player,
		/// RevivePlayer already knows the death was electric.
		/// </summary>
		public static void Centipede_Shock(On.Centipede.orig_Shock orig,Centipede self ,PhysicalObject shockObj)
		{
            if (shockObj != null && shockObj is Player && (shockObj as Player).slugcatStats.name.value == "Mutant")
            {
				if (PlayerModuleManager.PlayerModules.TryGetValue(shockObj as Player, out PlayerModuleManager.PlayerModule mod))
				{
					mod.Shocked = true;
				}
			}
			orig(self,shockObj);
		}
		/// <summary>
		/// With Immune on, a dart maggot stuck in a Mutant is held still before its vanilla update
		/// runs. Its sleepCounter is reset and its velocity zeroed on every frame it stays stuck.
		/// </summary>
		public static void Player_DartMaggot(On.DartMaggot.orig_Update orig, DartMaggot self, bool eu)
		{
            if (self.stuckInChunk != null && self.stuckInChunk.owner is Player && (self.stuckInChunk.owner as Player).slugcatStats.name.value == "Mutant" && Immune)
            {
				self.sleepCounter = 0;
				// This sound plays on every frame the maggot stays stuck, not once.
				self.room.PlaySound(SoundID.Bro_Digestion_Init, self.firstChunk.pos);
				self.firstChunk.vel = Vector2.zero;
				// Setting ReleaseSmoketimer to 1 keeps ParticleEffect emitting smoke for about one
				// second after the last stuck frame, since that timer counts down by
				// Time.deltaTime.
				if (PlayerModuleManager.PlayerModules.TryGetValue(self.stuckInChunk.owner as Player, out PlayerModuleManager.PlayerModule mod))
				{ mod.ReleaseSmoketimer = 1f; }
			}
			orig(self, eu);
		}
		public static void Player_Throw(On.Player.orig_ThrowObject orig, Player self, int grasp,bool eu)
		{
			// Captured before orig runs, because the throw empties that grasp and the thrown
			// object could not be read from it afterwards.
			PhysicalObject grabbed = self.grasps[grasp].grabbed;
			orig(self, grasp, eu);
			// Everything below changes the velocity and damage of an object that vanilla has
			// already launched this frame.
			if (self.slugcatStats.name.value == "Mutant")
			{
				PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
				int Legnumber;
				if (self.room != null && self.room.game.IsStorySession)
				{
                    // Reads the tentacle count from SlugBase save data. The `if` on the next line
                    // only guards the allocation, so when TryGet fails, Legnumber is always set to
                    // initialLegnumber and the record is stored for later reads.
                    SlugBaseSaveData miscData = self.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData(); //파일 불러오기
                    if (!miscData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData savedata))
                    {
                        if (savedata == null) savedata = new MutantSaveData(); savedata.Legnumber = initialLegnumber;
                        miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
                    }
                    Legnumber = savedata.Legnumber;
                }
				else
				{
                    // Outside story sessions (for example arena) the count lives only in the
                    // module and is not saved.
                    Legnumber = mod.Legnumber;
                }
				// Boost applied whatever the tentacle count. The thrown object's horizontal speed
				// doubles, e.g. vel.x 20 becomes 40.
				if (Throwingbonus == OptionInterface.Translate("Forever super throwing"))
				{
					grabbed.firstChunk.vel.x *= 2;
					if (grabbed is Spear)
					{
						// A spear thrown during a rocket jump flies level, takes damage bonus 2,
						// throws sparks and stuns the thrower for 60 ticks.
						if (self.animation == Player.AnimationIndex.RocketJump)
						{
							grabbed.firstChunk.vel.y = 0;
							(grabbed as Spear).spearDamageBonus = 2;
							self.room.PlaySound(SoundID.Fire_Spear_Explode, grabbed.firstChunk.pos);
							// The bound Random.Range(6, 12) is redrawn on every iteration, but it
							// is never below 6 or above 11, so between 6 and 11 sparks appear.
							// Only i = 0, 3, 6 and 9 get the red colour; the rest are orange.
							for (int i = 0; i < Random.Range(6, 12); i++)
							{
								if (i % 3 == 0)
								{
									// The direction is the spear's flight angle plus a random
									// integer offset between about -20 and 20 degrees, and the
									// speed is an integer from 14 to 19.
									self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.16f, 0f), null, 40, 60));
								}
								else
								{
									self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.74f, 0f), null, 40, 60));
								}
							}
							self.Stun(60);
						}
						else if (self.animation == Player.AnimationIndex.Flip && Mathf.Abs(grabbed.firstChunk.vel.y) > Mathf.Abs(grabbed.firstChunk.vel.x))
						{
							// A mostly vertical throw during a flip loses all horizontal speed and
							// pushes the thrower by a fifth of the spear's vertical speed in the
							// same direction. For example, a spear at vel.y -50 adds -10 to the
							// player's vel.y.
							grabbed.firstChunk.vel.x = 0;
							(grabbed as Spear).spearDamageBonus = 2;
							self.room.PlaySound(SoundID.Fire_Spear_Explode, grabbed.firstChunk.pos);
							self.firstChunk.vel.y += grabbed.firstChunk.vel.y / 5;
							for (int i = 0; i < Random.Range(6, 12); i++)
							{
								if (i % 3 == 0)
								{
									self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.16f, 0f), null, 40, 60));
								}
								else
								{
									self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.74f, 0f), null, 40, 60));
								}
							}
						}
						else
						{
							(grabbed as Spear).spearDamageBonus = 1.3f;
							// Any other spear throw gets damage bonus 1.3 and a whizz sound.
							self.room.PlaySound(SoundID.Dart_Maggot_Whizz_By, grabbed.firstChunk.pos);
						}
					}
					else
					{
						// Non-spear objects keep the doubled horizontal speed but get no damage
						// change.
						self.room.PlaySound(SoundID.Dart_Maggot_Whizz_By, grabbed.firstChunk.pos);
					}
					// Trailing sparks for every boosted throw: 4 or 5 of them, slower (speed 2 to
					// 13), with the first and fourth red.
					for (int i = 0; i < Random.Range(4, 6); i++)
					{
						if (i % 3 == 0)
						{
							self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.16f, 0f), null, 40, 60));
						}
						else
						{
							self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.74f, 0f), null, 40, 60));
						}
					}
				}
				// Same boost as above, but only with zero tentacles. Any other count leaves the
				// throw as vanilla made it.
				if (Throwingbonus == OptionInterface.Translate("No debuff"))
				{
					if (Legnumber == 0)
					{
						grabbed.firstChunk.vel.x *= 2;
						if (grabbed is Spear)
						{
							if (self.animation == Player.AnimationIndex.RocketJump)
							{
								grabbed.firstChunk.vel.y = 0;
								(grabbed as Spear).spearDamageBonus = 2;
								self.room.PlaySound(SoundID.Fire_Spear_Explode, grabbed.firstChunk.pos);
								for (int i = 0; i < Random.Range(6, 12); i++)
								{
									if (i % 3 == 0)
									{
										self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.16f, 0f), null, 40, 60));
									}
									else
									{
										self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.74f, 0f), null, 40, 60));
									}
								}
								self.Stun(60);
							}
							else if (self.animation == Player.AnimationIndex.Flip && Mathf.Abs(grabbed.firstChunk.vel.y) > Mathf.Abs(grabbed.firstChunk.vel.x))
							{
								grabbed.firstChunk.vel.x = 0;
								(grabbed as Spear).spearDamageBonus = 2;
								self.room.PlaySound(SoundID.Fire_Spear_Explode, grabbed.firstChunk.pos);
								self.firstChunk.vel.y += grabbed.firstChunk.vel.y / 5;
								for (int i = 0; i < Random.Range(6, 12); i++)
								{
									if (i % 3 == 0)
									{
										self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.16f, 0f), null, 40, 60));
									}
									else
									{
										self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.74f, 0f), null, 40, 60));
									}
								}
							}
							else
							{
								(grabbed as Spear).spearDamageBonus = 1.3f;
								self.room.PlaySound(SoundID.Dart_Maggot_Whizz_By, grabbed.firstChunk.pos);
							}
						}
						else
						{
							self.room.PlaySound(SoundID.Dart_Maggot_Whizz_By, grabbed.firstChunk.pos);
						}
						for (int i = 0; i < Random.Range(4, 6); i++)
						{
							if (i % 3 == 0)
							{
								self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.16f, 0f), null, 40, 60));
							}
							else
							{
								self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.74f, 0f), null, 40, 60));
							}
						}
					}
				}
				// Zero tentacles gives the boost. Three slows the throw to 90%. Four or more adds
				// the heavy penalty. One or two tentacles leave it unchanged.
				if (Throwingbonus == OptionInterface.Translate("Normal"))
				{
					if (Legnumber == 0)
					{
						grabbed.firstChunk.vel.x *= 2;
						if (grabbed is Spear)
						{
							if (self.animation == Player.AnimationIndex.RocketJump)
							{
								grabbed.firstChunk.vel.y = 0;
								(grabbed as Spear).spearDamageBonus = 2;
								self.room.PlaySound(SoundID.Fire_Spear_Explode, grabbed.firstChunk.pos);
								for (int i = 0; i < Random.Range(6, 12); i++)
								{
									if (i % 3 == 0)
									{
										self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.16f, 0f), null, 40, 60));
									}
									else
									{
										self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.74f, 0f), null, 40, 60));
									}
								}
								self.Stun(60);
							}
							else if (self.animation == Player.AnimationIndex.Flip && Mathf.Abs(grabbed.firstChunk.vel.y) > Mathf.Abs(grabbed.firstChunk.vel.x))
							{
								grabbed.firstChunk.vel.x = 0;
								(grabbed as Spear).spearDamageBonus = 2;
								self.room.PlaySound(SoundID.Fire_Spear_Explode, grabbed.firstChunk.pos);
								self.firstChunk.vel.y += grabbed.firstChunk.vel.y / 5;
								for (int i = 0; i < Random.Range(6, 12); i++)
								{
									if (i % 3 == 0)
									{
										self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.16f, 0f), null, 40, 60));
									}
									else
									{
										self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(14, 20), new Color(1f, 0.74f, 0f), null, 40, 60));
									}
								}
							}
							else
							{
								(grabbed as Spear).spearDamageBonus = 1.3f;
								self.room.PlaySound(SoundID.Dart_Maggot_Whizz_By, grabbed.firstChunk.pos);
							}
						}
						else
						{
							self.room.PlaySound(SoundID.Dart_Maggot_Whizz_By, grabbed.firstChunk.pos);
						}
						for (int i = 0; i < Random.Range(4, 6); i++)
						{
							if (i % 3 == 0)
							{
								self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.16f, 0f), null, 40, 60));
							}
							else
							{
								self.room.AddObject(new Spark(self.firstChunk.pos, Custom.DegToVec(Custom.VecToDeg(grabbed.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.74f, 0f), null, 40, 60));
							}
						}
					}
					// Scales both axes, e.g. (30, 10) becomes (27, 9).
					if (Legnumber == 3)
					{
						grabbed.firstChunk.vel *= 0.9f;
					}
					// With four or more tentacles the thrower may be stunned for 80 ticks, and the
					// object's speed is cut to a third, e.g. (30, 6) becomes (10, 2).
					if (Legnumber >= 4)
                    {
                        if (cantwitching)
                        {
                            // A JokeRifle never triggers the stun.
                            if (!((grabbed)is JokeRifle))
                            {
                                self.Stun(80);
                            }
                        }
                        // The spear marked by Player_ReviveCreature keeps full speed so it can
                        // still lodge in a creature and start that creature's revive.
                        if (grabbed != mod.ReviveSpear)
                        {
                            grabbed.firstChunk.vel /= 3;
                        }
                    }
				}
				// Penalties only: no boost at zero tentacles, 90% at three, stun and one-third
				// speed at four or more.
				if (Throwingbonus == OptionInterface.Translate("No gain"))
				{

					if (Legnumber == 3)
					{
						grabbed.firstChunk.vel *= 0.9f;
					}
					if (Legnumber >= 4)
					{
                        if (cantwitching)
                        {
                            if (!((grabbed)is JokeRifle))
                            {
                                self.Stun(80);
                            }
                        }
                        if (grabbed != mod.ReviveSpear)
						{
							grabbed.firstChunk.vel /= 3;
						}
					}
				}
				// The four-plus penalty applies whatever the count, except to the marked revive
				// spear.
				if (Throwingbonus == OptionInterface.Translate("Forever unable to throw"))
				{
                    if (cantwitching)
                    {
                        if (!((grabbed) is JokeRifle))
                        {
                            self.Stun(80);
                        }
                    }
                    if (grabbed != mod.ReviveSpear)
                    {
                        grabbed.firstChunk.vel /= 3;
                    }
                }
            }
		}

		/// <summary>
		/// Runs before vanilla Update and drives the revive sequence that RevivePlayer starts. Once
		/// Reviving is set, the player is kept stunned. Every three seconds the timer fires an
		/// effect. On the third firing, about nine seconds in, tentacles are spent, health is
		/// restored and the effect flags are cleared.
		/// </summary>
		public static void Player_Revive(On.Player.orig_Update orig, Player self, bool eu)
        {
            if (self.slugcatStats.name.value == "Mutant")
            {
                PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);


                
                //timer
                if (!self.dead && !mod.Reviving)
                {
                    // While alive and not reviving, the sequence state is reset each frame. That
                    // is how explosion_time returns to 0 after a finished revive.
                    mod.timer = 0f;
					mod.explosion_time = 0;
					mod.StartRevive = false;
					mod.Reviving = false;
                }
				// StartRevive is a one-frame signal from RevivePlayer. It restarts the clock and
				// turns on lightning and sparks for the whole sequence.
				if (mod.StartRevive)
				{
					mod.timer = 0f;
					mod.isLightning = true;
					mod.isSpark = true;
					mod.StartRevive = false;
                }
                // Counts real seconds through Time.deltaTime, not game ticks, so the timing
                // follows frame time.
                mod.timer += Time.deltaTime;

                if (mod.Reviving && !self.dead)
				{
					// Reviving is cleared before Die so that RevivePlayer does not swallow this
					// death. With Shocked still set it takes the large-explosion path.
					if (mod.Shocked && electrocution)
					{
						mod.Reviving = false;
						self.Die();
					}
                    // Re-applied every frame so the player stays down for the whole sequence.
                    self.Stun(100);
                    if (mod.timer >= 3f)
                    {
                        // explosion_time values 0 and 1 request a small explosion and smoke
                        // through flags that ParticleEffect consumes, then restart the 3-second
                        // clock. The value 2 reaches the finale.
                        if (mod.explosion_time <= 1)
                        {
                            mod.isExplosion = true;
                            mod.isSmoke = true;
                            mod.timer = 0f;
                            mod.explosion_time += 1;
                        }
                        else
                        {
                            // Removes revivelegsnumber tentacles. With a count of 3 and a cost of
                            // 2, one tentacle is left, so RevivePlayer will refuse the next
                            // revive.
                            ReduceLeg(self, revivelegsnumber);
                            Revive_Explosion(self, self.mainBodyChunk.pos);
                            Revive_Explosion(self, self.mainBodyChunk.pos);
                            Revive_Explosion(self, self.mainBodyChunk.pos);
                            // At most one spear is replaced, because of the break. When HeatSpear
                            // is off, stuck spears are left alone.
                            foreach (UpdatableAndDeletable e in self.room.updateList)
                            {
                                if (e is Spear && (e as Spear).stuckInObject == self)
                                {
									if (HeatSpear)
									{
										// The new spear is placed at the old one's abstract
										// position with hue 0.5, realized in the room, and the
										// stuck spear is destroyed.
										AbstractSpear abstractSpear = new AbstractSpear(self.room.world, null, (e as Spear).abstractSpear.pos, self.room.world.game.GetNewID(), false);
										abstractSpear.hue = 0.5f;
										self.room.abstractRoom.AddEntity(abstractSpear);
										abstractSpear.RealizeInRoom();
										e.Destroy();
										break;
									}
                                }
                            }
                            
                            // Health goes back to full only when the state is a HealthState.
                            if (self.State != null && self.State is HealthState) (self.State as HealthState).health = 1f;
							mod.Reviving = false;
							mod.isLightning = false;
							mod.isSpark = false;
							mod.isSmoke = false;
						}
                    }
                }
            }

            orig(self, eu);
        }

		/// <summary>
		/// Runs after vanilla Update. While isHugeDie is set, it keeps the lightning, smoke and
		/// spark effects on for five seconds, then raises isHugeExplosion. ParticleEffect consumes
		/// that flag on its next call from Player_Update_1.
		/// </summary>
		public static void Player_ElectricityDie(On.Player.orig_Update orig, Player self, bool eu)
		{
			orig(self, eu);
			if(self.slugcatStats.name.value == "Mutant")
			{
				PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
				if (mod.isHugeDie)
				{
					mod.HugeExplosiontimer += Time.deltaTime;
					mod.isLightning = true;
					mod.isSmoke = true;
					mod.isSpark = true;
					// Lightning and sparks stop here but smoke stays on, because isSmoke is not
					// cleared.
					if (mod.HugeExplosiontimer >= 5f)
					{
						mod.isHugeExplosion = true;
						mod.isHugeDie = false;
						mod.HugeExplosiontimer = 0f;
						mod.isLightning = false;
						mod.isSpark = false;
					}
				}
			}
		}

		/// <summary>
		/// Runs after vanilla Update. It handles the full-stomach death timer, the stun counter,
		/// tentacle growth and trimming, the food meter and the short leg reset after a new
		/// tentacle.
		/// </summary>
		public static void Player_Update_1(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig(self, eu);
            if (self.slugcatStats.name.value == "Mutant")
            {
                PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
				int Legnumber;
				if (self.room != null && self.room.game.IsStorySession)
				{
                    // Same save-data lookup as in Player_Throw. The missing-key path always writes
                    // initialLegnumber.
                    SlugBaseSaveData miscData = self.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData(); //파일 불러오기
                    if (!miscData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData savedata))
                    {
                        if (savedata == null) savedata = new MutantSaveData(); savedata.Legnumber = initialLegnumber;
                        miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
                    }
                    Legnumber = savedata.Legnumber;
                }
				else
				{
					Legnumber = mod.Legnumber;
				}
                // Only an exact food count of 24 counts, and only when ManyTentacles is off. Any
                // other count resets both timers.
                if (self.CurrentFood == 24 & !ManyTentacles)
                {
                    mod.dietimer += Time.deltaTime;
                    mod.stuntimer += Time.deltaTime;
                    // After 20 seconds at 24 food the player dies. Because dietimer is then
                    // non-zero, RevivePlayer will not start a revive for this death.
                    if (mod.dietimer >= 20f) { self.Die(); mod.stuntimer = 0f;}
                    // The threshold Random.Range(2, 5) is drawn again every frame as 2, 3 or 4
                    // seconds. The stun only happens when cantwitching is on, but the timer
                    // restarts either way.
                    if (mod.stuntimer >= Random.Range(2, 5)) { if(cantwitching)self.Stun(30); mod.stuntimer = 0f;}
                }
                else { mod.dietimer = 0f; mod.stuntimer = 0f; }





                // Called every frame, so the one-shot explosion flags set by the revive and shock
                // code fire here.
                ParticleEffect(self);




                if (!self.dead) //stuntimer
                {
                    // While stunned, the grab sound plays each frame unless Hypothermia is above
                    // 0.5.
                    if (self.stun > 0 && self.room != null)
                    {
                        if (!self.dead && self.Hypothermia <= 0.5f)
                        {
                            self.room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Grab_Terrain, self.firstChunk.pos);
                        }
                        // With stun of 50 or more the counter drops by 5 per frame while at or
                        // above 0. With a shorter stun it stops once below 50, e.g. 52, 47, then
                        // stop.
                        int number = self.stun >= 50 ? 0 : 50;
                        if (mod.stuncounter >= number)
                        {
                            mod.stuncounter -= 5;
                        }
                    }
                    else if (mod.stuncounter < 100)
                    {
                        // Climbs by 2 per frame while not stunned and below 100. Death sets it to
                        // 0.
                        mod.stuncounter += 2;
                    }
                }
                else { mod.stuncounter = 0; }




                //addlegnumber
                if (mod.self == null) { mod.self = self; }
                // Leg modes are refreshed every frame from the current body mode.
                Player_LegMode_1(self);
                if (ManyTentacles)
				{
					// Up to four tentacles, growth needs 8 + 4 × Legnumber food, e.g. 16 food at 2
					// tentacles. Beyond four it needs 24. AddLeg is called on every frame the
					// threshold holds, and its own timer decides when a tentacle actually appears.
					if(Legnumber <= 4)
					{
						if (self.CurrentFood >= 8 + Legnumber * 4 && Legnumber < 100)
						{
							AddLeg(self);
						}
					}						
					else
					{
						if (self.CurrentFood >= 24 && Legnumber < 100)
						{
							AddLeg(self);
						}
					}
						
					// Counts above 100 are trimmed back to exactly 100.
					if (Legnumber > 100)
					{
						ReduceLeg(self, Legnumber - 100);
					}
					// At 8 or more tentacles, heart level 0 is replaced by 2 through the Plugin
					// helpers.
					if(Legnumber >= 8 && Plugin.GetHeartLevel(self) == 0) { Plugin.SetHeartLevel(self, 2); }

				}
				else
				{
					// Same food rule as above, capped by maxLegnumber. If the cap is lowered below
					// the current count, the difference is removed, e.g. 4 with a cap of 2 gives
					// ReduceLeg(self, 2).
					if (self.CurrentFood >= 8 + Legnumber * 4 && Legnumber < maxLegnumber)
					{
						AddLeg(self);
					}
					if (Legnumber > maxLegnumber)
					{
						ReduceLeg(self, Legnumber - maxLegnumber);
					}
				}
				Mutant_FoodBar.UpdateFoodMeter(self);

                

                // AddLeg sets ResetingLeg after a new tentacle. ResetLegs then runs on four frames
                // (timer 1 to 4), and the fifth frame clears the flag.
                if (mod.ResetingLeg)
                {
                    mod.ResetingLegtimer++;
                    if (mod.ResetingLegtimer < 5)
                    {
                        PlayerLonglegs.Get(self).ResetLegs(self);
                    }
					else
					{
						mod.ResetingLeg = false;
					}
                }
				else
				{
					mod.ResetingLegtimer = 0;
				}
            }
        }
        /// <summary>
        /// Fills legmode for indices 0 to Legnumber - 1: 1 when standing; 2 when crawling, swimming
        /// or dead; 3 when stunned; 0 for any other body mode. legmode must hold at least Legnumber
        /// entries.
        /// </summary>
        public static void Player_LegMode_1(Player self)// legmode
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
			int Legnumber;
			// Same tentacle-count lookup as the Update handlers.
			if (self.room != null && self.room.game.IsStorySession)
			{
                SlugBaseSaveData miscData = self.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData(); //파일 불러오기
                if (!miscData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData savedata))
                {
                    if (savedata == null) savedata = new MutantSaveData(); savedata.Legnumber = initialLegnumber;
                    miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
                }
                Legnumber = savedata.Legnumber;
                }
			else
			{
                Legnumber = mod.Legnumber;
            }
			if (mod.legmode != null)
			{
				if (self.bodyMode == Player.BodyModeIndex.Stand)
				{
					for (int i = 0; i < Legnumber; i++)
					{
						mod.legmode[i] = 1;
					}
				}
				else if (self.bodyMode == Player.BodyModeIndex.Crawl || self.bodyMode == Player.BodyModeIndex.Swimming || self.bodyMode == Player.BodyModeIndex.Dead)
				{
					for (int i = 0; i < Legnumber; i++)
					{
						mod.legmode[i] = 2;
					}
				}
				else if (self.bodyMode == Player.BodyModeIndex.Stunned || self.bodyMode == Player.BodyModeIndex.Dead)
				{
					for (int i = 0; i < Legnumber; i++)
					{
						mod.legmode[i] = 3;
					}
				}
				else
				{
					for (int i = 0; i < Legnumber; i++)
					{
						mod.legmode[i] = 0;
					}
				}
			}
		}
		/// <summary>
		/// Adjusts movement on the single frame a flip, rocket jump or corridor climb begins,
		/// according to Tentaclebonus and the tentacle count.
		/// </summary>
		public static void Player_Strength(On.Player.orig_Update orig, Player self, bool eu)
		{
			// Read before orig, so a change after orig marks the frame the move started. The
			// multipliers therefore apply once per move, not every frame.
			bool flip = self.animation == Player.AnimationIndex.Flip;
			bool wasRocketJump = self.animation == Player.AnimationIndex.RocketJump;
			bool climb = self.bodyMode == Player.BodyModeIndex.CorridorClimb;
			orig(self, eu);
			if (self.slugcatStats.name.value == "Mutant")
			{
                PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
				int Legnumber;
				if (self.room != null && self.room.game.IsStorySession)
				{
                    // Same save-data lookup as the other Update handlers.
                    SlugBaseSaveData miscData = self.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData(); //파일 불러오기
                    if (!miscData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData savedata))
                    {
                        if (savedata == null) savedata = new MutantSaveData(); savedata.Legnumber = initialLegnumber;
                        miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
                    }
                    Legnumber = savedata.Legnumber;
                    }
				else
				{
					Legnumber = mod.Legnumber;
				}



				//패널티임
				if (Tentaclebonus == OptionInterface.Translate("Forever super jumping"))
				{
						// A new flip doubles vertical speed, e.g. 8 becomes 16, with 2 or 3 sparks
						// spawned one frame's travel behind the body.
						if (self.animation == Player.AnimationIndex.Flip && !flip)
						{
							self.firstChunk.vel.y *= 2;
							for (int i = 0; i < Random.Range(2, 4); i++)
							{
								if (i % 3 == 0)
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Random.Range(20, -20)) * Random.Range(10, 20), new Color(1f, 0.16f, 0f), null, 40, 60));
								}
								else
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Random.Range(20, -20)) * Random.Range(10, 20), new Color(1f, 0.74f, 0f), null, 40, 60));
								}
							}
						}
						// A new rocket jump doubles horizontal speed and adds 2 upward, e.g. (12,
						// 3) becomes (24, 5).
						if (self.animation == Player.AnimationIndex.RocketJump && !wasRocketJump)
						{
							self.firstChunk.vel.x *= 2;
							self.firstChunk.vel.y += 2;
							for (int i = 0; i < Random.Range(2, 4); i++)
							{
								if (i % 3 == 0)
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Custom.VecToDeg(self.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.16f, 0f), null, 40, 60));
								}
								else
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Custom.VecToDeg(self.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.74f, 0f), null, 40, 60));
								}
							}
						}
						// Entering a corridor climb adds twice the horizontal input, i.e. -2, 0 or
						// +2, to horizontal speed.
						if (self.bodyMode == Player.BodyModeIndex.CorridorClimb && !climb)
						{
							self.firstChunk.vel.x += self.input[0].x * 2;
						}
				}
				// The full boost at zero tentacles and a milder 1.5× at one. Two or more leave the
				// jump unchanged.
				if (Tentaclebonus == OptionInterface.Translate("No debuff"))
				{

					if (Legnumber == 0)
					{
						if (self.animation == Player.AnimationIndex.Flip && !flip)
						{
							self.firstChunk.vel.y *= 2;
							for (int i = 0; i < Random.Range(2, 4); i++)
							{
								if (i % 3 == 0)
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Random.Range(20, -20)) * Random.Range(10, 20), new Color(1f, 0.16f, 0f), null, 40, 60));
								}
								else
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Random.Range(20, -20)) * Random.Range(10, 20), new Color(1f, 0.74f, 0f), null, 40, 60));
								}
							}
						}
						if (self.animation == Player.AnimationIndex.RocketJump && !wasRocketJump)
						{
							self.firstChunk.vel.x *= 2;
							self.firstChunk.vel.y += 2;
							for (int i = 0; i < Random.Range(2, 4); i++)
							{
								if (i % 3 == 0)
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Custom.VecToDeg(self.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.16f, 0f), null, 40, 60));
								}
								else
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Custom.VecToDeg(self.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.74f, 0f), null, 40, 60));
								}
							}
						}
						if (self.bodyMode == Player.BodyModeIndex.CorridorClimb && !climb)
						{
							self.firstChunk.vel.x += self.input[0].x * 2;
						}
					}
					else if (Legnumber == 1)
					{
						if (self.animation == Player.AnimationIndex.Flip && !flip)
						{
							self.firstChunk.vel.y *= 1.5f;
						}
						if (self.animation == Player.AnimationIndex.RocketJump && !wasRocketJump)
						{
							self.firstChunk.vel.x *= 1.5f;
						}
					}
				}
				// Boost at 0 and 1 tentacles, no change at 2, 0.8× at 3, and at four or more a
				// 0.6× flip and 0.8× rocket jump with stuns.
				if (Tentaclebonus == OptionInterface.Translate("Normal"))
				{
					if (Legnumber == 0)
					{
						if (self.animation == Player.AnimationIndex.Flip && !flip)
						{
							self.firstChunk.vel.y *= 2;
							for (int i = 0; i < Random.Range(2, 4); i++)
							{
								if (i % 3 == 0)
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Random.Range(20, -20)) * Random.Range(10, 20), new Color(1f, 0.16f, 0f), null, 40, 60));
								}
								else
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Random.Range(20, -20)) * Random.Range(10, 20), new Color(1f, 0.74f, 0f), null, 40, 60));
								}
							}
						}
						if (self.animation == Player.AnimationIndex.RocketJump && !wasRocketJump)
						{
							self.firstChunk.vel.x *= 2;
							self.firstChunk.vel.y += 2;
							for (int i = 0; i < Random.Range(2, 4); i++)
							{
								if (i % 3 == 0)
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Custom.VecToDeg(self.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.16f, 0f), null, 40, 60));
								}
								else
								{
									self.room.AddObject(new Spark(self.firstChunk.pos - self.firstChunk.vel, Custom.DegToVec(Custom.VecToDeg(self.firstChunk.vel) + Random.Range(20, -20)) * Random.Range(2, 14), new Color(1f, 0.74f, 0f), null, 40, 60));
								}
							}
						}
						if (self.bodyMode == Player.BodyModeIndex.CorridorClimb && !climb)
						{
							self.firstChunk.vel.x += self.input[0].x * 2;
						}
					}
					else if (Legnumber == 1)
					{
						if (self.animation == Player.AnimationIndex.Flip && !flip)
						{
							self.firstChunk.vel.y *= 1.5f;
						}
						if (self.animation == Player.AnimationIndex.RocketJump && !wasRocketJump)
						{
							self.firstChunk.vel.x *= 1.5f;
						}
					}
					else
					{
						if (Legnumber == 3)
						{
							if (self.animation == Player.AnimationIndex.Flip && !flip)
							{
								self.firstChunk.vel.y *= 0.8f;
							}
							if (self.animation == Player.AnimationIndex.RocketJump && !wasRocketJump)
							{
								self.firstChunk.vel.x *= 0.8f;
							}
							// A 1-in-1000 chance per Update call of a 30-tick stun, only when
							// cantwitching is on.
							if (Random.Range(0, 1000) == 0 && cantwitching)
							{
								self.Stun(30);
							}
						}
						else if (Legnumber >= 4)
						{
							if (self.animation == Player.AnimationIndex.Flip && !flip)
							{
								self.firstChunk.vel.y *= 0.6f;
								if(cantwitching) self.Stun(30);
							}
							if (self.animation == Player.AnimationIndex.RocketJump && !wasRocketJump)
							{
								self.firstChunk.vel.x *= 0.8f;
								if (cantwitching) self.Stun(30);
							}
							if (Random.Range(0, 1000) == 0 && cantwitching)
							{
								self.Stun(30);
							}
						}
					}
				}
				// Only the penalties for 3 and for four or more. Zero to two tentacles leave jumps
				// unchanged.
				if(Tentaclebonus == OptionInterface.Translate("No gain"))
				{
					if (Legnumber == 3)
					{
						if (self.animation == Player.AnimationIndex.Flip && !flip)
						{
							self.firstChunk.vel.y *= 0.8f;
						}
						if (self.animation == Player.AnimationIndex.RocketJump && !wasRocketJump)
						{
							self.firstChunk.vel.x *= 0.8f;
						}
						if (Random.Range(0, 1000) == 0 && cantwitching)
						{
							self.Stun(30);
						}
					}
					else if (Legnumber >= 4)
					{
						if (self.animation == Player.AnimationIndex.Flip && !flip)
						{
							self.firstChunk.vel.y *= 0.6f;
							if (cantwitching) self.Stun(30);
						}
						if (self.animation == Player.AnimationIndex.RocketJump && !wasRocketJump)
						{
							self.firstChunk.vel.x *= 0.8f;
							if (cantwitching) self.Stun(30);
						}
						if (Random.Range(0, 1000) == 0 && cantwitching)
						{
							self.Stun(30);
						}
					}
				}
				// The four-plus penalty applies whatever the tentacle count.
				if (Tentaclebonus == OptionInterface.Translate("Forever unable to jump"))
				{
					if (self.animation == Player.AnimationIndex.Flip && !flip)
					{
						self.firstChunk.vel.y *= 0.6f;
						if (cantwitching) self.Stun(30);
					}
					if (self.animation == Player.AnimationIndex.RocketJump && !wasRocketJump)
					{
						self.firstChunk.vel.x *= 0.8f;
						if (cantwitching) self.Stun(30);
					}
					if (Random.Range(0, 1000) == 0 && cantwitching)
					{
						self.Stun(30);
					}
				}
			}
		}

		/// <summary>
		/// Handles storing held items in tentacles and taking them back. In single-slot mode only
		/// slot 0 is used. With AllTentaclesStorage a storage mode lets the player pick any slot.
		/// Inputs read before orig are compared with those after it, so a change counts as a fresh
		/// press.
		/// </summary>
		public static void Player_Catch(On.Player.orig_Update orig, Player self, bool eu)
		{
			int xinput = self.input[0].x;
			bool lastPckp = self.input[0].pckp;
			orig(self, eu);
			if (self.slugcatStats.name.value == "Mutant")
			{
                PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
				int Legnumber;
				if (self.room != null && self.room.game.IsStorySession)
				{
                    SlugBaseSaveData miscData = self.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData(); //파일 불러오기
                    if (!miscData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData savedata))
                    {
                        if (savedata == null) savedata = new MutantSaveData(); savedata.Legnumber = initialLegnumber;
                        miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
                    }
                    Legnumber = savedata.Legnumber;
                    }
				else
				{
                    Legnumber = mod.Legnumber;
                }
                
                // All storage logic is skipped until the module has a CatchItemList.
                if (mod.CatchItemList != null)
                {

                    // An item in slot 0 that ended up in another room is let go from the tentacle.
                    if ((mod.CatchItemList[0] != null) && (mod.CatchItemList[0].room != self.room))
                    {
                        PlayerLonglegs.Get(self).ReleaseToLeg(self, 0);
                    }


                        // Holding up and pickup together counts frames. Letting go of either
                        // resets the count.
                        if (self.input[0].y == 1 && self.input[0].pckp)
                    {
                        mod.PutinLegtimer += 1;
                    }
                    else
                    {
                        mod.PutinLegtimer = 0;
                    }
                    // After 20 held frames, with at least one tentacle, storage opens (chooser
                    // mode) or the first filled hand, grasp 0 before grasp 1, is moved into empty
                    // slot 0. The count then resets, so another 20 frames are needed.
                    if (Legnumber > 0 && mod.PutinLegtimer >= 20)
                    {
                        if (AllTentaclesStorage)
                        {
							EnterStorageMode(self);
                        }
                        else
                        {
                            if (mod.CatchItemList[0] == null)
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    if (self.grasps[i] != null && self.grasps[i].grabbed != null)
                                    {
                                        if (self.grasps[i].grabbed != null)
                                        {
                                            self.room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Release_Creature, mod.PointList[0, 4, 0]);
                                            PlayerLonglegs.Get(self).AddItemToLeg(self, self.grasps[i].grabbed, 0);
                                            self.ReleaseGrasp(i);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
						mod.PutinLegtimer = 0;
					}
					if (AllTentaclesStorage)
					{
						// Inside storage mode: a fresh pickup press stores a held item into the
						// chosen slot if it is empty, or takes out the slot's item if not. Jump
						// closes the mode.
						if (mod.isinStorageMode)
						{
							if (self.input[0].pckp && !lastPckp)
							{
								
								if (mod.CatchItemList[mod.choosingIndex] == null)
								{
									for (int i = 0; i < 2; i++)
									{
										if (self.grasps[i] != null && self.grasps[i].grabbed != null)
										{
											if (self.grasps[i].grabbed != null)
											{
												self.room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Release_Creature, mod.PointList[mod.choosingIndex, 4, 0]);
												PlayerLonglegs.Get(self).AddItemToLeg(self, self.grasps[i].grabbed, mod.choosingIndex);
												self.ReleaseGrasp(i);
												break;
											}
										}
									}
								}
								else
								{
									// The retrieval sound is placed at slot 0's point whichever
									// slot is chosen.
									self.room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Release_Creature, mod.PointList[0, 4, 0]);
									PlayerLonglegs.Get(self).GetItemToLeg(self, mod.choosingIndex);
								}
							}
							if (self.input[0].jmp)
							{
								CloseStorageMode(self);
							}
							// Only a change to a non-zero horizontal input moves the cursor, one
							// slot per press, clamped to the tentacle range. With 3 tentacles at
							// index 2, pressing right gives 3, which clamps back to 2.
							if (xinput != self.input[0].x && self.input[0].x != 0)
							{
								mod.choosingIndex += self.input[0].x;
								if (mod.choosingIndex < 0) mod.choosingIndex = 0;
								if (mod.choosingIndex > Legnumber - 1) mod.choosingIndex = Legnumber - 1;
							}
						}
						// Any hand holding an object that is also in a tentacle slot lets go of
						// it, so no object is held both ways. Only the first matching slot is
						// checked for each hand.
						for (int i = 0; i < 2; i++)
						{
							for (int j = 0; j < Legnumber; j++)
							{
								if (self.grasps[i] != null && self.grasps[i].grabbed != null && self.grasps[i].grabbed == mod.CatchItemList[j])
								{
									self.ReleaseGrasp(i);
									break;
								}
							}
						}
					}
					else
					{
                        // In single-slot mode, a hand holding the slot 0 item either takes it out
                        // of the tentacle (while holding up) or drops it from the hand. Together
                        // with Player_CanIPickThisUp, this means the item can only be pulled out
                        // while up is held.
                        for (int i = 0; i < 2; i++)
                        {
                            if (self.grasps[i] != null && self.grasps[i].grabbed != null && self.grasps[i].grabbed == mod.CatchItemList[0])
                            {
                                if (self.input[0].y == 1)
                                {
                                    PlayerLonglegs.Get(self).ReleaseToLeg(self, 0);
                                }
                                else
                                {
                                    self.ReleaseGrasp(i);
                                }
                                break;
                            }
                        }
                    }								
                    // Death lets go of whatever slot 0 holds.
                    if(self.dead)
                    {
                        PlayerLonglegs.Get(self).ReleaseToLeg(self, 0);
                    }
                }
            }
		}
		/// <summary>
		/// Uses the jump press that starts after vanilla Update to switch the tentacle climbing and
		/// walking modes. lastJmp is read before orig so holding jump does not retrigger.
		/// </summary>
		public static void Player_Tube(On.Player.orig_Update orig, Player self, bool eu)
		{
			bool lastJmp = self.input[0].jmp;
			orig(self, eu);
			if (self.slugcatStats.name.value == "Mutant")
			{
				PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
				// A new jump press while canJump is 0 and not in walking mode enters climb mode
				// through PlayerLonglegs.
				if(!mod.isinWalkingMode && self.canJump == 0 && self.input[0].jmp && !lastJmp)
				{
					PlayerLonglegs.Get(self).IntoClimbmode(self);
				}
				else if (mod.isinWalkingMode && self.input[0].jmp && !lastJmp)
				{
					PlayerLonglegs.Get(self).CloseWalkmode(self);
					// In zero gravity the player gets 10 units of speed along the input direction,
					// and the last point of tentacle 2 is pushed 20 the opposite way. With no
					// input, normalized returns zero, so neither moves.
					if(self.gravity == 0)
					{
                        self.firstChunk.vel += new Vector2(self.input[0].x, self.input[0].y).normalized * 10;
						mod.PointList[2, mod.LegLong - 1, 2] += new Vector2(self.input[0].x, self.input[0].y).normalized * -20;
						self.room.PlaySound(SoundID.Slugcat_Flip_Jump, mod.PointList[2, mod.LegLong - 1, 0]);
					}
					else
					{
						// Under gravity the exit is a flat 10 upward.
						self.firstChunk.vel.y += 10f;
					}
				}
				// Without a room, walking mode is closed every frame.
				if (self.room == null)
				{
					PlayerLonglegs.Get(self).CloseWalkmode(self);
				}
			}
		}

        /// <summary>
        /// With four or more tentacles, holding pickup for more than 20 frames (with neutral
        /// vertical input) while holding a spear marks that spear. Once it lodges in a creature,
        /// both are pinned for five seconds. Then the creature is revived if dead, or, if alive,
        /// killed and replaced by a long-legs creature.
        /// </summary>
        public static void Player_ReviveCreature(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig(self, eu);
            if (self.slugcatStats.name.value == "Mutant")
            {
				PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
				int Legnumber;
				if (self.room != null && self.room.game.IsStorySession)
				{
                    SlugBaseSaveData miscData = self.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData(); //파일 불러오기
                    if (!miscData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData savedata))
                    {
                        if (savedata == null) savedata = new MutantSaveData(); savedata.Legnumber = initialLegnumber;
                        miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
                    }
                    Legnumber = savedata.Legnumber;
                    }
				else
				{
                    Legnumber = mod.Legnumber;
                }
                // At three tentacles or fewer the marked spear is forgotten, in the else at the
                // end.
                if (Legnumber >= 4)
                {
                    int index = -1;
                    // Only the first hand holding a spear is used, grasp 0 before grasp 1.
                    for (int i = 0; i < 2; i++)
                    {
                        if (self.grasps[i] != null && self.grasps[i].grabbed is Spear)
                        {
                            index = i;
                            break;
                        }
                    }
                    // A new spear can only be marked while none is marked. The timer resets
                    // whenever the hold is broken.
                    if (index != -1 && mod.ReviveSpear == null)
                    {
                        if (self.input[0].pckp && self.input[0].y == 0)
                        {
                            mod.CreateRevivespearTimer += 1;
                            if (mod.CreateRevivespearTimer > 20)
                            {
                                mod.CreateRevivespearTimer = 0;
                                mod.ReviveSpear = self.grasps[index].grabbed;
                            }
                        }
                        else
                        {
                            mod.CreateRevivespearTimer = 0;
                        }
                    }
                    else
                    {
                        mod.CreateRevivespearTimer = 0;
                    }


                    // The spear stays marked after being thrown (Player_Throw spares it the speed
                    // cut). The process starts only once stuckInObject is set.
                    if (mod.ReviveSpear != null && (mod.ReviveSpear as Spear).stuckInObject != null)
                    {
                        mod.RevivingCreature = (mod.ReviveSpear as Spear).stuckInObject as Creature;
                        mod.ReviveCreatureTimer += Time.deltaTime;
                        mod.ReviveCreature = mod.RevivingCreature;
                        self.Stun(10);
                        mod.RevivingCreature.Stun(10);
                        // Jitters the player downward by 0 to 4 pixels each frame, since the
                        // integer range excludes 1.
                        self.firstChunk.pos += new Vector2(0f, (float)Random.Range(-4, 1));

                        // After five seconds of real time the spear is freed and legisbreak is
                        // set. Then the creature's state decides the outcome.
                        if (mod.ReviveCreatureTimer >= 5f)
                        {
                            (mod.ReviveSpear as Spear).ChangeMode(Weapon.Mode.Free);
                            mod.legisbreak = true;

                            // A dead creature comes back with dead cleared, health set to 1 when
                            // it has a HealthState, and protectDeathRecursionFlag cleared.
                            if (mod.RevivingCreature.dead)
                            {
                                mod.RevivingCreature.dead = false;
                                if (mod.RevivingCreature.State != null && mod.RevivingCreature.State is HealthState) (mod.RevivingCreature.State as HealthState).health = 1f;
                                mod.RevivingCreature.protectDeathRecursionFlag = false;
                            }
                            else
                            {
                                // A living target is killed first. BrotherLongLegs is replaced by
                                // DaddyLongLegs and DaddyLongLegs by TerrorLongLegs, each
                                // destroying the original. Any other creature stays as a corpse
                                // and a new BrotherLongLegs appears at its position.
                                mod.RevivingCreature.Die();

                                if (mod.RevivingCreature is DaddyLongLegs && mod.RevivingCreature.abstractCreature.creatureTemplate.type == CreatureTemplate.Type.BrotherLongLegs)
                                {
                                    AbstractCreature Daddy = new AbstractCreature(mod.RevivingCreature.room.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.DaddyLongLegs), null, mod.RevivingCreature.abstractCreature.pos, mod.RevivingCreature.room.game.GetNewID());
                                    self.room.abstractRoom.AddEntity(Daddy);
                                    Daddy.RealizeInRoom();
                                    mod.RevivingCreature.Destroy();
                                }
                                else if (mod.RevivingCreature is DaddyLongLegs && mod.RevivingCreature.abstractCreature.creatureTemplate.type == CreatureTemplate.Type.DaddyLongLegs)
                                {
                                    AbstractCreature Daddy = new AbstractCreature(mod.RevivingCreature.room.world, StaticWorld.GetCreatureTemplate(MoreSlugcats.MoreSlugcatsEnums.CreatureTemplateType.TerrorLongLegs), null, mod.RevivingCreature.abstractCreature.pos, mod.RevivingCreature.room.game.GetNewID());
                                    self.room.abstractRoom.AddEntity(Daddy);
                                    Daddy.RealizeInRoom();
                                    mod.RevivingCreature.Destroy();
                                }
                                else
                                {
                                    AbstractCreature Brother = new AbstractCreature(mod.RevivingCreature.room.world, StaticWorld.GetCreatureTemplate(CreatureTemplate.Type.BrotherLongLegs), null, mod.RevivingCreature.abstractCreature.pos, mod.RevivingCreature.room.game.GetNewID());
                                    self.room.abstractRoom.AddEntity(Brother);
                                    Brother.RealizeInRoom();
                                }
                            }


                            // Both stuns are set to 0 so neither stays pinned after the process.
                            self.Stun(0);
                            mod.RevivingCreature.Stun(0);
                            // Two spear fragments fly off at random speeds between 20 and 40
                            // before the spear is destroyed.
                            for (int i = 0; i < 2; i++)
                            {
                                self.room.AddObject(new ExplosiveSpear.SpearFragment(mod.ReviveSpear.firstChunk.pos, Custom.RNV() * Mathf.Lerp(20f, 40f, Random.value)));
                            }
                            (mod.ReviveSpear as Spear).Destroy();
                            // The explosion is centred on the creature, though its lightning bolts
                            // still start at the player.
                            Revive_Explosion(self, mod.RevivingCreature.firstChunk.pos);
                            mod.RevivingCreature = null;
                            mod.ReviveSpear = null;
                        }
                    }
                    else { mod.ReviveCreatureTimer = 0f; mod.RevivingCreature = null; }

                }
                else { mod.ReviveSpear = null; }
            }
        }
        /// <summary>
        /// Runs after vanilla Update so the stats written by skillupdate are in place for the next
        /// frame's movement.
        /// </summary>
        public static void Player_skill(On.Player.orig_Update orig, Player self, bool eu)
        {
            orig(self, eu);
            if (self.slugcatStats.name.value == "Mutant")
            {
                skillupdate(self);
            }
        }

        /// <summary>
        /// Overwrites movement, lung, throwing and hibernation stats on self.slugcatStats every
        /// frame from Tentaclebonus and the tentacle count. A later stat change elsewhere is
        /// overwritten within a frame.
        /// </summary>
        public static void skillupdate(Player self)
        {
            SlugcatStats stats = self.slugcatStats;
            if (stats.name.value == "Mutant")
            {
                PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
				int Legnumber;
				if (self.room != null && self.room.game.IsStorySession)
				{
                    // Same save-data lookup as the other handlers.
                    SlugBaseSaveData miscData = self.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData(); //파일 불러오기
                    if (!miscData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData savedata))
                    {
                        if (savedata == null) savedata = new MutantSaveData(); savedata.Legnumber = initialLegnumber;
                        miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
                    }
                    Legnumber = savedata.Legnumber;
                    }
				else
				{
                    Legnumber = mod.Legnumber;
                }
                // Always uses the zero-tentacle stat row.
                if (Tentaclebonus == OptionInterface.Translate("Forever super jumping"))
                {
                    stats.runspeedFac = 1.5f;
                    stats.bodyWeightFac = 1;
                    stats.lungsFac = 1.2f;
                    stats.throwingSkill = 3;
                    stats.poleClimbSpeedFac = 1.4f;
                    stats.corridorClimbSpeedFac = 1.4f;
                }
                // Zero and one tentacle get the better rows. Two or more share the middle row.
                if (Tentaclebonus == OptionInterface.Translate("No debuff"))
                {
                    switch (Legnumber)
                    {
                        case 0:
                            stats.runspeedFac = 1.5f;
                            stats.bodyWeightFac = 1;
                            stats.lungsFac = 1.2f;
                            stats.throwingSkill = 3;
                            stats.poleClimbSpeedFac = 1.4f;
                            stats.corridorClimbSpeedFac = 1.4f;
                            break;
                        case 1:
                            stats.runspeedFac = 1.2f;
                            stats.bodyWeightFac = 1.2f;
                            stats.lungsFac = 1.3f;
                            stats.throwingSkill = 2;
                            stats.poleClimbSpeedFac = 1.2f;
                            stats.corridorClimbSpeedFac = 1.2f;
                            break;
                        default:
                            stats.runspeedFac = 1;
                            stats.bodyWeightFac = 1.4f;
                            stats.lungsFac = 2f;
                            stats.throwingSkill = 1;
                            stats.poleClimbSpeedFac = 1f;
                            stats.corridorClimbSpeedFac = 1f;
                            break;
                    }

                }
                // Five tiers: each extra tentacle up to four lowers speed, climbing and throwing
                // skill and raises body weight and lung factor, e.g. runspeedFac 1.5, 1.2, 1, 0.9,
                // then 0.8.
                if (Tentaclebonus == OptionInterface.Translate("Normal"))
                {
                    switch (Legnumber)
                    {
                        case 0:
                            stats.runspeedFac = 1.5f;
                            stats.bodyWeightFac = 1;
                            stats.lungsFac = 1.2f;
                            stats.throwingSkill = 3;
                            stats.poleClimbSpeedFac = 1.4f;
                            stats.corridorClimbSpeedFac = 1.4f;
                            break;
                        case 1:
                            stats.runspeedFac = 1.2f;
                            stats.bodyWeightFac = 1.2f;
                            stats.lungsFac = 1.3f;
                            stats.throwingSkill = 2;
                            stats.poleClimbSpeedFac = 1.2f;
                            stats.corridorClimbSpeedFac = 1.2f;
                            break;
                        case 2:
                            stats.runspeedFac = 1;
                            stats.bodyWeightFac = 1.4f;
                            stats.lungsFac = 2f;
                            stats.throwingSkill = 1;
                            stats.poleClimbSpeedFac = 1f;
                            stats.corridorClimbSpeedFac = 1f;
                            break;
                        case 3:
                            stats.runspeedFac = 0.9f;
                            stats.bodyWeightFac = 1.6f;
                            stats.lungsFac = 2.2f;
                            stats.throwingSkill = 0;
                            stats.poleClimbSpeedFac = 0.8f;
                            stats.corridorClimbSpeedFac = 0.8f;
                            break;
                        default:
                            stats.runspeedFac = 0.8f;
                            stats.bodyWeightFac = 1.8f;
                            stats.lungsFac = 2.5f;
                            stats.throwingSkill = -1;
                            stats.poleClimbSpeedFac = 0.6f;
                            stats.corridorClimbSpeedFac = 0.6f;
                            break;
                    }
                }
                // Zero to two tentacles all use the middle row, so losing tentacles brings no
                // gain. Three and four or more follow the Normal penalties.
                if (Tentaclebonus == OptionInterface.Translate("No gain"))
                {

                    switch (Legnumber)
                    {
                        case 0:
                            stats.runspeedFac = 1;
                            stats.bodyWeightFac = 1.4f;
                            stats.lungsFac = 2f;
                            stats.throwingSkill = 1;
                            stats.poleClimbSpeedFac = 1f;
                            stats.corridorClimbSpeedFac = 1f;
                            break;
                        case 1:
                            stats.runspeedFac = 1;
                            stats.bodyWeightFac = 1.4f;
                            stats.lungsFac = 2f;
                            stats.throwingSkill = 1;
                            stats.poleClimbSpeedFac = 1f;
                            stats.corridorClimbSpeedFac = 1f;
                            break;
                        case 2:
                            stats.runspeedFac = 1;
                            stats.bodyWeightFac = 1.4f;
                            stats.lungsFac = 2f;
                            stats.throwingSkill = 1;
                            stats.poleClimbSpeedFac = 1f;
                            stats.corridorClimbSpeedFac = 1f;
                            break;
                        case 3:
                            stats.runspeedFac = 0.9f;
                            stats.bodyWeightFac = 1.6f;
                            stats.lungsFac = 2.2f;
                            stats.throwingSkill = 0;
                            stats.poleClimbSpeedFac = 0.8f;
                            stats.corridorClimbSpeedFac = 0.8f;
                            break;
                        default:
                            stats.runspeedFac = 0.8f;
                            stats.bodyWeightFac = 1.8f;
                            stats.lungsFac = 2.5f;
                            stats.throwingSkill = -1;
                            stats.poleClimbSpeedFac = 0.6f;
                            stats.corridorClimbSpeedFac = 0.6f;
                            break;
                    }
                }
                // Always uses the four-plus row.
                if (Tentaclebonus == OptionInterface.Translate("Forever unable to jump"))
                {
                    stats.runspeedFac = 0.8f;
                    stats.bodyWeightFac = 1.8f;
                    stats.lungsFac = 2.5f;
                    stats.throwingSkill = -1;
                    stats.poleClimbSpeedFac = 0.6f;
                    stats.corridorClimbSpeedFac = 0.6f;
                }
                //food to hibernation
                switch (Legnumber)
                {
                    case 0:
                        stats.foodToHibernate = 5;
                        break;
                    case 1:
                        stats.foodToHibernate = 8;
                        break;
                    case 2:
                        stats.foodToHibernate = 12;
                        break;
                    case 3:
                        stats.foodToHibernate = 16;
                        break;
                    default:
                        stats.foodToHibernate = 20;
                        break;
                }

                //food
                if (self.playerState.playerNumber == 0)
                {
                    Plugin.player1_food = stats.foodToHibernate;
                }
            }
        }
        /// <summary>
        /// Turns module flags into effects each frame. isExplosion and isHugeExplosion are
        /// one-shot: each fires once and is cleared. Lightning, sparks and smoke repeat on their
        /// own timers while enabled, and each timer drops to 0 when its flag is off, so re-enabling
        /// waits a full interval.
        /// </summary>
        public static void ParticleEffect(Player self)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
            if (mod.isExplosion)
            {
                Revive_Explosion(self, self.firstChunk.pos);
                mod.isExplosion = false;
            }
			if (mod.isHugeExplosion)
			{
				Huge_Explosion(self, self.firstChunk.pos);
				mod.isHugeExplosion = false;
			}

            if (mod.isLightning)
            {
                mod.Lightningtimer += Time.deltaTime;

                // The interval threshold is redrawn every frame between 0.5 and 1 second, and each
                // firing adds 1 or 2 bolts.
                if(mod.Lightningtimer > Random.Range(0.5f, 1f)) {

                    for (int i = 0; i < Random.Range(1, 3); i++)
                    {
                        Vector2 start = self.firstChunk.pos;
                        // A ray far out in a random direction is clipped against the room
                        // rectangle grown by 200. The bolt ends at corner D of the rectangle
                        // Custom.RectCollision returns.
                        Vector2 farPoint = self.firstChunk.pos + Custom.RNV() * 100000f;
                        FloatRect floatRect = self.room.RoomRect;
                        floatRect = Custom.RectCollision(start, farPoint, floatRect.Grow(200f));
                        Vector2 boltEnd = floatRect.GetCorner(FloatRect.CornerLabel.D);
                        MoreSlugcats.LightningBolt bolt = new MoreSlugcats.LightningBolt(self.firstChunk.pos, boltEnd, 0,Mathf.Lerp(0.5f, 0.1f, Random.value));
                        bolt.color = self.ShortCutColor();
                        bolt.intensity = 1f;
                        self.room.AddObject(bolt);

                    }
                    mod.Lightningtimer = 0;
                }

            }
			else
			{
                mod.Lightningtimer = 0;
            }

			if (mod.isSpark)
			{
				mod.Sparktimer += Time.deltaTime;

				// A grey-tinted spark in the player's colour every 0.1 seconds. The two
				// Random.Range(0, 5) rolls are independent, so each coloured extra spark has a
				// 1-in-5 chance.
				if(mod.Sparktimer > 0.1f)
				{
					self.room.AddObject(new Spark(self.firstChunk.pos, Custom.RNV() * Mathf.Lerp(2f, 14f, Random.value), Color.Lerp(self.ShortCutColor(), new Color(0.41f, 0.41f, 0.41f), 0.5f), null, 10, 40));

                    if (Random.Range(0, 5) == 0)
                    {
                        self.room.AddObject(new Spark(self.firstChunk.pos, Custom.RNV() * Mathf.Lerp(2f, 14f, Random.value), new Color(1f, 0.74f, 0f), null, 10, 40));
                    }
                    if (Random.Range(0, 5) == 1)
                    {
                        self.room.AddObject(new Spark(self.firstChunk.pos, Custom.RNV() * Mathf.Lerp(2f, 14f, Random.value), new Color(1f, 0.16f, 0f), null, 10, 40));
                    }
                    mod.Sparktimer = 0;
				}
				
			}
			else
			{
				mod.Sparktimer = 0;
			}

			// Smoke continues while isSmoke is set or until ReleaseSmoketimer, counted down by
			// deltaTime, falls to 0. A puff appears every 0.15 seconds.
			if (mod.isSmoke || mod.ReleaseSmoketimer > 0f)
			{
                mod.Smoketimer += Time.deltaTime;
                mod.ReleaseSmoketimer -= Time.deltaTime;
				if (mod.Smoketimer > 0.15f)
				{
					self.room.AddObject(new Explosion.ExplosionSmoke(self.mainBodyChunk.pos, Custom.RNV() * 2f * Random.value, 1f));
					mod.Smoketimer = 0;
				}
			}
			else
			{
				mod.Smoketimer = 0;
			}

			
		}
        /// <summary>
        /// Small blast used by the revive sequence and Player_ReviveCreature. It spawns 3 to 5
        /// lightning bolts, a radius-75 Explosion with the player as source, two lights, spikes, a
        /// shockwave, screen shake, one bomb sound and a 900-unit noise.
        /// </summary>
        public static void Revive_Explosion(Player player, Vector2 pos)
        {
            Room room = player.room;
            Color color = player.ShortCutColor();
            // The bolts always start at the player's first chunk, even when pos is somewhere else,
            // such as a revived creature.
            for (int i = 0; i < Random.Range(3, 6); i++)//이펙트
            {
                Vector2 start = player.firstChunk.pos;
                Vector2 farPoint = player.firstChunk.pos + Custom.RNV() * 100000f;
                FloatRect floatRect = player.room.RoomRect;
                floatRect = Custom.RectCollision(start, farPoint, floatRect.Grow(200f));
                Vector2 boltEnd = floatRect.GetCorner(FloatRect.CornerLabel.D);
                MoreSlugcats.LightningBolt bolt = new MoreSlugcats.LightningBolt(player.firstChunk.pos, boltEnd, 0, Mathf.Lerp(0.5f, 0.1f, Random.value));
                bolt.color = player.ShortCutColor();
                bolt.intensity = 1f;
                player.room.AddObject(bolt);

            }




            room.AddObject(new Explosion(room, player, pos, 2, 75f, 12f, 0f, 280f, 0.25f, player, 0.7f, 160f, 1f));
            room.AddObject(new Explosion.ExplosionLight(pos, 75f, 1f, 7, color));
            room.AddObject(new Explosion.ExplosionLight(pos, 75f, 1f, 3, new Color(1f, 1f, 1f)));
            room.AddObject(new ExplosionSpikes(room, pos, 14, 100f, 9f, 7f, 170f, color));
            room.AddObject(new ShockWave(pos, 75f, 0.045f, 5, false));
            room.ScreenMovement(pos, default(Vector2), 1.3f);
            room.PlaySound(SoundID.Bomb_Explode, pos);
            room.InGameNoise(new Noise.InGameNoise(pos, 900f, player, 1f));
        }
		/// <summary>
		/// Larger version of Revive_Explosion, fired once by ParticleEffect after a shocked death.
		/// The differences are radius 200 instead of 75, a sixth Explosion argument of 100 instead
		/// of 0, larger spikes, bolt intensity 3, and the bomb sound played twice.
		/// </summary>
		public static void Huge_Explosion(Player player, Vector2 pos)
		{
			Room room = player.room;
			Color color = player.ShortCutColor();
			for (int i = 0; i < Random.Range(3, 6); i++)//이펙트
			{
				Vector2 start = player.firstChunk.pos;
				Vector2 farPoint = player.firstChunk.pos + Custom.RNV() * 100000f;
				FloatRect floatRect = player.room.RoomRect;
				floatRect = Custom.RectCollision(start, farPoint, floatRect.Grow(200f));
				Vector2 boltEnd = floatRect.GetCorner(FloatRect.CornerLabel.D);
				MoreSlugcats.LightningBolt bolt = new MoreSlugcats.LightningBolt(player.firstChunk.pos, boltEnd, 0, Mathf.Lerp(0.5f, 0.1f, Random.value));
				bolt.color = player.ShortCutColor();
				bolt.intensity = 3f;
				player.room.AddObject(bolt);

			}




			room.AddObject(new Explosion(room, player, pos, 2, 200f, 12f, 100f, 280f, 0.25f, player, 0.7f, 160f, 1f));
			room.AddObject(new Explosion.ExplosionLight(pos, 200f, 1f, 7, color));
			room.AddObject(new Explosion.ExplosionLight(pos, 200f, 1f, 3, new Color(1f, 1f, 1f)));
			room.AddObject(new ExplosionSpikes(room, pos, 14, 200f, 9f, 200f, 200f, color));
			room.AddObject(new ShockWave(pos, 200f, 0.045f, 5, false));
			room.ScreenMovement(pos, default(Vector2), 1.3f);
			room.PlaySound(SoundID.Bomb_Explode, pos);
			room.PlaySound(SoundID.Bomb_Explode, pos);
			room.InGameNoise(new Noise.InGameNoise(pos, 900f, player, 1f));
		}
		public static void LoadResources(RainWorld rainWorld)
        {

        }
		/// <summary>
		/// Decides whether a Mutant's death happens or is turned into a revive. A revive is started
		/// only when not already reviving, dietimer is 0, the player is alive and in a room, and
		/// Legnumber is at least revivelegsnumber. In that case orig is not called and the player
		/// stays alive for Player_Revive. Non-Mutant players always die normally.
		/// </summary>
		public static void RevivePlayer(On.Player.orig_Die orig, Player self)
		{
			if (self.slugcatStats.name.value == "Mutant")
			{
				PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
				int Legnumber;
				// Same save-data lookup as the Update handlers.
				if (self.room != null && self.room.game.IsStorySession)
				{
                    SlugBaseSaveData miscData = self.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData(); //파일 불러오기
                    if (!miscData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData savedata))
                    {
                        if (savedata == null) savedata = new MutantSaveData(); savedata.Legnumber = initialLegnumber;
                        miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
                    }
                    Legnumber = savedata.Legnumber;
                    }
				else
				{
                    Legnumber = mod.Legnumber;
                }
				if (electrocution)
				{
					// With electrocution on, a shocked death always goes through. Shocked is
					// traded for isHugeDie, which Player_ElectricityDie turns into the delayed
					// large explosion.
					if (mod.Shocked)
					{
						mod.Shocked = false;
						mod.isHugeDie = true;
						orig(self);
					}
					else if (!mod.Reviving && mod.dietimer == 0f && !self.dead && self.room != null)
					{
						// For example, with revivelegsnumber 2, three tentacles start a revive,
						// and after the two-tentacle cost the next death is final.
						if (Legnumber >= revivelegsnumber && self != null)
						{
							mod.StartRevive = true;
							mod.Reviving = true;

						}
						else
						{
							if (!mod.Reviving)
							{
								orig(self);
							}
						}
					}
					else
					{
						// Die calls during a revive are swallowed while the player is in a room.
						// Without a room the death goes through.
						if (!mod.Reviving || self.room == null)
						{
							orig(self);
						}
					}
				}
				else
				{
					// With electrocution off, Shocked only matters when Die is called on an
					// already dead player. A living shocked Mutant follows the ordinary revive
					// path.
					if (self.dead && mod.Shocked)
					{
						mod.Shocked = false;
						mod.isHugeDie = true;
					}
					if (!mod.Reviving && mod.dietimer == 0f && !self.dead && self.room != null)
					{
						if (Legnumber >= revivelegsnumber && self != null)
						{
							mod.StartRevive = true;
							mod.Reviving = true;

						}
						else
						{
							if (!mod.Reviving)
							{
								orig(self);
							}
						}
					}
					else
					{
                        
                        if (!mod.Reviving || self.room == null)
						{
							orig(self);
						}
					}
				}
            }
            else
            {
                orig(self);
            }
        }
		/// <summary>
		/// Called every frame while Player_Update_1's food threshold holds. Each call stuns the
		/// player briefly, forces crawling and shakes it. After the calls have added up more than 3
		/// seconds, food is paid and one tentacle is added. addlegTimer is not reset when the food
		/// condition lapses, so earlier progress carries over.
		/// </summary>
		public static void AddLeg(Player self)
		{
			PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
			if (self.room != null && self.room.game.IsStorySession)
			{
				MutantSaveData savedata = new MutantSaveData();
				SlugBaseSaveData miscData = self.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData(); //파일 불러오기
				// On a missing key, initialLegnumber is written before the cap check.
				if (!miscData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out savedata))
				{ 
					savedata.Legnumber = initialLegnumber;
					miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
				}
				// Growth stops at 100 with ManyTentacles and at 4 without, whatever maxLegnumber
				// says.
				if(ManyTentacles)
				{
					if(!(savedata.Legnumber < 100)) return;
				}
				else
				{
                    if (!(savedata.Legnumber < 4)) return;
                }
                self.Stun(10);
				// Random.Range(0, 4) gives 0 to 3, so three calls in four add a spark.
				if (Random.Range(0, 4) <= 2)
				{
					self.room.AddObject(new Spark(self.firstChunk.pos, Custom.RNV() * Mathf.Lerp(2f, 14f, Random.value), self.ShortCutColor() - new Color(0.41f, 0.41f, 0.41f), null, 10, 40));
				}
				self.bodyMode = Player.BodyModeIndex.Crawl;
				mod.addlegTimer += Time.deltaTime;
				// Random.Range(-1, 1) yields only -1 or 0, so the shake pushes downward and grows
				// with addlegTimer, e.g. -3 at one second.
				self.firstChunk.vel += new Vector2(0, (float)Random.Range(-1, 1)) * mod.addlegTimer * 3;
				self.room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Grab_Creature, self.firstChunk.pos);
				if (mod.addlegTimer > 3f)
				{
					mod.addlegTimer = 0f;
					// The cost matches the growth threshold: 8, 12, 16, 20 for counts 0 to 3, and
					// 24 beyond. At 24 food a fifth tentacle leaves 0 food.
					switch (savedata.Legnumber)
					{
						case 0:
							self.SubtractFood(8);
							break;
						case 1:
							self.SubtractFood(12);
							break;
						case 2:
							self.SubtractFood(16);
							break;
						case 3:
							self.SubtractFood(20);
							break;
						default:
							self.SubtractFood(24);
							break;
					}
					savedata.Legnumber++;
					// The incremented count is saved at once, and ResetingLeg makes
					// Player_Update_1 reset the legs over the next frames.
					miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
					mod.ResetingLeg = true;
				}
            }
			else
			{
				// Same cap, cost and timing as the story branch, kept in the module instead of
				// save data.
				if (ManyTentacles)
				{
					if (!(mod.Legnumber < 100)) return;
				}
				else
				{
					if (!(mod.Legnumber < 4)) return;
				}
				self.Stun(10);
				if (Random.Range(0, 4) <= 2)
				{
					self.room.AddObject(new Spark(self.firstChunk.pos, Custom.RNV() * Mathf.Lerp(2f, 14f, Random.value), self.ShortCutColor() - new Color(0.41f, 0.41f, 0.41f), null, 10, 40));
				}
				self.bodyMode = Player.BodyModeIndex.Crawl;
				mod.addlegTimer += Time.deltaTime;
				self.firstChunk.vel += new Vector2(0, (float)Random.Range(-1, 1)) * mod.addlegTimer * 3;
				self.room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Grab_Creature, self.firstChunk.pos);
				if (mod.addlegTimer > 3f)
				{
					mod.addlegTimer = 0f;
					switch (mod.Legnumber)
					{
						case 0:
							self.SubtractFood(8);
							break;
						case 1:
							self.SubtractFood(12);
							break;
						case 2:
							self.SubtractFood(16);
							break;
						case 3:
							self.SubtractFood(20);
							break;
						default:
							self.SubtractFood(24);
							break;

					}
					mod.Legnumber++;
					mod.ResetingLeg = true;
				}
			}
		}
        /// <summary>
        /// Removes number tentacles, or sets the count to 0 when number is negative, then saves it.
        /// Once fewer than one remains, the slot 0 item is let go.
        /// </summary>
        public static void ReduceLeg(Player self, int number)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
            if (self.room != null && self.room.game.IsStorySession)
            {
                MutantSaveData savedata = new MutantSaveData();
                SlugBaseSaveData miscData = self.room.game.GetStorySession.saveState.miscWorldSaveData.GetSlugBaseData(); //파일 불러오기
                if (!miscData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out savedata))
                {
                    savedata.Legnumber = initialLegnumber;
                    miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
                }
                if(number < 0)
                {
                    savedata.Legnumber = 0;
                }
                else
                {

                    savedata.Legnumber -= number;
                }
                miscData.Set("mutant" + self.playerState.playerNumber.ToString(), savedata);
				// The story branch calls ReleaseToLeg without the null check the module branch
				// uses.
				if(savedata.Legnumber < 1)
				{
					PlayerLonglegs.Get(self).ReleaseToLeg(self, 0);
				}
			}
            else
            {
				if(number < 0)
				{
					mod.Legnumber = 0;
				}
				else
				{
                    mod.Legnumber -= number;
                }
				if (mod.Legnumber < 1 && PlayerLonglegs.Get(self) != null)
				{
					PlayerLonglegs.Get(self).ReleaseToLeg(self, 0);
				}
			}
        }

		/// <summary>
		/// Opens the tentacle chooser used by Player_Catch with the cursor on slot 0, and records a
		/// position 5 units above the player's first chunk. If the option read through mod.Plugin
		/// is off, the mode is forced closed instead.
		/// </summary>
		public static void EnterStorageMode(Player self)
		{
			PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
			if (mod.Plugin.AllTentaclesStorage)
			{
				mod.isinStorageMode = true;
				mod.choosingIndex = 0;
				mod.StoragePlayerPos = self.firstChunk.pos;
				mod.StoragePlayerPos.y += 5;
			}
			else
			{
				mod.isinStorageMode = false;
				mod.choosingIndex = 0;
			}
		}
		/// <summary>
		/// Closes the chooser and resets the cursor, so reopening always starts at slot 0.
		/// </summary>
		public static void CloseStorageMode(Player self)
		{
			PlayerModuleManager.PlayerModules.TryGetValue(self, out PlayerModuleManager.PlayerModule mod);
			mod.isinStorageMode = false;
			mod.choosingIndex = 0;
		}
		/// <summary>
		/// Steps the tentacle simulation before vanilla Update for Mutant players, so vanilla
		/// physics this frame runs after the legs have moved.
		/// </summary>
		public static void UpdateLongleg(On.Player.orig_Update orig, Player self, bool eu)
		{
			if (self != null && self.slugcatStats.name.value == "Mutant")
			{
				PlayerLonglegs.Get(self).Leg_Update(self);

			}



			orig(self, eu);
		}

		//타일 및 tail 할당

		public static void PlayerGraphics_InitiateSprites(On.PlayerGraphics.orig_InitiateSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
		{
			// After vanilla sets up the sprites, sprites[2] (the vanilla tail slot) is replaced
			// for Mutant players with a mesh textured from "atlases/tail".
			orig(self, sLeaser, rCam);
			if (self.player.slugcatStats.name.value == "Mutant")
			{
				PlayerModuleManager.PlayerModules.TryGetValue(self.player, out PlayerModuleManager.PlayerModule mod);
				mod.tailAtlas = Futile.atlasManager.LoadImage("atlases/tail");
				// Thirteen triangles, each over three consecutive vertices (k, k+1, k+2), form a
				// strip over 15 vertices, which DrawSprites treats as alternating left and right
				// edges.
				TriangleMesh.Triangle[] tris = new TriangleMesh.Triangle[]
				{
			new TriangleMesh.Triangle(0, 1, 2),
			new TriangleMesh.Triangle(1, 2, 3),
			new TriangleMesh.Triangle(2, 3, 4),
			new TriangleMesh.Triangle(3, 4, 5),
			new TriangleMesh.Triangle(4, 5, 6),
			new TriangleMesh.Triangle(5, 6, 7),
			new TriangleMesh.Triangle(6, 7, 8),
			new TriangleMesh.Triangle(7, 8, 9),
			new TriangleMesh.Triangle(8, 9, 10),
			new TriangleMesh.Triangle(9, 10, 11),
			new TriangleMesh.Triangle(10, 11, 12),
			new TriangleMesh.Triangle(11, 12, 13),
			new TriangleMesh.Triangle(12, 13, 14)
				};
				mod.tailmesh = new TriangleMesh("atlases/tail", tris, false, true);
				// The old sprite leaves its container first. The mesh is then kept behind
				// sprites[1], and AddToContainer puts the new sprite into the container.
				sLeaser.sprites[2].RemoveFromContainer();
				sLeaser.sprites[2] = mod.tailmesh;
				sLeaser.sprites[2].MoveBehindOtherNode(sLeaser.sprites[1]);
				self.AddToContainer(sLeaser,rCam ,null);
				UnityEngine.Debug.Log("New tail applied");
			}
		}

		/// <summary>
		/// After vanilla drawing, rewrites every tail UV on every frame so the texture band slides
		/// with the tail angle stored in mod.movelength.
		/// </summary>
		public static void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
		{
			orig(self, sLeaser, rCam, timeStacker, camPos);
			if (self.player.slugcatStats.name.value == "Mutant")
			{
				PlayerModuleManager.PlayerModules.TryGetValue(self.player, out PlayerModuleManager.PlayerModule mod);

				// Height of the atlas element in UV space. Both the band's vertical offset and the
				// angle shift are fractions of it.
				float lengthy = mod.tailAtlas._elementsByName["atlases/tail"].uvTopLeft.y - mod.tailAtlas._elementsByName["atlases/tail"].uvBottomLeft.y;
				// For the 15 vertices this gives (15 - 2) / 2 = 6, so oreginalsecond is 7 and the
				// divisors are 14 for even vertices and 12 for odd ones.
				int Mesharraydivideby2 = (mod.tailmesh.UVvertices.Length - 2) / 2;
				int oreginalsecond = Mesharraydivideby2 + 1;
				float t = 0f;
				for (int i = 0; i < mod.tailmesh.UVvertices.Length; i++)
				{
					// Even indices are one edge, taking UV y at 25% of the element's height; odd
					// indices take 75%. Both are shifted by 0.25 × movelength.
					bool isLeft = i % 2 == 0;
					UnityEngine.Vector2 uv = UnityEngine.Vector2.zero;

					// t comes from the previous iteration, because it is assigned only after the
					// UV is written. Vertex 13 uses 12/14 ≈ 0.857 set at i = 12, and vertex 14
					// uses 12/12 = 1 set at i = 13, reaching the right edge.
					uv.x = Mathf.Lerp(mod.tailAtlas._elementsByName["atlases/tail"].uvBottomLeft.x, mod.tailAtlas._elementsByName["atlases/tail"].uvTopRight.x, t);
					uv.y = Mathf.Lerp(mod.tailAtlas._elementsByName["atlases/tail"].uvBottomLeft.y + 0.25f * lengthy, mod.tailAtlas._elementsByName["atlases/tail"].uvBottomLeft.y + 0.75f * lengthy, isLeft ? 0 : 1) + 0.25f * mod.movelength;

					float j;
					float d;
					if (isLeft)
					{
						j = i;
						d = 2f * oreginalsecond;
					}
					else
					{
						j = i - 1;
						d = 2f * Mesharraydivideby2;
					}


					// With integer pairs, each left vertex 2k sets t = 2k / 14 and each right
					// vertex sets t = (2k) / 12, e.g. i = 4 gives 4/14 ≈ 0.286 and i = 5 gives
					// 4/12 ≈ 0.333.
					t = j / d;

					mod.tailmesh.UVvertices[i] = uv;
				}
			}
		}
		/// <summary>
		/// After vanilla graphics update, measures how far the tail bends from the body line and
		/// stores it for DrawSprites.
		/// </summary>
		public static void PlayerGraphics_Update(On.PlayerGraphics.orig_Update orig, PlayerGraphics self)
		{
			orig(self);
			if (self.player.slugcatStats.name.value == "Mutant")
			{
				PlayerModuleManager.PlayerModules.TryGetValue(self.player, out PlayerModuleManager.PlayerModule mod);
				// Element height measured from bottom-left to top-right in y, matching the
				// left-edge height DrawSprites uses for an axis-aligned element.
				float lengthy = mod.tailAtlas._elementsByName["atlases/tail"].uvTopRight.y - mod.tailAtlas._elementsByName["atlases/tail"].uvBottomLeft.y;
				Vector2 bodyDirection = (self.owner.bodyChunks[1].pos - self.owner.bodyChunks[0].pos).normalized;
				Vector2 tailDirection = ((self.tail[1]).pos - (self.tail[0]).pos).normalized;
				// Signed angle from the body direction (chunk 1 minus chunk 0) to the first tail
				// segment, clamped to ±90 degrees.
				mod.tailAngle = Mathf.Clamp(Vector2.SignedAngle(bodyDirection, tailDirection), -90f, 90f);
				// Scales the angle into UV units: 90 degrees gives lengthy, so after DrawSprites'
				// 0.25 factor the band moves a quarter of the element height; 45 degrees moves it
				// an eighth.
				mod.movelength = mod.tailAngle * (lengthy / 90f);
			}
		}




	}
}
