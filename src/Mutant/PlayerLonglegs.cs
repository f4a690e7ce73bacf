/*
 * Moves a player's tentacles. Leg_Update runs one step: Leg_Stage_1 places each leg's root around
 * the head and steers each tip toward food, prey, a wall anchor, a storage pose or a tracked
 * spear. Leg_Update then pulls or carries the objects held on the tips, and LegArm integrates the
 * segments and chains them together. All per-leg state lives in the player's entry in
 * PlayerModuleManager.PlayerModules, so that entry must exist before these methods run: segment
 * positions and velocities, held items, aims, wall anchors and timers. The leg count comes from
 * SlugBase story save data in story sessions and from the module otherwise. Helper methods search
 * the room for food, creatures and solid tiles, and others attach, release, feed or hand over held
 * items, keeping collision layers and abstract sticks paired.
 */
using RWCustom;
using SlugBase.SaveData;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Mutant
{
    /// <summary>
    /// Holds no per-leg data of its own: the constructor and the methods read and write the arrays
    /// on the player's PlayerModules entry, and instances are cached one per Player in
    /// LongLegModule.
    /// </summary>
    public class PlayerLonglegs
    {
        #region 长腿化控制

        //长腿玩家的Key
        public static readonly Dictionary<Player, PlayerLonglegs> LongLegModule = new Dictionary<Player, PlayerLonglegs>();

        // 弱引用玩家单位
        public readonly WeakReference<Player> playerRef;

        //获取长腿玩家
        public static PlayerLonglegs Get(Player self)
        {
            // Creates the wrapper on first request and caches it, so later calls for the same
            // Player return that instance and the constructor runs only once per player.
            if (!LongLegModule.TryGetValue(self, out PlayerLonglegs longLegModule))
            {
                longLegModule = new PlayerLonglegs(self);
                LongLegModule[self] = longLegModule;
            }
            return longLegModule;
        }

        //初始化玩家长腿的一些参数
        public PlayerLonglegs(Player self)
        {
            // Expects the player to already have an entry in PlayerModules, since the array setup
            // below uses module straight away.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            //最大长腿数量设为100
            module.abstractSticks_OnLeg = new AbstractObjectOnLeg[100];
            // All per-leg arrays share the fixed size of 100, so leg indexes 0 to 99 are valid.
            // Loops elsewhere that walk 100 slots cover every possible leg whatever the current
            // leg count is.
            module.startsprite = new int[100];
            module.LegTopPos = new Vector2[100];
            module.legmode = new int[100];
            module.AimFoods = new PhysicalObject[100];
            module.CatchItemList = new PhysicalObject[100];
            module.TubeLegCatchPos = new Vector2[100];
            // PointList is indexed [leg, segment, slot]. Slot 0 is the current position, slot 1
            // the previous position and slot 2 the velocity, as LegArm shows when it copies 0 into
            // 1 and adds 2 to 0.
            module.PointList = new Vector2[100, module.LegLong, 3];
            module.physicalObjectOriginalCollisionLayers = new int[100];
            module.HurtLegTimer = new float[100];
            module.HurtCreature = new PhysicalObject[100];

            //因为触手的图案拉取方式的问题，除了主体的4个贴图就以这个贴图+触手的长度+2为先后顺序来
            for (int index = 0; index < 100; index++)
            {
                // Each leg reserves LegLong + 2 consecutive sprite indexes after whiskersprite.
                // With LegLong 10, leg 0 starts at whiskersprite, leg 1 at whiskersprite + 12 and
                // leg 2 at whiskersprite + 24.
                module.startsprite[index] = module.whiskersprite + index * (module.LegLong + 2);
            }

            //初始化抓取贴图
            for (int index = 0; index < 100; index++)
            {
                for (int segment = 0; segment < module.LegLong; segment++)
                {
                    // Every segment starts at the head with zero velocity, so the tentacles unfold
                    // from the body. This needs the graphics module to already be a
                    // PlayerGraphics. The previous-position slot is not set here; ResetLegs and
                    // LegArm fill it.
                    module.PointList[index, segment, 0] = (self.graphicsModule as PlayerGraphics).head.pos;
                    module.PointList[index, segment, 2] = Vector2.zero;
                }
            }
        }

        //根据抓取方向得到触手抓取目标点
        public Vector2 HeadAim(Player self, int index, int mode)
        {
            // Returns the point a tentacle part is steered to, chosen by mode. An index of 100 or
            // more asks for the target of the second-to-last segment of leg index minus 100, which
            // modes 1 and 2 place much closer to the head. Any mode other than 0 to 3 yields
            // Vector2.zero.
            int Legnumber;

            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            // In a story session the leg count is kept in SlugBase save data under "mutant" plus
            // the player number, so it persists with the save; outside story sessions the count on
            // the module is used. The same lookup is repeated in several methods below.
            if (self.room != null && self.room.game.IsStorySession)
            {
                var miscWorldSaveData = self.room.game.GetStorySession.saveState.miscWorldSaveData;
                var slugBaseData = miscWorldSaveData.GetSlugBaseData();

                // On a miss an entry is created with Plugin.initialLegnumber and stored, so the
                // first lookup also seeds the save data.
                if (!slugBaseData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData mutantSaveData))
                {
                    // TryGet can leave the out value null on a miss, so a fresh MutantSaveData is
                    // built before the default count is written into it.
                    if (mutantSaveData is null) {mutantSaveData = new MutantSaveData(); }
                    mutantSaveData.Legnumber = Plugin.initialLegnumber;
                    slugBaseData.Set("mutant" + self.playerState.playerNumber.ToString(), mutantSaveData);
                }

                Legnumber = mutantSaveData.Legnumber;
            }
            else
            {
                Legnumber = module.Legnumber;
            }


            //0是指向身体正上方附近0~3cm
            if (mode == 0)
            {
                // Spreads the legs evenly over 240 degrees at radius 50. With Legnumber 3, index 0
                // aims at -120, index 1 at 0 and index 2 at 120 degrees. The Legnumber > 1 guard
                // keeps Legnumber - 1 from being zero in the division.
                if (Legnumber > 1) return (self.graphicsModule as PlayerGraphics).head.pos + 50f * Custom.DegToVec(-120f + index / (float)(Legnumber - 1) * 240f);
                return (self.graphicsModule as PlayerGraphics).head.pos + 50f * Custom.DegToVec(-120f);
            }
            //1是触手乱甩
            else if (mode == 1)
            {
                if (Legnumber > 1)
                {
                    if (index < 100)
                    {
                        // The test is true once index / (Legnumber - 1) reaches 0.5, so the upper
                        // half of the legs uses a base angle 25 degrees higher than the lower
                        // half. With Legnumber 3, index 0 gets -70, index 1 gets 12.5 and index 2
                        // gets 70 degrees, all at radius 40 around a point 20 below the head.
                        if (-57.5f + index / (float)(Legnumber - 1) * 115f >= 0)
                        {
                            return (self.graphicsModule as PlayerGraphics).head.pos + Vector2.down * 20 + 40f * Custom.DegToVec(-45f + index / (float)(Legnumber - 1) * 115f);
                        }
                        return (self.graphicsModule as PlayerGraphics).head.pos + Vector2.down * 20 + 40f * Custom.DegToVec(-70f + index / (float)(Legnumber - 1) * 115f);
                    }
                    else
                    {
                        // Uses the same split for the second-to-last segment, but at radius 1, so
                        // that segment stays almost on the point 20 below the head while the tip
                        // swings out.
                        if (-57.5f + (index - 100) / (float)(Legnumber - 1) * 115f >= 0)
                        {
                            return (self.graphicsModule as PlayerGraphics).head.pos + Vector2.down * 20 + 1f * Custom.DegToVec(-45f + (index - 100) / (float)(Legnumber - 1) * 115f);
                        }
                        return (self.graphicsModule as PlayerGraphics).head.pos + Vector2.down * 20 + 1f * Custom.DegToVec(-70f + (index - 100) / (float)(Legnumber - 1) * 115f);
                    }
                }
                // With fewer than two legs both targets use -70 degrees; the index test still
                // separates the tip target at radius 40 from the segment target at radius 1.
                if (index<100)return (self.graphicsModule as PlayerGraphics).head.pos + Vector2.down * 20 + 40f * Custom.DegToVec(-70f);
                return (self.graphicsModule as PlayerGraphics).head.pos + Vector2.down * 20 + 1f * Custom.DegToVec(-70f);
            }
            else if (mode == 2)
            {
                if (Legnumber > 1) {

                    if (index<100)
                    {
                        // Mode 2 spreads tips over 140 degrees at radius 50. With Legnumber 2,
                        // index 0 aims at -70 and index 1 at 70 degrees.
                        return (self.graphicsModule as PlayerGraphics).head.pos + 50f * Custom.DegToVec(-70f + index / (float)(Legnumber - 1) * 140f);
                    }
                    else
                    {
                        // The second-to-last segment uses the same angle at radius 8, which keeps
                        // the bend close to the head.
                        return (self.graphicsModule as PlayerGraphics).head.pos + 8f * Custom.DegToVec(-70f + (index-100) / (float)(Legnumber - 1) * 140f);
                    }
                
                }
                if (index<100)
                {
                    return (self.graphicsModule as PlayerGraphics).head.pos + 50f * Custom.DegToVec(-70f);
                }
                return (self.graphicsModule as PlayerGraphics).head.pos + 8f * Custom.DegToVec(-70f);
            }
            else if (mode == 3)
            {
                //抓着弹药玩具枪准备开枪
                if((module.CatchItemList[index] is JokeRifle) && ((module.CatchItemList[index] as JokeRifle).abstractRifle.currentAmmo() > 0))
                {
                    // A leg holding a loaded JokeRifle reaches out to radius 150 within a 60
                    // degree fan from -30 to 30 degrees, three times the usual reach. Mode 3 reads
                    // CatchItemList[index] directly, so it only works for indexes below 100.
                    if (Legnumber > 1) return (self.graphicsModule as PlayerGraphics).head.pos + 150f * Custom.DegToVec(-30f + index / (float)(Legnumber - 1) * 60f);
                    return (self.graphicsModule as PlayerGraphics).head.pos + 150f * Custom.DegToVec(0f);
                }
                // An empty rifle, or any other item, falls back to the same resting fan as mode 0.
                if (Legnumber > 1) return (self.graphicsModule as PlayerGraphics).head.pos + 50f * Custom.DegToVec(-120f + index / (float)(Legnumber - 1) * 240f);
                return (self.graphicsModule as PlayerGraphics).head.pos + 50f * Custom.DegToVec(-120f);
            }

            return Vector2.zero;
        }

        //物体之间的作用力计算方法
        public Vector2 getForce(Vector2 start, Vector2 end, float Elastic_dis, float k, float stop_dis, float f)
        {
            // Returns a velocity change that pulls start toward end in three bands: nothing inside
            // stop_dis, a constant f inside Elastic_dis, and beyond that a spring k * (dis -
            // Elastic_dis) plus f. With start (0,0), end (100,0), Elastic_dis 50, k 0.5, stop_dis
            // 2 and f 2, the result is (27,0); at a distance of 30 it is (2,0), and at 1 it is
            // zero.
            Vector2 direction = new Vector2(end[0] - start[0], end[1] - start[1]).normalized; // 求出方向向量，并归一化
            float dis = Custom.Dist(start, end); // 求出开始点和结束点之间的距离
            // Because stop_dis is tested first, passing stop_dis 0 and f 0 gives a pure spring
            // that acts only past Elastic_dis, like a slack rope; several callers use it that way.
            if (dis < stop_dis)
            {
                return Vector2.zero;
            }
            else if (dis < Elastic_dis)
            {
                return direction * f;
            }
            else
            {
                return direction * (dis - Elastic_dis) * k + direction * f;
            }
        }

        //获取玩家视野内最近的能抓的食物,index为第几正在抓的触手
        public PhysicalObject getFoodinRoom(Player self, Room room, int index)
        {
            // Picks the nearest edible object for leg index and, as a side effect, records it in
            // AimFoods[index], which is what LegTryGetFood chases. AimFoods is refreshed only
            // here, so this must run before LegTryGetFood in the same step.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            int Legnumber;

            // Same save-data lookup of the leg count as in HeadAim; here the count limits which
            // other legs' aims are checked for conflicts.
            if (self.room != null && self.room.game.IsStorySession)
            {
                var miscWorldSaveData = self.room.game.GetStorySession.saveState.miscWorldSaveData;
                var slugBaseData = miscWorldSaveData.GetSlugBaseData();

                if (!slugBaseData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData mutantSaveData))
                {
                    if (mutantSaveData is null) { mutantSaveData = new MutantSaveData(); }
                    mutantSaveData.Legnumber = Plugin.initialLegnumber;
                    slugBaseData.Set("mutant" + self.playerState.playerNumber.ToString(), mutantSaveData);
                }

                Legnumber = mutantSaveData.Legnumber;
            }
            else
            {
                Legnumber = module.Legnumber;
            }

            //如果上一餐没吃下去，就别继续吃了
            if (module.CatchItemList[index] != null && module.CatchItemList[index] is IPlayerEdible && (module.CatchItemList[index] as IPlayerEdible).Edible && room!=null || module.CatchItemList[index] != null)
            {
                return null;
            }
            if (room == null) return null;

            // The autofeed option is compared against translated labels. In the pick-button
            // setting the room is searched only while pckp is held on the current input.
            if (module.Plugin.autofeed == OptionInterface.Translate("Not feeding")) return null;
            if (module.Plugin.autofeed == OptionInterface.Translate("Press the pick button to feed") && !self.input[0].pckp) return null;

            List<PhysicalObject> list = new List<PhysicalObject>();

            //获取玩家视野内所有可以进食的能食物
            foreach (UpdatableAndDeletable upable in room.updateList)
            {
                // An object is excluded if either hand holds it, if another leg is aiming at it,
                // or if any leg slot is carrying it. Only the first Legnumber legs are checked for
                // aims, while CatchItemList.Contains scans all 100 slots.
                bool selectable = true;

                for (int i = 0; i < 2; i++)
                {
                    if (self.grasps[i] != null && self.grasps[i].grabbed == upable)
                    {
                        selectable = false;
                        break;
                    }
                }

                for (int otherLeg = 0; otherLeg < Legnumber; otherLeg++)
                {
                    if (otherLeg == index) continue;
                    if (module.AimFoods[otherLeg] == upable)
                    {
                        selectable = false;
                        break;
                    }
                }

                if (module.CatchItemList.Contains(upable))
                {
                    selectable = false;
                }
                
                // Only IPlayerEdible objects whose Edible flag is currently true become
                // candidates.
                if (upable is IPlayerEdible && (upable as IPlayerEdible).Edible && selectable)
                {
                    list.Add(upable as PhysicalObject);
                }
            }

            if (list.Count > 0)
            {
                // The nearest candidate is measured from this leg's tip, the last segment, not
                // from the body. Its distance from the head is kept alongside for the reach test
                // below.
                PhysicalObject aim = list[0];

                float dis;
                float dis_p;

                dis = (list[0].firstChunk.pos - module.PointList[index, module.LegLong - 1, 0]).magnitude;
                dis_p = (list[0].firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude;
                for (int i = 0; i < list.Count; i++)
                {
                    if ((list[i].firstChunk.pos - module.PointList[index, module.LegLong - 1, 0]).magnitude < dis)
                    {
                        aim = list[i];
                        dis = (list[i].firstChunk.pos - module.PointList[index, module.LegLong - 1, 0]).magnitude;
                        dis_p = (list[i].firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude;
                    }
                }

                // Accepts the food if the tip is almost on it (under 20), or if it is within 150
                // of the tip and 200 of the head. Food 120 from the tip and 180 from the head is
                // taken; food 120 from the tip and 250 from the head is rejected.
                if (dis < 20 || (dis < 150 && dis_p < 200))
                {
                    module.AimFoods[index] = aim;
                    return aim;
                }

                // Clearing AimFoods when nothing qualifies keeps LegTryGetFood from chasing a
                // stale target.
                module.AimFoods[index] = null;
                return null;
            }

            module.AimFoods[index] = null;

            return null;
        }

        //获取视野内离向前方向最近的墙面
        public Vector2 getNearestTile(Player self)
        {
            //先判断所在房间是否为null
            if (self.room == null)
            {
                // Without a room there is nothing to probe. Vector2.zero serves both as the "no
                // wall" result and as the unset value of TubeLegCatchPos.
                return Vector2.zero;
            }

            //准备一个列表用来存放可以附着的墙面
            List<Vector2> list = new List<Vector2>();

            //这是我们想得到的最近的墙面的方向（如果没有输入就假设它在前方为self.firstChunk.vel）
            Vector2 wantedDir = new Vector2(self.input[0].x, self.input[0].y) * 60f;

            //当前视野内所有可以投射的方向（-1，0）~（1，0）的秒针范围内等间隔发出视线，步进15
            for (float x = -1f; x <= 1f; x += 0.5f)
            {
                // The two loops visit a 5 by 5 grid of directions with components -1, -0.5, 0, 0.5
                // and 1, giving 24 rays once the origin is skipped. Steps of 0.5 are exact in
                // float, so the x == 0 && y == 0 test does match.
                for (float y = -1f; y <= 1f; y += 0.5f)
                {
                    //如果是（0，0）就说明玩家对着头发射视线了，那样就什么都碰不到，就不能要这种方向，所以如果是（0，0）就略过
                    if (x == 0 && y == 0)
                    {
                        continue;
                    }

                    //遍历所有的步进值，这是为了获取更好的判断效果，可以探测到远处隔着的空气墙
                    for (int index = 1; index < 130; index += 5)
                    {
                        //如果当前探测到的格子是实体格的话，就存下这个视线方向，否则继续步进探测
                        if (self.room.GetTile((self.graphicsModule as PlayerGraphics).head.pos + self.firstChunk.vel + new Vector2(x, y) * index).IsSolid())
                        {
                            // Each ray samples at 1, 6, 11 ... 126 times its direction, measured
                            // from the head plus the current velocity, and stores the offset of
                            // the first solid tile. Diagonal rays therefore reach about 178 units.
                            list.Add(new Vector2(x, y) * index);
                            break;
                        }
                    }
                }
            }

            //如果一个可以承接触手的墙面都没有的话，返回Vector2.zero
            if (list.Count < 1)
            {
                return Vector2.zero;
            }

            //遍历所有存下来的墙面，进行比较
            int aim = 0;
            // Chooses the hit closest to wantedDir, the input direction scaled to 60. With no
            // input wantedDir is zero, so the shortest hit wins.
            for (int i = 1; i < list.Count; i++)
            {
                if ((list[i] - wantedDir).magnitude < (list[aim] - wantedDir).magnitude)
                {
                    aim = i;
                }
            }

            // Returns an absolute position by adding the chosen offset back onto the same
            // head-plus-velocity origin the rays started from.
            return (self.graphicsModule as PlayerGraphics).head.pos +
                self.firstChunk.vel +
                list[aim];
        }

        //随机得到一个墙面
        public Vector2 getRandomTile(Player self)
        {
            // Works like getNearestTile with a finer 0.2 direction step and rays out to 296, but
            // returns a random hit instead of the best one. It expects the player to be in a room.
            List<Vector2> list = new List<Vector2>();
            for (float x = -1f; x <= 1f; x += 0.2f)
            {
                for (float y = -1f; y <= 1f; y += 0.2f)
                {
                    if (x == 0 && y == 0)
                    {
                        continue;
                    }
                    for (int index = 1; index < 300; index += 5)
                    {
                        if (self.room.GetTile((self.graphicsModule as PlayerGraphics).head.pos + self.firstChunk.vel + new Vector2(x, y) * index).IsSolid())
                        {
                            list.Add(new Vector2(x, y) * index);
                            break;
                        }
                    }
                }
            }

            // No solid tile in range gives Vector2.zero, which callers treat as "no anchor".
            if (list.Count < 1)
            {
                return Vector2.zero;
            }

            // Random.Range with int arguments excludes the upper bound, so each stored hit has an
            // equal chance of being picked.
            return (self.graphicsModule as PlayerGraphics).head.pos +
                 self.firstChunk.vel +
                 list[Random.Range(0, list.Count)];
        }

        //获取玩家附近最近的攻击目标，如果没有返回null
        public PhysicalObject getCreatureinRoom(Player self, Room room, int index)
        {
            // Filters creatures within 300 of the head according to the SecondControlLevel option,
            // then returns the one nearest the tip of leg index. It clears HurtCreature[index]
            // only when nothing qualifies; callers store a found target themselves.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            if (room == null || self == null)
            {
                return null;
            }

            List<PhysicalObject> list = new List<PhysicalObject>();

            //不攻击
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("Wuwei")) 
            {
                // The Wuwei level turns off tentacle stabbing entirely.
                return null;
            }

            //自卫
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("self-possessed")) 
            {
                foreach (UpdatableAndDeletable upable in room.updateList)
                {
                    // Self-possessed accepts only non-player creatures that meet every condition:
                    // their AI has a friend tracker with no friend, their body size is at least 3,
                    // leg 0 is not holding them, they are not edible, and they still have meat
                    // left.
                    if (
                        upable is Creature &&
                        ((upable as Creature).firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude < 300 &&
                        !(upable is Player) &&
                        (upable as Creature).abstractCreature.abstractAI is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI.friendTracker is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI.friendTracker.friend is null &&
                        (upable as Creature).Template.bodySize >= 3 &&
                        module.CatchItemList[0] != upable && !(upable is IPlayerEdible
                        ) &&
                        (upable as Creature).State.meatLeft > 0)
                    {
                        list.Add((upable as Creature));
                    }
                }
            }

            //威慑
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("Deterred"))
            {
                // Deterred uses the same checks as self-possessed but drops the body size limit,
                // so small creatures qualify too.
                foreach (UpdatableAndDeletable upable in room.updateList)
                {
                    if (
                        upable is Creature &&
                        ((upable as Creature).firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude < 300 &&
                        !(upable is Player) &&
                        (upable as Creature).abstractCreature.abstractAI is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI.friendTracker is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI.friendTracker.friend is null &&
                        module.CatchItemList[0] != upable && !(upable is IPlayerEdible
                        ) &&
                        (upable as Creature).State.meatLeft > 0)
                    {
                        list.Add(upable as Creature);
                    }
                }
            }

            //限制
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("Restricted"))
            {
                // Restricted skips all AI checks: any non-player, non-edible creature in range
                // with meat left qualifies, including ones with a friend.
                foreach (UpdatableAndDeletable upable in room.updateList)
                {
                    if (
                        upable is Creature &&
                        ((upable as Creature).firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude < 300 &&
                        !(upable is Player) &&
                        module.CatchItemList[0] != upable && !(upable is IPlayerEdible
                        ) &&
                        (upable as Creature).State.meatLeft > 0)
                    {
                        list.Add(upable as Creature);
                    }
                }
            }

            //大屠杀
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("Massacred"))
            {
                // Massacred also admits other players; only the player itself is excluded.
                foreach (UpdatableAndDeletable upable in room.updateList)
                {
                    if (
                        upable is Creature &&
                        ((upable as Creature).firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude < 300 &&
                        upable != self &&
                        module.CatchItemList[0] != upable && !(upable is IPlayerEdible
                        ) &&
                        (upable as Creature).State.meatLeft > 0)
                    {
                        list.Add(upable as Creature);
                    }
                }
            }

            //同类相食
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("Internecined"))
            {
                // Internecined targets only other players.
                foreach (UpdatableAndDeletable upable in room.updateList)
                {
                    if (
                        upable is Creature &&
                        ((upable as Creature).firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude < 300 &&
                        upable is Player &&
                        upable != self &&
                        module.CatchItemList[0] != upable && !(upable is IPlayerEdible
                        ) &&
                        (upable as Creature).State.meatLeft > 0)
                    {
                        list.Add(upable as Creature);
                    }
                }
            }

            if (list.Count < 1)
            {
                module.HurtCreature[index] = null;
                return null;
            }

            //遍历所有存下来的生物，进行比较
            int aim = 0;
            // A linear scan for the creature nearest the leg tip; on a tie the earlier entry in
            // updateList order is kept.
            for (int i = 0; i < list.Count; i++)
            {
                if ((list[i].firstChunk.pos - module.PointList[index, module.LegLong - 1, 0]).magnitude < (list[aim].firstChunk.pos - module.PointList[index, module.LegLong - 1, 0]).magnitude)
                {
                    aim = i;
                }
            }

            return list[aim];
        }

        //获取玩家附近最近的手上拿有玩具枪准备攻击目标，如果没有返回null
        public Creature getAimToGun(Player self, Room room, int index)
        {
            // Uses the same option-driven filter as getCreatureinRoom, but with a 500 radius and a
            // check on dead in place of the meat and edibility checks, so edible prey can still be
            // shot. Used for aiming a held JokeRifle and for the noise trigger in Leg_Update.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            if (room == null || self == null)
            {
                return null;
            }

            List<Creature> list = new List<Creature>();

            //不攻击
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("unattacked"))
            {
                // The no-attack case here matches the label "unattacked". A value that matches
                // none of the labels leaves the list empty, and the method returns null.
                return null;
            }

            //自卫
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("self-possessed"))
            {
                foreach (UpdatableAndDeletable upable in room.updateList)
                {
                    if (
                        upable is Creature &&
                        ((upable as Creature).firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude < 500 &&
                        !(upable is Player) &&
                        (upable as Creature).abstractCreature.abstractAI is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI.friendTracker is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI.friendTracker.friend is null &&
                        (upable as Creature).Template.bodySize >= 3 &&
                        module.CatchItemList[0] != upable &&
                        !(upable as Creature).dead)
                    {
                        list.Add(upable as Creature);
                    }
                }
            }

            //威慑
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("Deterred"))
            {
                foreach (UpdatableAndDeletable upable in room.updateList)
                {
                    if (
                        upable is Creature &&
                        ((upable as Creature).firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude < 500 &&
                        !(upable is Player) &&
                        (upable as Creature).abstractCreature.abstractAI is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI.friendTracker is not null &&
                        (upable as Creature).abstractCreature.abstractAI.RealAI.friendTracker.friend is null &&
                        module.CatchItemList[0] != upable &&
                        !(upable as Creature).dead)
                    {
                        list.Add(upable as Creature);
                    }
                }
            }

            //限制
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("Restricted"))
            {
                foreach (UpdatableAndDeletable upable in room.updateList)
                {
                    if (
                        upable is Creature &&
                        ((upable as Creature).firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude < 500 &&
                        !(upable is Player) &&
                        module.CatchItemList[0] != upable &&
                        !(upable as Creature).dead)
                    {
                        list.Add(upable as Creature);
                    }
                }
            }

            //大屠杀
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("Massacred"))
            {
                foreach (UpdatableAndDeletable upable in room.updateList)
                {
                    if (
                        upable is Creature &&
                        ((upable as Creature).firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude < 500 &&
                        upable != self &&
                        module.CatchItemList[0] != upable &&
                        !(upable as Creature).dead)
                    {
                        list.Add(upable as Creature);
                    }
                }
            }

            //同类相食
            if (module.Plugin.SecondControlLevel == OptionInterface.Translate("Internecined"))
            {
                foreach (UpdatableAndDeletable upable in room.updateList)
                {
                    if (
                        upable is Creature &&
                        ((upable as Creature).firstChunk.pos - (self.graphicsModule as PlayerGraphics).head.pos).magnitude < 500 &&
                        upable is Player &&
                        upable != self &&
                        module.CatchItemList[0] != upable &&
                        !(upable as Creature).dead)
                    {
                        list.Add(upable as Creature);
                    }
                }
            }

            if (list.Count < 1)
            {
                module.HurtCreature[index] = null;
                return null;
            }

            //遍历所有存下来的生物，进行比较
            int aim = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if ((list[i].firstChunk.pos - module.PointList[index, module.LegLong - 1, 0]).magnitude < (list[aim].firstChunk.pos - module.PointList[index, module.LegLong - 1, 0]).magnitude)
                {
                    aim = i;
                }
            }

            return list[aim];
        }

        //玩家发出声音
        public void HeardNoise(Player self, Vector2 NoisePos)
        {
            // Spawns a ripple at the noise position, tinted with the color from Tryget3Color, and
            // a bubble aimed from the body toward that position; self.room must be non-null.
            self.room.AddObject(new PlayerRipple(self, NoisePos, Vector2.zero, Random.Range(0.5f, 1f), Mutant_Player.Mutant_DrawSprites.Tryget3Color(self)));
            self.room.AddObject(new PlayerBubble(self, (NoisePos - self.firstChunk.pos).normalized, Random.Range(1.5f, 2f), Random.value, 0));
        }

        //重置所有触手
        public void ResetLegs(Player self)
        {
            // Collapses all 100 legs onto the head with zero velocity, setting both current and
            // previous positions so no stale motion carries over, and drops any wall anchor. Items
            // held on the legs stay attached.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            for (int i = 0; i < 100; i++)
            {
                for (int index = 0; index < module.LegLong; index++)
                {
                    module.PointList[i, index, 0] = (self.graphicsModule as PlayerGraphics).head.pos;
                    module.PointList[i, index, 1] = (self.graphicsModule as PlayerGraphics).head.pos;
                    module.PointList[i, index, 2] = Vector2.zero;
                }
                ReleaseToWall(self, i);
            }
        }

        //直接控制触手的时候调用的函数
        public void Leg_Update(Player self)
        {
            if (self is null)
            {
                return;
            }
            // Runs one tentacle step in a fixed order. Leg_Stage_1 applies targets and forces
            // first, then held items are pulled or carried, and LegArm integrates and chains the
            // segments last, so its positions are where the next step starts.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            int Legnumber;

            // Same save-data lookup as in HeadAim; the count matters here only when ManyTentacles
            // is on.
            if (self.room != null && self.room.game.IsStorySession)
            {
                var miscWorldSaveData = self.room.game.GetStorySession.saveState.miscWorldSaveData;
                var slugBaseData = miscWorldSaveData.GetSlugBaseData();

                if (!slugBaseData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData mutantSaveData))
                {
                    if (mutantSaveData is null) { mutantSaveData = new MutantSaveData(); }
                    mutantSaveData.Legnumber = Plugin.initialLegnumber;
                    slugBaseData.Set("mutant" + self.playerState.playerNumber.ToString(), mutantSaveData);
                }

                Legnumber = mutantSaveData.Legnumber;
            }
            else
            {
                Legnumber = module.Legnumber;
            }

            Leg_Stage_1(self);

            //计算触手发声发声时间
            module.NoiseTimer -= Time.deltaTime;
            // NoiseTimer counts down in real seconds. Once it runs out, each call has a 2.5
            // percent chance to emit a noise toward leg 0's gun target, after which a new wait of
            // 0.5 to 1 second starts. getAimToGun is evaluated twice, so the noise goes to
            // whichever creature is nearest at the second call.
            if (module.NoiseTimer <= 0 && Random.value <= 0.025f && getAimToGun(self, self.room, 0) != null)
            {
                HeardNoise(self, getAimToGun(self, self.room, 0).firstChunk.pos);
                module.NoiseTimer = Random.Range(0.5f, 1f);
            }


            // Without ManyTentacles only legs 0 to 3 are handled here and in LegArm, whatever the
            // saved count; since the arrays hold 100 slots, the fixed 4 is always in range.
            int legnumberMax = 4;
            if (module.Plugin.ManyTentacles) legnumberMax = Legnumber;
            //循环所有触手
            for (int index = 0; index < legnumberMax; index++)
            {

            
                if (module.CatchItemList[index] != null)
                {
                    // Elastic_dis 200 with k 0.4 and f 0 acts as a slack rope: no pull within 200
                    // units, then 0.4 per unit beyond, so a distance of 250 gives 20. Adding it to
                    // the item and subtracting it from the player draws both toward each other.
                    Vector2 pull = getForce(module.CatchItemList[index].firstChunk.pos, self.firstChunk.pos, 200, 0.4f, 0, 0);

                    //如果抓取物是玩家的话
                    if (module.CatchItemList[index] is Player)
                    {
                        //双向拉拽
                        module.CatchItemList[index].firstChunk.vel += pull;
                        self.firstChunk.vel -= pull;
                        // For a grabbed player the tip is pinned to the body with zero velocity,
                        // so the rope force moves the body rather than snapping it onto the tip.
                        module.PointList[index, module.LegLong - 1, 0] = module.CatchItemList[index].firstChunk.pos;
                        module.PointList[index, module.LegLong - 1, 2] = Vector2.zero;
                    }
                    //如果抓取物是生物的话
                    else if (
                        
                        ((module.CatchItemList[index] is Creature) &&
                        !(module.CatchItemList[index] is IPlayerEdible)) ||
                        (module.CatchItemList[index] is Oracle)
                        )
                    {
                        //双向拉拽
                        module.CatchItemList[index].firstChunk.vel += pull;
                        self.firstChunk.vel -= pull;
                        // Non-edible creatures and Oracles are treated the same way: the tip
                        // follows them.
                        module.PointList[index, module.LegLong - 1, 0] = module.CatchItemList[index].firstChunk.pos;
                        module.PointList[index, module.LegLong - 1, 2] = Vector2.zero;
                    }
                    //其他物品跟随触手末端，弹药玩具枪会自动开火
                    else
                    {
                        // Other objects are placed on the tip and given its velocity, so they
                        // travel exactly with the tentacle.
                        module.CatchItemList[index].firstChunk.pos = module.PointList[index, module.LegLong - 1, 0];
                        module.CatchItemList[index].firstChunk.vel = module.PointList[index, module.LegLong - 1, 2];

                        if (module.CatchItemList[index] is JokeRifle && (module.Plugin.autogun))
                        {
                            JokeRifle gun = module.CatchItemList[index] as JokeRifle;

                            Creature HurtAim = getAimToGun(self, self.room, index);

                            // Fires only when a target exists, storage mode is off and ammo
                            // remains. The ammo count is lowered before Use is called, and
                            // gun.counter below 1 limits the rate of fire.
                            if (HurtAim != null && !module.isinStorageMode && gun.abstractRifle.currentAmmo()>0)
                            {
                                gun.aimDir = (HurtAim.firstChunk.pos - module.PointList[index, module.LegLong - 1, 0]).normalized;
                                if (gun.counter < 1)
                                {
                                    gun.abstractRifle.setCurrentAmmo(gun.abstractRifle.currentAmmo()-1);
                                    gun.Use(true);
                                }
                            }

                            //没有子弹而且物品栏有弹药则自动装弹
                            if(!(gun.abstractRifle.currentAmmo() > 0))
                            {
                                // An empty gun is reloaded from the first leg, in index order,
                                // that carries valid ammo. That item is released from its leg and
                                // destroyed, so one load uses up one held ammo object.
                                for (int ammoLeg = 0; ammoLeg < legnumberMax; ammoLeg++)
                                {
                                    PhysicalObject ammo = module.CatchItemList[ammoLeg];
                                    if (ammo != null && JokeRifle.IsValidAmmo(ammo))
                                    {
                                        gun.ReloadRifle(ammo);
                                        ReleaseToLeg(self, ammoLeg);
                                        ammo.Destroy();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //触手挥动
            LegArm(self);
        }

        //直接控制模式下，触手目标位置更新
        public void Leg_Stage_1(Player self)
        {
            int Legnumber;
            // Sets each leg's root and steers its tip for this step; it only adds to tip
            // velocities or pins positions, leaving integration to LegArm. Leg slots have fixed
            // roles: 0 feeds and carries, 1 also stabs, 2 anchors to walls in walking mode, 3
            // handles the spear and the broken-leg state, and 4 and up follow when ManyTentacles
            // is on.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            if (self.room != null && self.room.game.IsStorySession)
            {
                var miscWorldSaveData = self.room.game.GetStorySession.saveState.miscWorldSaveData;
                var slugBaseData = miscWorldSaveData.GetSlugBaseData();

                if (!slugBaseData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData mutantSaveData))
                {
                    if (mutantSaveData is null) { mutantSaveData = new MutantSaveData(); }
                    mutantSaveData.Legnumber = Plugin.initialLegnumber;
                    slugBaseData.Set("mutant" + self.playerState.playerNumber.ToString(), mutantSaveData);
                }

                Legnumber = mutantSaveData.Legnumber;
            }
            else
            {
                Legnumber = module.Legnumber;
            }


            //每个触手的头部位置
            Vector2 head = (self.graphicsModule as PlayerGraphics).head.pos;

            // Roots sit 7 units from the head. With ManyTentacles they spread over 240 degrees as
            // in HeadAim mode 0; otherwise the four legs sit at the fixed angles -60, 60, -120 and
            // 120. The old root position is copied to slot 1 before each move.
            if (module.Plugin.ManyTentacles)
            {
                for (int index = 0; index < Legnumber; index++)
                {
                        //如果上一帧触手断掉了就不更新坐标（让本体电池触手电池化）
                    if (index == 3 && module.legisbreak) continue;

                    if (Legnumber > 1)
                    {

                        module.PointList[index, 0, 1] = module.PointList[index, 0, 0];
                        module.PointList[index, 0, 0] = head + 7f * (Custom.DegToVec(-120f + index / (float)(Legnumber - 1) * 240f));
                    }
                    else
                    {

                        module.PointList[index, 0, 1] = module.PointList[index, 0, 0];
                        module.PointList[index, 0, 0] = head + 7f * (Custom.DegToVec(-120f));
                    }
                }
            }
            else
            {
                //触手0
                module.PointList[0, 0, 1] = module.PointList[0, 0, 0];
                module.PointList[0, 0, 0] = head + 7f * (Custom.DegToVec(-60f));

                //触手1
                module.PointList[1, 0, 1] = module.PointList[1, 0, 0];
                module.PointList[1, 0, 0] = head + 7f * (Custom.DegToVec(60f));

                //触手2
                module.PointList[2, 0, 1] = module.PointList[2, 0, 0];
                module.PointList[2, 0, 0] = head + 7f * (Custom.DegToVec(-120f));

                //如果上一帧触手断掉了就不更新坐标（让本体电池触手电池化）
                if (!module.legisbreak)
                {
                    //触手3
                    module.PointList[3, 0, 1] = module.PointList[3, 0, 0];
                    module.PointList[3, 0, 0] = head + 7f * (Custom.DegToVec(120f));
                }
            }

            //收纳模式直接重置
            if (module.isinStorageMode)
            {
                // With AllTentaclesStorage the body is drawn toward StoragePlayerPos and its
                // velocity is cut to 70 percent, holding it nearly still. The leg at choosingIndex
                // hovers at radius 50, and the rest fan out at radius 150 over 180 degrees.
                if (module.Plugin.AllTentaclesStorage)
                {
                    self.firstChunk.vel += getForce(self.firstChunk.pos, module.StoragePlayerPos, 10, 0.3f, 2, 2);
                    self.firstChunk.vel *= 0.7f;

                    for (int index = 0; index < Legnumber; index++)
                    {
                        if (index == module.choosingIndex)
                        {
                            Vector2 AimPos;

                            if (Legnumber > 1)
                            {
                                // With Legnumber 3 the legs sit at -90, 0 and 90 degrees.
                                AimPos = (self.graphicsModule as PlayerGraphics).head.pos + 50f * Custom.DegToVec(-90f + index / (float)(Legnumber - 1) * 180f);
                            }
                            else
                            {
                                AimPos = (self.graphicsModule as PlayerGraphics).head.pos + 50f * Custom.DegToVec(0f);
                            }

                            module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], AimPos, 50, 0.5f, 2, 2);
                            module.LegTopPos[index] = Vector2.zero;
                        }
                        else
                        {
                            Vector2 AimPos;

                            if (Legnumber > 1)
                            {
                                AimPos = (self.graphicsModule as PlayerGraphics).head.pos + 150f * Custom.DegToVec(-90f + index / (float)(Legnumber - 1) * 180f);
                            }
                            else
                            {
                                AimPos = (self.graphicsModule as PlayerGraphics).head.pos + 150f * Custom.DegToVec(0f);
                            }

                            module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], AimPos, 50, 0.5f, 2, 2);
                            module.LegTopPos[index] = Vector2.zero;
                        }
                    }
                }
                else
                {
                    // Storage mode without the AllTentaclesStorage option ends at once.
                    Mutant_Player.Mutant_Hook.CloseStorageMode(self);
                }
            }
            else
            {
                //假如有至少一条触手
                if (Legnumber >= 1)
                {
                    //获取是否有能食用的食物
                    if (getFoodinRoom(self, self.room, 0) != null && module.CatchItemList[0] == null)
                    {
                        // The getFoodinRoom call in the condition has already stored the chosen
                        // target in AimFoods[0], which LegTryGetFood then chases.
                        LegTryGetFood(self, 0);
                    }
                    else if (
                            module.CatchItemList[0] != null &&
                            module.CatchItemList[0] is IPlayerEdible &&
                            (module.CatchItemList[0] as IPlayerEdible).Edible
                            )

                    {
                        // A leg holding something edible brings it to the mouth. Anything else it
                        // holds, or having no food in reach, falls through to the default pose.
                        LegTryEatFood(self, 0);
                    }
                    else
                    {
                        LegDefaultmode(self, 0);
                    }

                }

                //第二条触手的行为,因为与生物战斗的模式不止一种，不能直接写在默认模式里面，要拆开
                if (Legnumber >= 2)
                {
                    //获取是否有能食用的食物
                    if (
                        getFoodinRoom(self, self.room, 1) != null && module.CatchItemList[1] == null)
                    {
                        LegTryGetFood(self, 1);
                    }
                    else if (
                        module.CatchItemList[1] != null &&
                        module.CatchItemList[1] is IPlayerEdible &&
                        (module.CatchItemList[1] as IPlayerEdible).Edible
                        )
                    {
                        LegTryEatFood(self, 1);
                    }

                    //如果可以攻击生物的话
                    else if (getCreatureinRoom(self, self.room, 1) != null && module.CatchItemList[1] == null)
                    {
                        // HurtCreature[1] is refreshed every step, so the leg switches to
                        // whichever qualifying creature is now nearest its tip, and the stab timer
                        // carries over across a switch.
                        module.HurtCreature[1] = getCreatureinRoom(self, self.room, 1);

                        //如果距离大于200 就靠近过去
                        if (((module.HurtCreature[1] as Creature).firstChunk.pos - head).magnitude > 200)
                        {
                            // A target more than 200 from the head is approached only up to a
                            // point 190 to 210 units along the line toward it, so the tip waits at
                            // the edge of its reach.
                            Vector2 AimPos = head + ((module.HurtCreature[1] as Creature).firstChunk.pos - head).normalized * UnityEngine.Random.Range(190, 210);
                            module.PointList[1, module.LegLong - 1, 2] += getForce(module.PointList[1, module.LegLong - 1, 0], AimPos, 100, 0.5f, 2, 1);
                        }
                        else
                        {
                            // Within 200 the tip is placed on the creature. The getForce call then
                            // sees zero distance and returns zero, so the tip's velocity is
                            // cleared.
                            module.PointList[1, module.LegLong - 1, 0] = (module.HurtCreature[1] as Creature).firstChunk.pos;
                            module.PointList[1, module.LegLong - 1, 2] = getForce(module.PointList[1, module.LegLong - 1, 0], (module.HurtCreature[1] as Creature).firstChunk.pos, 100, 0.5f, 2, 1);
                        }

                        //如果达到目标点附近的话，就开始脉冲攻击
                        if ((module.PointList[1, module.LegLong - 1, 0] - (module.HurtCreature[1] as Creature).firstChunk.pos).magnitude < 10)
                        {
                            // HurtLegTimer counts real seconds spent on the target. The jitter
                            // uses Unity's integer Random.Range, which gives -3 to 2, and its
                            // vertical part grows with the timer, so the shaking gets stronger the
                            // longer the stab lasts.
                            module.HurtLegTimer[1] += Time.deltaTime;
                            module.PointList[1, module.LegLong - 1, 2] += new Vector2(Random.Range(-3, 3), Random.Range(-3, 3) * module.HurtLegTimer[1] * 3);

                            //如果未死亡
                            Vector2 creatureDir = ((module.HurtCreature[1] as Creature).firstChunk.pos - self.firstChunk.pos).normalized;
                            //摩擦牵引
                            if (!(module.HurtCreature[1] as Creature).dead && module.Plugin.Traction)
                            {
                                // Traction pulls a living target toward a point 150 units from the
                                // player in the target's direction, holding it at about that
                                // range, and pushes the player back with half the force. The
                                // target's velocity is then damped by 10 percent.
                                Vector2 pull = getForce((module.HurtCreature[1] as Creature).firstChunk.pos, self.firstChunk.pos + 150 * creatureDir, 20, 0.03f, 3, 1);
                                (module.HurtCreature[1] as Creature).firstChunk.vel += pull;
                                self.firstChunk.vel -= pull * 0.5f;
                            }
                            (module.HurtCreature[1] as Creature).firstChunk.vel *= 0.9f;
                        }

                        //如果戳满时间
                        if (module.HurtLegTimer[1] > ((module.HurtCreature[1] as Creature).dead ? 0.5 : module.Plugin.fastkill? 1:3))
                        {
                            // The threshold is 0.5 seconds for a dead target, otherwise 1 with
                            // fastkill or 3 without. Reaching it plays a sound, resets the timer
                            // and applies one hit.
                            self.room.PlaySound(SoundID.Spear_Stick_In_Creature, module.PointList[1, module.LegLong - 1, 0]);
                            module.HurtLegTimer[1] = 0;

                            //如果是敌人就创建一个卵生虫蛋
                            if (module.HurtCreature[1] is Creature)
                            {
                                // The egg hue is the creature's shortcut color rotated halfway
                                // round the hue circle and wrapped into 0 to 1; for example, 0.8
                                // becomes 0.3.
                                Color color = (module.HurtCreature[1] as Creature).ShortCutColor();
                                Color.RGBToHSV(color, out float hue, out float saturation, out float value);
                                hue += 0.5f;
                                hue -= Mathf.Floor(hue);

                                // The egg is added to the abstract room at the creature's position
                                // and realized at once, so it appears in the current room.
                                var LayEgg = new EggBugEgg.AbstractBugEgg(self.room.world, null, (module.HurtCreature[1] as Creature).abstractCreature.pos, self.room.game.GetNewID(), hue);
                                self.room.abstractRoom.AddEntity(LayEgg);
                                LayEgg.RealizeInRoom();

                                //产生一个爆炸
                                self.room.AddObject(new Explosion(self.room, self, module.PointList[1, module.LegLong - 1, 0], 2, 10f, 4f, 0f, 0.25f, 0.25f, module.HurtCreature[1] as Creature, 0.7f, 160f, 1f));
                            
                                // Players lose one meat per hit and die at zero. Other creatures,
                                // which must have a HealthState, lose 0.1 health and one meat, and
                                // die when the meat runs out; a creature with 3 meat dies on the
                                // third hit.
                                if(module.HurtCreature[1] is Player)
                                {
                                    (module.HurtCreature[1] as Player).playerState.meatLeft--;
                                    if ((module.HurtCreature[1] as Player).State.meatLeft <= 0)
                                    {
                                        (module.HurtCreature[1] as Player).Die();
                                    }
                                }
                                else
                                {
                                    //造成伤害
                                    ((module.HurtCreature[1] as Creature).State as HealthState).health -= 0.1f;

                                    //复仇
                                    if (module.Plugin.generateshatred)
                                    {
                                        (module.HurtCreature[1] as Creature).killTag = self.abstractCreature;
                                    }

                                    //可以食用一次
                                    (module.HurtCreature[1] as Creature).State.meatLeft -= 1;
                                    if ((module.HurtCreature[1] as Creature).State.meatLeft <= 0)
                                    {
                                        (module.HurtCreature[1] as Creature).Die();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Leaving the stab branch resets the stab timer before falling back to the
                        // default pose. This happens when no target qualifies or the leg is
                        // holding something.
                        module.HurtLegTimer[1] = 0;
                        LegDefaultmode(self, 1);
                    }
                }

                //第3条触手
                if (Legnumber >= 3)
                {

                    //如果有能攀爬的墙
                    if (module.isinWalkingMode)
                    {

                        //先检查是不是手上有东西，有东西就放开（但不包括全收纳）
                        if (module.CatchItemList[2] != null)
                        {
                            // In walking mode leg 2 carries nothing. With AllTentaclesStorage a
                            // held item ends walking mode instead of being dropped.
                            if (module.Plugin.AllTentaclesStorage)
                            {
                                CloseWalkmode(self);
                            }
                            else
                            {
                                ReleaseToLeg(self, 2);
                            }
                        }

                        //将平台贴近目标墙面
                        if (module.TubeLegCatchPos[2] != Vector2.zero)
                        {
                            //当触手结转到墙面的时候
                            if ((module.PointList[2, module.LegLong - 1, 0] - module.TubeLegCatchPos[2]).magnitude < 10)
                            {
                                //** 我们假设每一条附着在墙面的触手都带着一根绳子（物理上的）
                                //** 这个绳子的长度到达一定力量的时候会拉扯到玩家

                                //先使得触手末端不动
                                module.PointList[2, module.LegLong - 1, 0] = module.TubeLegCatchPos[2];
                                // Once the tip reaches the anchor it is frozen there, and the body
                                // is tied to it by a slack rope: no pull within 130 units, then
                                // 0.2 per unit beyond, so a distance of 180 gives a velocity
                                // change of 10.
                                module.PointList[2, module.LegLong - 1, 2] = Vector2.zero;

                                //玩家受到触手的拉扯
                                self.firstChunk.vel += getForce(self.firstChunk.pos, module.TubeLegCatchPos[2], 130, 0.2f, 0, 0);

                            }
                            else
                            {
                                //给触手末端受力
                                module.PointList[2, module.LegLong - 1, 2] += getForce(module.PointList[2, module.LegLong - 1, 0], module.TubeLegCatchPos[2], 10f, 0.3f, 10, 1);
                                // The tip position is advanced here as well as in LegArm, so a tip
                                // still travelling to its anchor moves twice per step.
                                module.PointList[2, module.LegLong - 1, 0] += module.PointList[2, module.LegLong - 1, 2];

                                // If the tip strays more than 180 from the head before it lands, a
                                // new nearest wall is chosen as the anchor.
                                if ((module.PointList[2, module.LegLong - 1, 0]- (self.graphicsModule as PlayerGraphics).head.pos).magnitude>180)
                                {
                                    module.TubeLegCatchPos[2]=getNearestTile(self);
                                }
                            }
                        }
                        else
                        {
                            // StandTowall fills only an empty anchor. If getNearestTile finds no
                            // wall it returns zero, and the anchor stays unset.
                            StandTowall(self, 2, getNearestTile(self));
                        }

                        //深潜且远离附着点时解除附着
                        if (self.animation == Player.AnimationIndex.DeepSwim && (self.firstChunk.pos - module.TubeLegCatchPos[2]).magnitude >= 130)
                        {
                            // Deep swimming 130 or more from the anchor releases it; the next step
                            // then picks a new wall through StandTowall.
                            ReleaseToWall(self, 2);
                        }
                    }
                    else
                    {
                        //获取是否有能食用的食物
                        if (getFoodinRoom(self, self.room, 2) != null && module.CatchItemList[2] == null)
                        {
                            // Clearing AimFoods while the leg is anchored makes LegTryGetFood
                            // return at once, so an anchored leg does not chase food.
                            if (module.TubeLegCatchPos[2] != Vector2.zero && module.AimFoods[2] != null)
                            {
                                module.AimFoods[2] = null;
                            }
                            LegTryGetFood(self, 2);
                        }
                        else if (
                            module.CatchItemList[2] != null &&
                            module.CatchItemList[2] is IPlayerEdible &&
                            (module.CatchItemList[2] as IPlayerEdible).Edible
                            )
                        {
                            LegTryEatFood(self, 2);
                        }
                        else
                        {
                            LegDefaultmode(self, 2);
                        }
                    }
                }

                //第4条及以后的触手
                if (Legnumber >= 4)
                {
                    //如果本体触手已经断掉就让第4条行为不变,其余条代替第四条行为
                    if (module.legisbreak)
                    {
                        //如果隐眼没有击中生物则无事发生
                        if (module.ReviveCreature is null)
                        {
                            // With the leg broken and no creature recorded, the stuck timer stays
                            // at zero and leg 3 gets no steering this step.
                            module.StuckingTimer = 0;
                        }
                        //如果击中生物则开始震荡攻击
                        else
                        {
                            // StuckInCreature drags leg 3 into the creature and, in the end,
                            // removes a leg.
                            StuckInCreature(self, 3, module.ReviveCreature);
                        }
                    }

                    else if (module.ReviveSpear is not null)
                    {
                        //放开所有抓取物
                        if (module.CatchItemList[3] != null)
                        {
                            // While a revived spear is tracked, leg 3 drops whatever it carries
                            // and serves only the spear.
                            ReleaseToLeg(self, 3);
                        }

                        //假如是长矛的话，就认为是隐眼球的时候
                        module.StuckingTimer = 0;

                        //如果长矛和玩家在同一个房间
                        if (module.ReviveSpear.room == self.room)
                        {
                            //手上是否拿着长矛以外的东西
                            bool holdingOtherItem = false;
                            // Checks both hands for anything other than the spear; holding
                            // anything else blocks reeling the spear in.
                            for (int i = 0; i < 2; i++)
                            {
                                if (self.grasps[i] != null && self.grasps[i].grabbed != module.ReviveSpear)
                                {
                                    holdingOtherItem = true;
                                    break;
                                }
                            }

                            //如果长矛已经插在物体上
                            if ((module.ReviveSpear as Spear).stuckInObject is not null)
                            {
                                // A spear stuck in an object pins the tip to it, with a small
                                // random jitter in its velocity.
                                module.PointList[3, module.LegLong - 1, 0] = module.ReviveSpear.firstChunk.pos;
                                module.PointList[3, module.LegLong - 1, 2] = new Vector2(Random.Range(-3, 3), Random.Range(-3, 3));
                            }
                            //按下方向时把长矛收回触手
                            else if (!holdingOtherItem && self.input[0].y < 0 && (module.ReviveSpear as Spear).stuckInWall == null)
                            {
                                if ((module.ReviveSpear as Spear).stuckInObject is not null)
                                {
                                    (module.ReviveSpear as Spear).ChangeMode(Weapon.Mode.Free);
                                }
                                // Reeling in: the tip is pulled toward the head, and the spear,
                                // slowed to 30 percent of its speed, is placed on the tip, so it
                                // rides the tentacle back.
                                module.PointList[3, module.LegLong - 1, 2] += getForce(module.ReviveSpear.firstChunk.pos, head, 10, 0.1f, 0, 0);
                                module.ReviveSpear.firstChunk.vel *= 0.3f;
                                module.ReviveSpear.firstChunk.pos = module.PointList[3, module.LegLong - 1, 0];
                            }
                            //否则牵引长矛
                            else
                            {
                                // Otherwise the spear is drawn toward the head only from far off:
                                // no force within 100, a constant 1 between 100 and 200, and a 0.1
                                // spring beyond that. The tip follows the spear.
                                module.ReviveSpear.firstChunk.vel += getForce(module.ReviveSpear.firstChunk.pos, head, 200, 0.1f, 100, 1);
                                module.ReviveSpear.firstChunk.vel *= 0.99f;
                                module.PointList[3, module.LegLong - 1, 0] = module.ReviveSpear.firstChunk.pos;
                            }
                        }
                        else
                        {
                            // A spear that has left the player's room is dropped from tracking,
                            // which returns leg 3 to its normal behaviour on the next step.
                            module.ReviveSpear = null;
                        }
                    }
                    else
                    {
                        //获取是否有能食用的食物
                        if (getFoodinRoom(self, self.room, 3) != null && module.CatchItemList[3] == null)
                        {
                            LegTryGetFood(self, 3);
                        }
                        else if
                            (
                            module.CatchItemList[3] != null &&
                            module.CatchItemList[3] is IPlayerEdible &&
                            (module.CatchItemList[3] as IPlayerEdible).Edible
                            )
                        {
                            LegTryEatFood(self, 3);
                        }
                        else
                        {
                            LegDefaultmode(self, 3);
                        }
                    }

                    //如果触手数量大于4条
                    if (module.Plugin.ManyTentacles)
                    {
                        // Extra legs repeat the food, eating and stabbing logic of legs 0 and 1
                        // for each index; stabbing needs the AllTentaclesHurt option.
                        for (int index = 4; index < Legnumber; index++)
                        {
                            //如果有食物
                            if (getFoodinRoom(self, self.room, index) != null)
                            {
                                // As for leg 2, an anchored leg has its food target cleared and so
                                // does not chase it.
                                if (module.TubeLegCatchPos[index] != Vector2.zero && module.AimFoods[index] != null)
                                {
                                    module.AimFoods[index] = null;
                                }
                                LegTryGetFood(self, index);
                            }

                            //如果筛选器里面有食物且为真才能进食
                            else if
                            (
                            module.CatchItemList[index] != null &&
                            module.CatchItemList[index] is IPlayerEdible &&
                            (module.CatchItemList[index] as IPlayerEdible).Edible
                            )
                            {
                                LegTryEatFood(self, index);
                            }

                            //如果可以脉冲攻击生物的话
                            else if (module.Plugin.AllTentaclesHurt && getCreatureinRoom(self, self.room, index)!=null && module.CatchItemList[index]==null)
                            {
                                // The stabbing below follows leg 1's logic exactly, using this
                                // leg's HurtCreature and HurtLegTimer slots.
                                module.HurtCreature[index] = getCreatureinRoom(self, self.room, index);

                                //如果距离大于200 就靠近过去
                                if (((module.HurtCreature[index] as Creature).firstChunk.pos - head).magnitude > 200)
                                {
                                    Vector2 AimPos = head + ((module.HurtCreature[index] as Creature).firstChunk.pos - head).normalized * UnityEngine.Random.Range(190, 210);
                                    module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], AimPos, 100, 0.5f, 2, 1);
                                }
                                else
                                {
                                    module.PointList[index, module.LegLong - 1, 0] = (module.HurtCreature[index] as Creature).firstChunk.pos;
                                    module.PointList[index, module.LegLong - 1, 2] = getForce(module.PointList[index, module.LegLong - 1, 0], (module.HurtCreature[index] as Creature).firstChunk.pos, 100, 0.5f, 2, 1);
                                }

                                //如果达到目标点附近的话，就开始脉冲攻击
                                if ((module.PointList[index, module.LegLong - 1, 0] - (module.HurtCreature[index] as Creature).firstChunk.pos).magnitude < 10)
                                {
                                    module.HurtLegTimer[index] += Time.deltaTime;
                                    module.PointList[index, module.LegLong - 1, 2] += new Vector2(Random.Range(-3, 3), Random.Range(-3, 3)*module.HurtLegTimer[index]*3);

                                    //如果未死亡
                                    Vector2 creatureDir = ((module.HurtCreature[index] as Creature).firstChunk.pos - self.firstChunk.pos).normalized;
                                    //摩擦牵引
                                    if (!(module.HurtCreature[index] as Creature).dead && module.Plugin.Traction)
                                    {
                                        Vector2 pull = getForce((module.HurtCreature[index] as Creature).firstChunk.pos, self.firstChunk.pos + 150 * creatureDir, 20, 0.03f, 3, 1);
                                        (module.HurtCreature[index] as Creature).firstChunk.vel += pull;
                                        self.firstChunk.vel -= pull * 0.5f;
                                    }
                                    (module.HurtCreature[index] as Creature).firstChunk.vel *= 0.9f;
                                }

                                //如果戳满时间
                                if (module.HurtLegTimer[index] > ((module.HurtCreature[index] as Creature).dead ? 0.5 : module.Plugin.fastkill ? 1 : 3))
                                {
                                    self.room.PlaySound(SoundID.Spear_Stick_In_Creature, module.PointList[index, module.LegLong - 1, 0]);
                                    module.HurtLegTimer[index] = 0;

                                    //如果是敌人就创建一个卵生虫蛋
                                    if (module.HurtCreature[index] is Creature)
                                    {
                                        Color color = (module.HurtCreature[index] as Creature).ShortCutColor();
                                        Color.RGBToHSV(color, out float hue, out float saturation, out float value);
                                        hue += 0.5f;
                                        hue -= Mathf.Floor(hue);

                                        var LayEgg = new EggBugEgg.AbstractBugEgg(self.room.world, null, (module.HurtCreature[index] as Creature).abstractCreature.pos, self.room.game.GetNewID(), hue);
                                        self.room.abstractRoom.AddEntity(LayEgg);
                                        LayEgg.RealizeInRoom();

                                        //产生一个爆炸
                                        self.room.AddObject(new Explosion(self.room, self, module.PointList[index, module.LegLong - 1, 0], 2, 10f, 4f, 0f, 0.25f, 0.25f, module.HurtCreature[index] as Creature, 0.7f, 160f, 1f));

                                        if (module.HurtCreature[index] is Player)
                                        {
                                            (module.HurtCreature[index] as Player).playerState.meatLeft--;
                                            if ((module.HurtCreature[index] as Player).State.meatLeft <= 0)
                                            {
                                                (module.HurtCreature[index] as Player).Die();
                                            }
                                        }
                                        else
                                        {
                                            //造成伤害
                                            ((module.HurtCreature[index] as Creature).State as HealthState).health -= 0.1f;

                                            //复仇
                                            if (module.Plugin.generateshatred)
                                            {
                                                (module.HurtCreature[index] as Creature).killTag = self.abstractCreature;
                                            }

                                            //可以食用一次
                                            (module.HurtCreature[index] as Creature).State.meatLeft -= 1;
                                            if ((module.HurtCreature[index] as Creature).State.meatLeft <= 0)
                                            {
                                                (module.HurtCreature[index] as Creature).Die();
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Legs with nothing else to do take the default pose for their
                                // current legmode.
                                LegDefaultmode(self, index);
                            }
                        }
                    }
                }
            }

            //针对抓到生物后控制生物动向的模式
            var grabbingFlag = module.CatchItemList[0] != null && (module.CatchItemList[0] is Creature || module.CatchItemList[0] is Oracle);
            {
                // grabbingFlag is true when leg 0 carries a creature or an Oracle. Climbing
                // control applies only in walking mode with leg 2's tip within 10 of its anchor,
                // and it resets the lift timer, so holding up while climbing never lifts the
                // grabbed creature.
                if (module.isinWalkingMode && (module.PointList[2, module.LegLong - 1, 0] - module.TubeLegCatchPos[2]).magnitude < 10)
                {
                    module.ControlTimer = 0;
                    // In zero gravity each held direction adds 1 to the velocity on its axis, but
                    // only while the speed that way is below 5.
                    if (self.gravity == 0)
                    {
                        if (self.input[0].y > 0)
                        {
                            if (self.firstChunk.vel.y < 5) self.firstChunk.vel.y += 1;
                        }
                        if (self.input[0].y < 0)
                        {
                            if (self.firstChunk.vel.y > -5) self.firstChunk.vel.y -= 1;
                        }
                        if (self.input[0].x > 0)
                        {
                            if (self.firstChunk.vel.x < 5) self.firstChunk.vel.x += 1;
                        }
                        if (self.input[0].x < 0)
                        {
                            if (self.firstChunk.vel.x > -5) self.firstChunk.vel.x -= 1;
                        }
                    }
                    else
                    {
                        // With gravity, the rope boost is skipped while the player is already
                        // climbing a pole, a wall or a corridor.
                        if (
                           self.bodyMode != Player.BodyModeIndex.ClimbingOnBeam &&
                           self.bodyMode != Player.BodyModeIndex.WallClimb &&
                           self.bodyMode != Player.BodyModeIndex.CorridorClimb
                           )
                        {
                            if (self.input[0].y > 0)
                            {
                                // Holding up damps vertical speed to 40 percent and adds 8, so
                                // repeated steps approach about 13.3 (v = 0.4v + 8) before gravity
                                // acts. With no horizontal input, horizontal speed is damped as
                                // well.
                                self.firstChunk.vel.y *= 0.4f;
                                self.firstChunk.vel.y += 8f;

                                if (self.input[0].x == 0)
                                {
                                    self.firstChunk.vel.x *= 0.4f;
                                }

                                //这个是为了让玩家操控的生物的运动更加顺畅
                                if (grabbingFlag)
                                {
                                    // A creature carried by leg 0 gets the same lift, so it keeps
                                    // pace with the player.
                                    module.CatchItemList[0].firstChunk.vel.y *= 0.4f;
                                    module.CatchItemList[0].firstChunk.vel.y += 8f;

                                    if (self.input[0].x == 0)
                                    {
                                        module.CatchItemList[0].firstChunk.vel.x *= 0.4f;
                                    }
                                }
                            }
                            else if (self.input[0].y < 0)
                            {
                                self.firstChunk.vel.y -= 5f;
                            }

                            if (self.input[0].x != 0)
                            {
                                // OldTentacleclimbing scales horizontal speed by 1.1 per step,
                                // which compounds while the input is held; otherwise a fixed 1 is
                                // added in the input direction.
                                if (module.Plugin.OldTentacleclimbing)
                                {
                                    self.firstChunk.vel.x *= 1.1f;
                                }
                                else
                                {
                                    self.firstChunk.vel.x += 1 * self.input[0].x;
                                }

                                //这个是为了让玩家操控的生物的运动更加顺畅
                                if (grabbingFlag)
                                {
                                    // The carried creature is pushed 2 per step sideways, but only
                                    // while its horizontal speed is under 50.
                                    if (Mathf.Abs(module.CatchItemList[0].firstChunk.vel.x) < 50)
                                        module.CatchItemList[0].firstChunk.vel.x += 2 * self.input[0].x;
                                }

                            }
                        }
                    }
                }
                else
                {
                    //如果抓生物了定时操控生物
                    if (grabbingFlag)
                    {
                        // ControlTimer counts real seconds of holding straight up, and any other
                        // input resets it. After one second the grabbed creature is lifted or
                        // shaken, depending on body mode.
                        if (self.input[0].y > 0 && self.input[0].x == 0)
                        {
                            module.ControlTimer += Time.deltaTime;
                        }
                        else module.ControlTimer = 0f;

                        if (module.ControlTimer >= 1f)
                        {
                            //如果是站着的模式，就把生物举起来
                            if (self.bodyMode == Player.BodyModeIndex.Stand)
                            {
                                // 给触手和生物一个向上的力
                                if (module.CatchItemList[0] != null && (module.CatchItemList[0] is Creature || module.CatchItemList[0] is Oracle))
                                {
                                    for (int i = 0; i < module.LegLong; i++)
                                    {
                                        // Subtracting gravity times down times 1.4 gives every
                                        // segment of leg 0 an upward push twice the 0.7-scaled
                                        // gravity LegArm applies, so the leg rises along with the
                                        // creature.
                                        module.PointList[0, i, 2] -= (self.graphicsModule as PlayerGraphics).owner.gravity * Vector2.down * 1.4f;
                                    }
                                    module.CatchItemList[0].firstChunk.vel.y += 1.5f;
                                }
                            }
                            //如果是行走的话,会随机乱动
                            else if (
                                self.bodyMode != Player.BodyModeIndex.Crawl &&
                                self.bodyMode != Player.BodyModeIndex.Swimming)
                            {
                                for (int i = 0; i < module.LegLong; i++)
                                {
                                    // Integer Random.Range(-2, 2) gives -2 to 1, so the segments
                                    // jerk sideways a little each step.
                                    module.PointList[0, i, 2] += Vector2.left * UnityEngine.Random.Range(-2, 2);
                                }
                                // With k 0 the pull is a constant 2 whenever the two bodies are
                                // more than 10 apart, drawing creature and player together.
                                module.CatchItemList[0].firstChunk.vel += getForce(module.CatchItemList[0].firstChunk.pos, self.firstChunk.pos, 50, 0, 10, 2);
                                self.firstChunk.vel += getForce(self.firstChunk.pos, module.CatchItemList[0].firstChunk.pos, 50, 0, 10, 2);
                            }
                        }
                    }
                }
            }
        }

        //默认触手抓取模式，index为触手索引
        public void LegDefaultmode(Player self, int index)
        {
            // Chooses a holding pose from what the leg carries, then applies the force for
            // legmode[index]. When the leg is empty, legmode keeps whatever value it already had,
            // which is 0 after construction.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            //如果手上抓有生物的话，就要切换如何抓取的方式
            if (module.CatchItemList[index] != null)
            {
                // Later checks override earlier ones. Leg 0 with up held and a non-creature item
                // takes mode 1, unless AllTentaclesStorage is on. Otherwise a JokeRifle with
                // autogun takes 6, a creature or Oracle outside storage takes 5, and anything else
                // takes 0.
                module.legmode[index] = 0;

                //抓取生物后，将生物指向身前
                if ((module.CatchItemList[index] is Creature || module.CatchItemList[index] is Oracle) && !module.isinStorageMode)
                {
                    module.legmode[index] = 5;
                }
                
                //如果是拿着弹药玩具枪的情况
                if ((module.CatchItemList[index] is JokeRifle) && (module.Plugin.autogun))
                {
                    module.legmode[index] = 6;
                }

                //抬起腿，搬运目标下落
                if (index == 0 && self.input[0].y > 0 && !(module.CatchItemList[index] is Creature) && !(module.CatchItemList[index] is Oracle) && !module.Plugin.AllTentaclesStorage)
                {
                    module.legmode[index] = 1;
                }
            }

            switch (module.legmode[index])
            {

                //0为两条触手在玩家头部上方摇晃的模式
                //1为卷起一个腿拨摇食物的模式
                //2为两条触手在玩家头摇晃的模式
                //3为玩家撞墙的时候，触手来提升速度
                //4为通过触手爬墙的模式
                //5为将目标固定在身体前方的模式
                //6为抓取弹药玩具枪的模式

                case 0:

                    // Cases 0, 1, 2 and 6 all steer the tip with the same spring (elastic 50, k
                    // 0.5, stop 2, f 2) toward a HeadAim point, and clear LegTopPos.
                    module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], HeadAim(self, index, 0), 50, 0.5f, 2, 2);

                    module.LegTopPos[index] = Vector2.zero;
                    break;

                case 1:

                    module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], HeadAim(self, index, 1), 50, 0.5f, 2, 2);

                    // Modes 1 and 2 also steer the second-to-last segment, passing index + 100 so
                    // HeadAim returns that segment's target.
                    module.PointList[index, module.LegLong - 2, 2] += getForce(module.PointList[index, module.LegLong - 2, 0], HeadAim(self, index + 100, 1), 50, 0.5f, 2, 2);

                    module.LegTopPos[index] = Vector2.zero;


                    break;

                case 2:

                    module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], HeadAim(self, index, 2), 50, 0.5f, 2, 2);

                    module.PointList[index, module.LegLong - 2, 2] += getForce(module.PointList[index, module.LegLong - 2, 0], HeadAim(self, index + 100, 2), 50, 0.5f, 2, 2);

                    module.LegTopPos[index] = Vector2.zero;
                    break;

                case 3:

                    // Whenever LegTopPos is not zero it is replaced by a random point around the
                    // head, then jittered by up to 20 per axis. The weak spring (k 0.01) is scaled
                    // by 1 minus Hypothermia, so a fully chilled player gets no push.
                    if (module.LegTopPos[index] != Vector2.zero)
                    {
                        module.LegTopPos[index] = (self.graphicsModule as PlayerGraphics).head.pos + new Vector2(Random.Range(300, -300), Random.Range(300, -100));
                    }

                    module.LegTopPos[index] += new Vector2(Random.Range(20, -20), Random.Range(20, -20));


                    module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], module.LegTopPos[index], 30, 0.01f, 5, 5) * (1 - self.Hypothermia);

                    break;

                case 4:

                    // Mode 4 needs an anchor within 100 of the body. Failing that it picks a
                    // random solid tile, which may be zero when none is found.
                    if (module.TubeLegCatchPos[index] == Vector2.zero || (module.TubeLegCatchPos[index] - self.firstChunk.pos).magnitude >= 100)
                    {
                        module.TubeLegCatchPos[index] = getRandomTile(self);
                    }
                    else
                    {
                        module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], module.TubeLegCatchPos[index], 30, 0.5f, 5, 3);

                        //持续向上注入的力
                        for (int i = 0; i < module.LegLong; i++)
                        {
                            // While anchored, every segment gets an upward 1 added to its velocity
                            // each step.
                            module.PointList[index, i, 2].y += 1;
                        }
                    }

                    module.LegTopPos[index] = Vector2.zero;

                    break;

                case 5:

                    // Mode 5 applies no force here, because Leg_Update pins the tip to the held
                    // creature instead.
                    break;

                case 6:

                    module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], HeadAim(self, index, 3), 50, 0.5f, 2, 2);

                    module.LegTopPos[index] = Vector2.zero;

                    break;
            }
        }

        //让触手和上一节的触手靠拢
        public void LegArm(Player self)
        {
            // Integrates segments 1 onward of each leg and ties each one to the one before by a
            // two-way spring. Segment 0 is not moved here, since Leg_Stage_1 places it at the
            // root, but it does pick up velocity from segment 1.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            int Legnumber;

            // Same save-data lookup as in HeadAim, used only for the ManyTentacles limit.
            if (self.room != null && self.room.game.IsStorySession)
            {
                var miscWorldSaveData = self.room.game.GetStorySession.saveState.miscWorldSaveData;
                var slugBaseData = miscWorldSaveData.GetSlugBaseData();

                if (!slugBaseData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData mutantSaveData))
                {
                    if (mutantSaveData is null) { mutantSaveData = new MutantSaveData(); }
                    mutantSaveData.Legnumber = Plugin.initialLegnumber;
                    slugBaseData.Set("mutant" + self.playerState.playerNumber.ToString(), mutantSaveData);
                }

                Legnumber = mutantSaveData.Legnumber;
            }
            else
            {
                Legnumber = module.Legnumber;
            }

            int legnumberMax=4;
            if (module.Plugin.ManyTentacles) legnumberMax=Legnumber;

            // Needs a PlayerGraphics with an owner, since gravity is read from it; without one, no
            // segment moves this step.
            if (self.graphicsModule != null && (self.graphicsModule) is PlayerGraphics && (self.graphicsModule as PlayerGraphics).owner is not null)
            {
                for (int leg = 0; leg < legnumberMax; leg++)
                {
                    for (int segment = 1; segment < module.LegLong; segment++)
                    {
                        // The previous position is saved before the velocity is applied.
                        module.PointList[leg, segment, 1] = module.PointList[leg, segment, 0];
                        module.PointList[leg, segment, 0] += module.PointList[leg, segment, 2];

                        // The link spring (elastic 10, k 0.7, stop 2, f 1) pulls neighbours
                        // together symmetrically. At 14 apart each gets (14 - 10) * 0.7 + 1 = 3.8
                        // toward the other; at 5 apart, just 1; under 2, nothing.
                        module.PointList[leg, segment, 2] += getForce(module.PointList[leg, segment, 0], module.PointList[leg, segment - 1, 0], 10f, 0.7f, 2, 1f);
                        module.PointList[leg, segment - 1, 2] += getForce(module.PointList[leg, segment - 1, 0], module.PointList[leg, segment, 0], 10f, 0.7f, 2, 1f);
                        module.PointList[leg, segment, 2] += (self.graphicsModule as PlayerGraphics).owner.gravity * Vector2.down * 0.7f;

                        // Velocity keeps 80 percent each step, which damps the oscillation the
                        // springs cause.
                        module.PointList[leg, segment, 2] *= 0.8f;
                    }
                }
            }
        }

        //触手抓取食物模式
        public void LegTryGetFood(Player self, int index)
        {
            // Steers the tip at AimFoods[index] and grabs the food on contact; the target must
            // already have been stored by getFoodinRoom.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);


            //第二条触手附着在墙面时不去抓食物
            if (index == 1 && module.TubeLegCatchPos[index] != Vector2.zero)
            {
                return;
            }
            if (module.AimFoods[index] == null)
            {
                return;
            }

            //触手接近目标
            module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], module.AimFoods[index].firstChunk.pos, 100, 0.6f, 5, 3);

            //如果达到目标点附近的话，给出抓取的状态量
            if ((module.PointList[index, module.LegLong - 1, 0] - module.AimFoods[index].firstChunk.pos).magnitude < 10)
            {
                // The approach spring (elastic 100, k 0.6, f 3) gives a constant 3 within 100 and
                // a steep pull beyond. The grab happens once the tip is within 10; AddItemToLeg
                // ignores an item already held elsewhere, though the grab sound still plays.
                AddItemToLeg(self, module.AimFoods[index], index);

                self.room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Grab_Creature, module.PointList[index, module.LegLong - 1, 0]);
            }
        }

        //触手尝试进食模式
        public void LegTryEatFood(Player self, int index)
        {
            // A living edible creature is killed at once, tagged with the player as killer when
            // generateshatred is on. The tip then draws the item toward the head with a constant 3
            // (elastic 1000), and it is eaten once within 30 of the head.
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            if (module.CatchItemList[index] is IPlayerEdible && (module.CatchItemList[index] as IPlayerEdible).Edible == true)
            {
                if(module.CatchItemList[index] is Creature && !(module.CatchItemList[index] as Creature).dead)
                {
                    //复仇
                    if (module.Plugin.generateshatred)
                    {
                        (module.CatchItemList[index] as Creature).killTag = self.abstractCreature;
                    }
                    (module.CatchItemList[index] as Creature).Die();
                }

                module.PointList[index, module.LegLong - 1, 2] += getForce(module.PointList[index, module.LegLong - 1, 0], (self.graphicsModule as PlayerGraphics).head.pos, 1000, 0.5f, 5f, 3);

                if (((self.graphicsModule as PlayerGraphics).head.pos - module.PointList[index, module.LegLong - 1, 0]).magnitude < 30)
                {
                    self.room.PlaySound(SoundID.Slugcat_Eat_Meat_A, module.PointList[index, module.LegLong - 1, 0]);
                    EatToLeg(self, index);
                }
            }
        }

        //进入行走模式
        public void IntoClimbmode(Player self)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            int Legnumber;

            // Same save-data lookup as in HeadAim.
            if (self.room != null && self.room.game.IsStorySession)
            {
                var miscWorldSaveData = self.room.game.GetStorySession.saveState.miscWorldSaveData;
                var slugBaseData = miscWorldSaveData.GetSlugBaseData();

                if (!slugBaseData.TryGet("mutant" + self.playerState.playerNumber.ToString(), out MutantSaveData mutantSaveData))
                {
                    if (mutantSaveData is null) { mutantSaveData = new MutantSaveData(); }
                    mutantSaveData.Legnumber = Plugin.initialLegnumber;
                    slugBaseData.Set("mutant" + self.playerState.playerNumber.ToString(), mutantSaveData);
                }

                Legnumber = mutantSaveData.Legnumber;
            }
            else
            {
                Legnumber = module.Legnumber;
            }

            //如果触手数量不少于3并且当前视野内存在墙面的时候才能开启
            if (Legnumber >= 3 && getNearestTile(self) != Vector2.zero)
            {
                // Walking mode needs leg 2, hence at least 3 legs, and a wall in view. The body
                // position is recorded in Stage2_TubePos, which CloseWalkmode clears.
                module.isinWalkingMode = true;
                module.Stage2_TubePos = self.firstChunk.pos;
            }
            else
            {
                module.isinWalkingMode = false;
            }
        }

        //关闭行走模式
        public void CloseWalkmode(Player self)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            // Turns off walking mode and clears the wall anchors of legs 0 to 3 only; anchors on
            // higher legs stay set.
            module.isinWalkingMode = false;
            ReleaseToWall(self, 0);
            ReleaseToWall(self, 1);
            ReleaseToWall(self, 2);
            ReleaseToWall(self, 3);
            module.Stage2_TubePos = Vector2.zero;
        }

        //平台与墙面固定
        public void StandTowall(Player self, int index, Vector2 Aimpos)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            // Fills only an empty anchor, so an existing anchor is never moved by this call. A
            // zero Aimpos leaves the anchor effectively unset, yet the grab sound still plays.
            if (module.TubeLegCatchPos[index] == Vector2.zero)
            {
                module.TubeLegCatchPos[index] = Aimpos;
                self.room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Grab_Terrain, module.PointList[index, module.LegLong - 1, 0]);
            }
        }

        //解除所有貼壁
        public void ReleaseToWall(Player self, int index)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            // Does nothing for a leg with no anchor. Otherwise it clears the anchor, playing the
            // release sound only when the player is in a room.
            if (module.TubeLegCatchPos[index] != Vector2.zero)
            {
                if (self.room != null)
                {
                    self.room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Release_Creature, module.PointList[index, module.LegLong - 1, 0]);
                }
                
                module.TubeLegCatchPos[index] = Vector2.zero;
            }
        }

        //添加抓取物品到指定索引的触手
        public void AddItemToLeg(Player self, PhysicalObject physicalObject, int index)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            //已经抓取的物品不重复抓
            if (module.CatchItemList[index] != null || (module.CatchItemList.Contains(physicalObject) && physicalObject is not null))
                return;

            module.CatchItemList[index] = physicalObject;
            // The original collision layer is saved before any change so that ReleaseToLeg can
            // restore it. Non-creature items move to layer 2 while carried; creatures keep their
            // layer. The AbstractObjectOnLeg stick ties the two abstract objects together until
            // release.
            module.physicalObjectOriginalCollisionLayers[index] = module.CatchItemList[index].collisionLayer;
            
            //备份并取消碰撞检测
            if (!(module.CatchItemList[index] is Creature) && !(module.CatchItemList[index] is Centipede))
                module.CatchItemList[index].ChangeCollisionLayer(2);

            //生成一个连接，把物品固定在触手上
            module.abstractSticks_OnLeg[index] = new AbstractObjectOnLeg(self.abstractPhysicalObject, physicalObject.abstractPhysicalObject);
        }

        //从指定索引的触手上释放物品
        public void ReleaseToLeg(Player self, int index)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            //如果玩家的身体不存在或者释放的时候已经死亡则不产生音效
            if (self.room != null && !self.dead)
            {
                // Can be called on an empty leg: it clears the slot and any stick, and restores a
                // collision layer only when an item was held. The release sound plays whether or
                // not anything was held.
                self.room.PlaySound(SoundID.Daddy_And_Bro_Tentacle_Release_Creature, module.PointList[index, module.LegLong - 1, 0]);
            }

            //释放
            if (module.CatchItemList[index] != null)
            {
                // Restores the layer saved by AddItemToLeg, then zeroes the saved value.
                module.CatchItemList[index].ChangeCollisionLayer(module.physicalObjectOriginalCollisionLayers[index]);
                module.physicalObjectOriginalCollisionLayers[index] = 0;
            }
            
            module.CatchItemList[index] = null;

            //解除连接
            if (module.abstractSticks_OnLeg[index] != null)
            {
                // Deactivating the stick removes the abstract link between player and item,
                // matching the one made in AddItemToLeg.
                module.abstractSticks_OnLeg[index].Deactivate();
                module.abstractSticks_OnLeg[index] = null;
            }
        }

        //释放全体触手的抓取物
        public void ReleaseAllLegs(Player self)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            // Walks all 100 slots, not just the current leg count, so items on legs above the
            // count are dropped too.
            for (int i = 0; i < 100; i++)
            {
                if (module.CatchItemList[i] != null) ReleaseToLeg(self, i);
            }
        }

        //将触手抓取的物品塞回手上
        public void GetItemToLeg(Player self, int index)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            //如果触手抓取了物品
            if (module.CatchItemList[index] != null)
            {

                //放到手上，一次只能一个物件
                for (int i = 0; i < 2; i++)
                {
                    // Puts the leg's item into the first free hand. If both hands are full, the
                    // item is released from the leg anyway and falls loose. ReleaseToLeg runs
                    // after the grab, so the item's original collision layer is back in place
                    // while it is in hand.
                    if (self.grasps[i] == null)
                    {
                        self.SlugcatGrab(module.CatchItemList[index], i);
                        break;
                    }
                }
                ReleaseToLeg(self, index);
            }
        }

        //触手直接喂食
        public void EatToLeg(Player self, int index)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            // Grants the item's FoodPoints, applies effects for certain item types, destroys the
            // item and finally clears the leg slot, stick and collision layer through
            // ReleaseToLeg.
            if (module.CatchItemList[index] != null && module.CatchItemList[index] is IPlayerEdible &&
            (module.CatchItemList[index] as IPlayerEdible).Edible == true)
            {

                //获得食物
                self.AddFood((module.CatchItemList[index] as IPlayerEdible).FoodPoints);

                //吃下业力花时加固业力
                if (module.CatchItemList[index] is KarmaFlower)
                {
                    // In story sessions, a KarmaFlower reinforces karma if it is not already
                    // reinforced. This starts the karma meter animation on the camera that follows
                    // this player; with co-op available, cameras checked before that one get the
                    // animation too.
                    if (self.room.game.session is StoryGameSession && !(self.room.game.session as StoryGameSession).saveState.deathPersistentSaveData.reinforcedKarma)
                    {
                        (self.room.game.session as StoryGameSession).saveState.deathPersistentSaveData.reinforcedKarma = true;

                        for (int i = 0; i < self.room.game.cameras.Length; i++)
                        {
                            if (self.room.game.cameras[i].followAbstractCreature == self.abstractCreature)
                            {
                                self.room.game.cameras[i].hud.karmaMeter.reinforceAnimation = 0;
                                break;
                            }
                            else if (ModManager.CoopAvailable)
                            {
                                self.room.game.cameras[i].hud.karmaMeter.reinforceAnimation = 0;
                            }
                        }
                    }
                }

                //毒蘑菇的眩晕
                if (module.CatchItemList[index] is Mushroom)
                {
                    // A Mushroom adds two quarter pips on top of its FoodPoints and stuns the
                    // player.
                    self.AddQuarterFood();
                    self.AddQuarterFood();
                    self.Stun(50);
                }

                //吞吃后的附属效果
                if (module.CatchItemList[index] is OracleSwarmer)
                {
                    // An OracleSwarmer makes the player glow.
                    self.glowing = true;
                }

                //烧掉被吃掉的物品
                module.CatchItemList[index].Destroy();

                //释放
                ReleaseToLeg(self, index);
            }
        }
        #endregion

        #region 董り付き判定

        //静止判定
        public class AbstractObjectOnLeg : AbstractPhysicalObject.AbstractObjectStick
        {
            /// <summary>
            /// Adds no members to AbstractObjectStick; it gives leg holds their own stick type,
            /// created in AddItemToLeg and deactivated in ReleaseToLeg.
            /// </summary>
            public AbstractObjectOnLeg(AbstractPhysicalObject player, AbstractPhysicalObject item) : base(player, item)
            {
            }
        }

        //隐眼球弄出不来了的情况
        public void StuckInCreature(Player self, int index, Creature creature)
        {
            PlayerModuleManager.PlayerModules.TryGetValue(self, out var module);

            // Drags leg index into creature over 10 seconds of StuckingTimer, then removes one leg
            // through ReduceLeg and clears the revive state.
            module.StuckingTimer += Time.deltaTime;

            //触手根部
            module.PointList[index, 0, 1] = module.PointList[index, 0, 0];
            // The root is integrated here, with gravity and 70 percent damping, because
            // Leg_Stage_1 skips leg 3's root while legisbreak is set and LegArm never moves
            // segment 0.
            module.PointList[index, 0, 0] += module.PointList[index, 0, 2];
            module.PointList[index, 0, 2] += (self.graphicsModule as PlayerGraphics).owner.gravity * Vector2.down * 0.7f;
            module.PointList[index, 0, 2] *= 0.7f;

            //触手逐节被拉向生物
            for (int i = 1; i < module.LegLong; i++)
            {
                // Segments below 10 minus the timer hang free with an upward push; the rest are
                // pinned to the creature and drag the segment before them. At time 0 segments 10
                // and up are pinned, and at 4 seconds segments 6 and up, so the pinned stretch
                // creeps toward the root.
                if (i < 10f - module.StuckingTimer)
                {
                    module.PointList[index, i, 2] += (self.graphicsModule as PlayerGraphics).owner.gravity * Vector2.down * -1.4f;

                    module.PointList[index, i, 2] *= 0.7f;
                }
                else
                {
                    module.PointList[index, i, 0] = creature.firstChunk.pos;
                    module.PointList[index, i - 1, 2] += getForce(module.PointList[index, i - 1, 0], module.PointList[index, i, 0], 20f, 0.7f, 6, .5f);
                }
                // A sine wobble at 50 radians per second, offset per segment, makes the leg
                // writhe.
                module.PointList[index, i, 2] += new Vector2(3 , 0) * Mathf.Sin(module.StuckingTimer * 50 + i);
            }
            // The tip is pinned to the creature whatever the timer, even when LegLong is 10 or
            // less and no segment is yet in the pinned range.
            module.PointList[index, module.LegLong - 1, 0] = creature.firstChunk.pos;
            module.PointList[index, 0, 2] += new Vector2(3, 0) * Mathf.Sin(module.StuckingTimer/5);
            module.PointList[index, 0, 2] += (self.graphicsModule as PlayerGraphics).owner.gravity * Vector2.down * -0.7f;

            // Ends after 10 seconds or when the creature leaves the room. The leg is lost, the
            // spear and creature references are cleared and legisbreak is reset, so Leg_Stage_1
            // again places leg 3's root.
            if(module.StuckingTimer > 10 || creature.room != self.room)
            {
                module.StuckingTimer = 0;
                Mutant_Player.Mutant_Hook.ReduceLeg(self, 1);
                module.ReviveCreature = null;
                module.ReviveSpear = null;
                module.legisbreak = false;
            }
        }
        #endregion
    }
}
