/*
 * Gives the Mutant character a 24-pip food bar and sets its hibernation requirement from a saved
 * Legnumber: 0 gives 5, 1 gives 8, 2 gives 12, 3 gives 16, and any other value gives 20. Hook must
 * be called once to attach the game hooks. The session hook writes the requirement into the
 * character stats. The select-menu and sleep-screen hooks apply the same tier colouring to their
 * own meters, and the circle draw hook repaints pips during play every frame. The static
 * constructor looks for an optional external food-bar assembly by reflection. UpdateFoodMeter
 * pushes the hibernation requirement into that mod's meter when all its members were found, and
 * into the game's own meter otherwise.
 */
using HUD;
using Menu;
using static Menu.SlugcatSelectMenu;
using System.Reflection;

public class Mutant_FoodBar
{
    /// <summary>
    /// These stay null when the optional assembly or any of its members is missing.
    /// IsAssemblyLoaded requires all three, so one failed lookup turns off the whole reflection
    /// path.
    /// </summary>
    private static System.Type _mainType;
    private static System.Type _separateFoodMeterType;
    private static System.Reflection.MethodInfo _myFoodMeterMethod;

    /// <summary>
    /// Runs once, before the class is first used. Any exception, including a missing assembly, is
    /// swallowed and leaves the remaining fields null, so the game works without the external mod.
    /// </summary>
    static Mutant_FoodBar()
    {
        try
        {
            // 动态加载IndividualFoodBars
            System.Reflection.Assembly assembly = System.Reflection.Assembly.Load("IndividualFoodBars");

            // 获取需要的类型和方法
            _mainType = assembly.GetType("IndividualFoodBars.Main");
            if (_mainType != null)
            {
                // Nested type lookup only needs the Public or NonPublic flag, so this finds the
                // type whatever its access level.
                _separateFoodMeterType = _mainType.GetNestedType("SeparateFoodMeter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            }

            if (_mainType != null)
            {
                // Looked up by name alone, so only a public method is found. An overloaded name
                // makes GetMethod throw, and the general catch below absorbs that.
                _myFoodMeterMethod = _mainType.GetMethod("MyFoodMeter");
            }
        }
        catch (System.IO.FileNotFoundException)
        {
            // 程序集未找到
        }
        catch (System.Exception)
        {
            // 其他异常
        }
    }

    /// <summary>
    /// Attaches every handler. Each += adds another subscription, so calling this twice would run
    /// each handler twice per event.
    /// </summary>
    public static void Hook()
    {
       
        On.HUD.HUD.InitSleepHud += HUD_InitSleepHud;
        On.HUD.FoodMeter.MeterCircle.Draw += MeterCircle_Draw;

        On.SlugcatStats.SlugcatFoodMeter += SlugcatStats_SlugcatFoodMeter;
        On.Menu.SlugcatSelectMenu.SlugcatPageContinue.ctor += SlugcatPageContinue_ctor;

        On.StoryGameSession.ctor += StoryGameSession_ctor;
    }

    /// <summary>
    /// Runs the game's constructor first so characterStats exists, then overrides foodToHibernate
    /// for Mutant only; other characters keep the original value.
    /// </summary>
    private static void StoryGameSession_ctor(On.StoryGameSession.orig_ctor orig, StoryGameSession self, SlugcatStats.Name saveStateNumber, RainWorldGame game)
    {
        orig(self, saveStateNumber, game);
        if (self.characterStats.name.value == "Mutant")
        {

            int requirement;
            // Reads the SlugBase data kept in this save state's per-world misc save data.
            var saveData = SlugBase.SaveData.SaveDataExtension.GetSlugBaseData(self.saveState.miscWorldSaveData);
            // On a miss the out value may be null, so a fresh record starts at
            // Plugin.initialLegnumber and is stored under the key "mutant0", where later reads in
            // this save find it.
            if (!saveData.TryGet("mutant" + 0, out Mutant.MutantSaveData mutantData))
            {
                if (mutantData == null) mutantData = new Mutant.MutantSaveData();
                mutantData.Legnumber = Mutant.Plugin.initialLegnumber;
                saveData.Set("mutant" + 0, mutantData);
            }
            // The same record is kept in the progression's data, where the continue page reads it.
            SlugBase.SaveData.SaveDataExtension.GetSlugBaseData(game.rainWorld.progression.miscProgressionData).Set("mutant" + 0, mutantData);
            // For example, Legnumber 2 gives 12, so the player needs 12 pips to hibernate.
            // Negative values and values above 3 all fall to 20.
            switch (mutantData.Legnumber)
            {
                case 0: requirement = 5; break;
                case 1: requirement = 8; break;
                case 2: requirement = 12; break;
                case 3: requirement = 16; break;
                default: requirement = 20; break;
            }
            self.characterStats.foodToHibernate = requirement;
        }
    }

    /// <summary>
    /// Builds the save-menu continue page, then for Mutant repeats the Legnumber-to-requirement
    /// mapping and recolours the page's food meter pips.
    /// </summary>
    private static void SlugcatPageContinue_ctor(On.Menu.SlugcatSelectMenu.SlugcatPageContinue.orig_ctor orig, SlugcatPageContinue self, Menu.Menu menu, MenuObject owner, int pageIndex, SlugcatStats.Name slugcatNumber)
    {
        orig(self, menu, owner, pageIndex, slugcatNumber);
        if (slugcatNumber.value == "Mutant")
        {
            // This reads the progression-wide misc data, where the session hook keeps the story's
            // record, and seeds a missing record the same way as the session hook.
            var saveData = SlugBase.SaveData.SaveDataExtension.GetSlugBaseData(self.menu.manager.rainWorld.progression.miscProgressionData);
            if (!saveData.TryGet("mutant" + 0, out Mutant.MutantSaveData mutantData))
            {
                if (mutantData == null) mutantData = new Mutant.MutantSaveData();
                mutantData.Legnumber = Mutant.Plugin.initialLegnumber;
                saveData.Set("mutant" + 0, mutantData);
            }
            int requirement = 5;
            switch (mutantData.Legnumber)
            {
                case 0: requirement = 5; break;
                case 1: requirement = 8; break;
                case 2: requirement = 12; break;
                case 3: requirement = 16; break;
                default: requirement = 20; break;
            }
            // survivalLimit is assigned before the colour loop because the tier checks read it;
            // MoveSurvivalLimit is then given the same pip count.
            self.hud.foodMeter.survivalLimit = requirement;
            self.hud.foodMeter.MoveSurvivalLimit(requirement, false);
            // Pips 0–7 are always white. Each later group of four takes its tint only if
            // survivalLimit reaches the group's first index, and is dark grey otherwise. With
            // survivalLimit 8, pips 0–7 are white, 8–11 light pink and 12–23 grey. With 16, pips
            // 12–15 and 16–19 also take their darker tints while 20–23 stay grey.
            for (int i = 0; i < self.hud.foodMeter.circles.Count; i++)
            {
                if (i < 8)
                {
                    // Both sprites of each circle get the same forceColor, so the fill and the
                    // outline match.
                    self.hud.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(UnityEngine.Color.white);
                    self.hud.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(UnityEngine.Color.white);
                }
                else if (i >= 8 && i < 12 && self.hud.foodMeter.survivalLimit >= 8)
                {
                    self.hud.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(new UnityEngine.Color(1f, 0.68f, 0.68f));
                    self.hud.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(new UnityEngine.Color(1f, 0.68f, 0.68f));
                }
                else if (i >= 12 && i < 16 && self.hud.foodMeter.survivalLimit >= 12)
                {
                    self.hud.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(new UnityEngine.Color(1f, 0.45f, 0.45f));
                    self.hud.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(new UnityEngine.Color(1f, 0.45f, 0.45f));
                }
                else if (i >= 16 && i < 20 && self.hud.foodMeter.survivalLimit >= 16)
                {
                    self.hud.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.68f, 0.2f, 0.2f));
                    self.hud.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.68f, 0.2f, 0.2f));
                }
                else if (i >= 20 && i < 24 && self.hud.foodMeter.survivalLimit >= 20)
                {
                    self.hud.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.47f, 0f, 0f));
                    self.hud.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.47f, 0f, 0f));
                }
                else
                {
                    self.hud.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.2f, 0.2f, 0.2f));
                    self.hud.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.2f, 0.2f, 0.2f));
                }
            }
        }
    }

    /// <summary>
    /// For Mutant, returns 24 as the food maximum and 5 as the base hibernation requirement, the
    /// same as Legnumber 0. StoryGameSession_ctor later overwrites foodToHibernate from the save.
    /// </summary>
    private static RWCustom.IntVector2 SlugcatStats_SlugcatFoodMeter(On.SlugcatStats.orig_SlugcatFoodMeter orig, SlugcatStats.Name slugcat)
    {
        if (slugcat.value == "Mutant")
        {
            return new RWCustom.IntVector2(24, 5);
        }
        return orig(slugcat);
    }

    /// <summary>
    /// For Mutant, this replaces the game's sleep HUD setup entirely instead of calling orig. It
    /// builds a 24-pip meter whose survival limit is Plugin.player1_food, the first player's food
    /// to hibernate, and every other character gets the original setup.
    /// </summary>
    private static void HUD_InitSleepHud(On.HUD.HUD.orig_InitSleepHud orig, HUD.HUD self, Menu.SleepAndDeathScreen sleepAndDeathScreen, HUD.Map.MapData mapData, SlugcatStats charStats)
    {
        if (charStats.name.value == "Mutant")
        {
            self.AddPart(new FoodMeter(self, 24, Mutant.Plugin.player1_food, null, 0));

            // The map part is added only when map data was passed in.
            if (mapData != null)
            {
                self.AddPart(new Map(self, mapData));
            }
            // The x position comes from the screen's own meter placement, passing 0 on the sleep
            // screen and 1 on any other screen. lastPos is set equal to pos so both start at that
            // spot.
            self.foodMeter.pos = new UnityEngine.Vector2(sleepAndDeathScreen.FoodMeterXPos((sleepAndDeathScreen.ID == ProcessManager.ProcessID.SleepScreen) ? 0f : 1f), 0f);
            self.foodMeter.lastPos = self.foodMeter.pos;
            // Uses the same tier colouring as the select menu, applied to the meter just created.
            for (int i = 0; i < self.foodMeter.circles.Count; i++)
            {
                if (i < 8)
                {
                    self.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(UnityEngine.Color.white);
                    self.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(UnityEngine.Color.white);
                }
                else if (i >= 8 && i < 12 && self.foodMeter.survivalLimit >= 8)
                {
                    self.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(new UnityEngine.Color(1f, 0.68f, 0.68f));
                    self.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(new UnityEngine.Color(1f, 0.68f, 0.68f));
                }
                else if (i >= 12 && i < 16 && self.foodMeter.survivalLimit >= 12)
                {
                    self.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(new UnityEngine.Color(1f, 0.45f, 0.45f));
                    self.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(new UnityEngine.Color(1f, 0.45f, 0.45f));
                }
                else if (i >= 16 && i < 20 && self.foodMeter.survivalLimit >= 16)
                {
                    self.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.68f, 0.2f, 0.2f));
                    self.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.68f, 0.2f, 0.2f));
                }
                else if (i >= 20 && i < 24 && self.foodMeter.survivalLimit >= 20)
                {
                    self.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.47f, 0f, 0f));
                    self.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.47f, 0f, 0f));
                }
                else
                {
                    self.foodMeter.circles[i].circles[0].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.2f, 0.2f, 0.2f));
                    self.foodMeter.circles[i].circles[1].forceColor = new UnityEngine.Color?(new UnityEngine.Color(0.2f, 0.2f, 0.2f));
                }

                // Only when the HUD owner is a Player: pips whose index is greater than
                // CurrentFood are flagged eaten. For CurrentFood 6, pips 7 to 23 are flagged.
                if (self.owner is Player)
                {
                    if (i > (self.owner as Player).CurrentFood)
                    {
                        self.foodMeter.circles[i].eaten = true;
                    }
                }
            }
        }
        else
        {
            orig(self, sleepAndDeathScreen, mapData, charStats);
        }

    }

    /// <summary>
    /// Runs after the game's draw, so these colours replace the ones the original just set, every
    /// frame. It acts only while a Player owns the HUD and that player is Mutant.
    /// </summary>
    private static void MeterCircle_Draw(On.HUD.FoodMeter.MeterCircle.orig_Draw orig, FoodMeter.MeterCircle self, float timeStacker)
    {
        orig(self, timeStacker);
        if (self.meter.hud.owner is Player p)
        {
            if (p.slugcatStats.name.value == "Mutant")   //查看当前是否是变异的梦   
            {
                // number is the pip's index, checked against the same tier bounds as the menu.
                // With survivalLimit 12, pip 13 gets (1, 0.45, 0.45) and pip 17 stays grey.
                if (self.number < 8)
                {
                    for (int i = 0; i < self.circles.Length; i++)
                    {
                        self.circles[i].sprite.color = UnityEngine.Color.white;
                    }
                }
                else if (self.number >= 8 && self.number < 12 && self.meter.survivalLimit >= 8)
                {
                    for (int i = 0; i < self.circles.Length; i++)
                    {
                        self.circles[i].sprite.color = new UnityEngine.Color(1f, 0.68f, 0.68f);
                    }
                }
                else if (self.number >= 12 && self.number < 16 && self.meter.survivalLimit >= 12)
                {
                    for (int i = 0; i < self.circles.Length; i++)
                    {
                        self.circles[i].sprite.color = new UnityEngine.Color(1f, 0.45f, 0.45f);
                    }
                }
                else if (self.number >= 16 && self.number < 20 && self.meter.survivalLimit >= 16)
                {
                    for (int i = 0; i < self.circles.Length; i++)
                    {
                        self.circles[i].sprite.color = new UnityEngine.Color(0.68f, 0.2f, 0.2f);
                    }
                }
                else if (self.number >= 20 && self.number < 24 && self.meter.survivalLimit >= 20)
                {
                    for (int i = 0; i < self.circles.Length; i++)
                    {
                        self.circles[i].sprite.color = new UnityEngine.Color(0.47f, 0f, 0f);
                    }
                }
                else
                {
                    for (int i = 0; i < self.circles.Length; i++)
                    {
                        self.circles[i].sprite.color = new UnityEngine.Color(0.2f, 0.2f, 0.2f);
                    }
                }
            }
        }
    }

    // 检查IndividualFoodBars程序集是否可用
    public static bool IsAssemblyLoaded()
    {
        // True only when the static constructor found the assembly, the nested meter type and the
        // MyFoodMeter method.
        return _mainType != null && _separateFoodMeterType != null && _myFoodMeterMethod != null;
    }

    // 通用的食物计步器更新函数
    public static void UpdateFoodMeter(Player self)
    {
        // Without the external assembly, the vanilla meter of the first camera is updated instead.
        if (!IsAssemblyLoaded())
        {
            OrigUpdateFoodMeter(self);
            return;
        }

        try
        {
            // 获取食物计步器
            object separateFoodMeter = _myFoodMeterMethod.Invoke(null, new object[] { self });
            
            // MyFoodMeter is invoked statically with the player as its only argument. A null
            // result changes nothing.
            if (separateFoodMeter != null)
            {
                // 获取必要的字段
                var showCountField = _separateFoodMeterType.GetField("showCount");
                // Fields are looked up by name on the nested type. If any of the five is absent,
                // nothing is changed and no fallback runs.
                var eatCircleDelayField = _separateFoodMeterType.GetField("eatCircleDelay");
                var survivalLimitField = _separateFoodMeterType.GetField("survivalLimit");
                var eatCirclesField = _separateFoodMeterType.GetField("eatCircles");
                var hudField = _separateFoodMeterType.GetField("hud");
                
                if (showCountField != null && eatCircleDelayField != null && 
                    survivalLimitField != null && eatCirclesField != null && hudField != null)
                {
                    // The casts assume int fields. Any other type throws, and the catch turns that
                    // into the vanilla fallback.
                    int showCount = (int)showCountField.GetValue(separateFoodMeter);
                    int eatCircleDelay = (int)eatCircleDelayField.GetValue(separateFoodMeter);
                    int currentSurvivalLimit = (int)survivalLimitField.GetValue(separateFoodMeter);
                    
                    object hudObj = hudField.GetValue(separateFoodMeter);

                    // 更新eatCircleDelay
                    if (showCount > self.CurrentFood && eatCircleDelay > 10)
                    {
                        // When the displayed count exceeds current food and the delay is above 10,
                        // the delay is cut to 7. For example, showCount 9, CurrentFood 7 and delay
                        // 40 leave the delay at 7.
                        eatCircleDelayField.SetValue(separateFoodMeter, 7);
                    }

                    // 更新survivalLimit
                    if (self.slugcatStats.foodToHibernate != currentSurvivalLimit)
                    {
                        // Keeps the external meter's survivalLimit in step with the
                        // foodToHibernate that the session hook set.
                        survivalLimitField.SetValue(separateFoodMeter, self.slugcatStats.foodToHibernate);
                    }

                    // 检查是否需要更新eatCircles
                    if (hudObj != null)
                    {
                        // owner and GetOwnerType are resolved on the runtime objects, and the
                        // owner type is compared by its name. eatCircles is therefore left alone
                        // only on a sleep-screen HUD, and a missing member at any step skips the
                        // write.
                        var ownerProperty = hudObj.GetType().GetProperty("owner");
                        if (ownerProperty != null)
                        {
                            var ownerObj = ownerProperty.GetValue(hudObj);
                            if (ownerObj != null)
                            {
                                var getOwnerTypeMethod = ownerObj.GetType().GetMethod("GetOwnerType");
                                if (getOwnerTypeMethod != null)
                                {
                                    var ownerType = getOwnerTypeMethod.Invoke(ownerObj, null);
                                    if (ownerType != null && ownerType.ToString() != "SleepScreen")
                                    {
                                        eatCirclesField.SetValue(separateFoodMeter, self.slugcatStats.foodToHibernate);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception)
        {
            // 调用失败时使用原始逻辑
            OrigUpdateFoodMeter(self);
        }
    }

    /// <summary>
    /// Applies the same three updates to the vanilla meter of the first camera's HUD. The chained
    /// null checks make it do nothing when the player has no room or the HUD has no meter.
    /// </summary>
    public static void OrigUpdateFoodMeter(Player self)
    {
        // 原始食物计步器逻辑
        HUD.FoodMeter foodMeter = null;
        if (self.room != null && self.room.world != null && self.room.world.game != null &&
            self.room.world.game.cameras[0] != null && self.room.world.game.cameras[0].hud != null &&
            self.room.world.game.cameras[0].hud.foodMeter != null)
        {
            foodMeter = self.room.world.game.cameras[0].hud.foodMeter;
        }
        if (foodMeter != null)
        {
            // 原始食物计步器逻辑
            if (foodMeter.showCount > self.CurrentFood && foodMeter.eatCircleDelay > 10)
            {
                foodMeter.eatCircleDelay = 7;
            }
            if (self.slugcatStats.foodToHibernate != foodMeter.survivalLimit)
            {
                foodMeter.survivalLimit = self.slugcatStats.foodToHibernate;
            }
            // eatCircles follows foodToHibernate on every HUD except a sleep-screen one.
            if (foodMeter.hud.owner.GetOwnerType() != HUD.HUD.OwnerType.SleepScreen)
            {
                foodMeter.eatCircles = self.slugcatStats.foodToHibernate;
            }
        }
    }

}
