/*
 * Defines an edible, carryable item and its Fisobs registration. DeadHeadFisob builds a
 * DeadHeadAbstract from saved text or a sandbox unlock, and realizing that abstract creates a
 * DeadHead. A DeadHead is a single-chunk physics object that players eat in five bites. While
 * mostly underwater and loose, it can become a jet fish's food target. It draws one sprite whose
 * frame advances as bites are taken, tinted white or with its owner's player color.
 */
using RWCustom;
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Color = UnityEngine.Color;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Vector4 = UnityEngine.Vector4;
using Mathf = UnityEngine.Mathf;

using static Mutant.DeadHeadFisob;
using Fisobs.Sandbox;
using Fisobs.Core;

namespace Mutant
{
        /// <summary>
        /// It implements IDrawable itself, so its one sprite is created, positioned, tinted and
        /// removed by the four drawing methods below.
        /// </summary>
        internal class DeadHead : PlayerCarryableItem, IPlayerEdible, IDrawable
    {
        public DeadHead(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
        {
            // One chunk of radius 8 and mass 0.2, with no connections; firstChunk, used for
            // position, sounds and drawing, is this chunk.
            bodyChunks = new BodyChunk[1];
            bodyChunks[0] = new BodyChunk(this, 0, new Vector2(0f, 0f), 8f, 0.2f);
            bodyChunkConnections = new PhysicalObject.BodyChunkConnection[0];

            airFriction = 0.999f;
            gravity = 0.9f;

            bounce = 0.2f;
            surfaceFriction = 0.7f;
            collisionLayer = 1;

            waterFriction = 0.95f;
            buoyancy = 1.1f;
        }

        public AbstractConsumable AbstrConsumable => abstractPhysicalObject as AbstractConsumable;
        /// <summary>
        /// Mirrors bites, which starts at 5 and drops by one per BitByPlayer call.
        /// </summary>
        public int BitesLeft => bites;
        public int FoodPoints => 3;
        public bool Edible => true;
        public bool AutomaticPickUp => true;


        /// <summary>
        /// Read only by ApplyPalette: when set, the sprite takes that player's jolly color; when
        /// null it stays white.
        /// </summary>
        public Player owner;
        public Vector2 rotation;
        public Vector2 lastRotation;
        public Vector2? setRotation;
        public int bites = 5;
        /// <summary>
        /// Recomputed every frame in DrawSprites; comparing it with lastDarkness limits palette
        /// reapplication to frames where the light level changed.
        /// </summary>
        public float darkness;
        public float lastDarkness;


        public override void Update(bool eu)
        {
            base.Update(eu);

            // Runs only while more than half submerged, not held, and in a room with at least one
            // abstract creature, which also keeps the random index below off an empty list.
            if (Submersion > .5f && room.abstractRoom.creatures.Count > 0 && grabbedBy.Count == 0)
            {
                // One creature is sampled per tick, since integer Random.Range excludes the upper
                // bound. With four creatures, a given jet fish is picked about one tick in four.
                // The item becomes its target only if that fish is realized, alive, has no food
                // target and its AI wants this object.
                AbstractCreature creature = room.abstractRoom.creatures[Random.Range(0, room.abstractRoom.creatures.Count)];
                if (creature.creatureTemplate.type == CreatureTemplate.Type.JetFish && creature.realizedCreature is not null && !creature.realizedCreature.dead &&
                    (creature.realizedCreature as JetFish).AI.goToFood is null && (creature.realizedCreature as JetFish).AI.WantToEatObject(this))
                {
                    (creature.realizedCreature as JetFish).AI.goToFood = this;
                }
            }
        }

        public override void PlaceInRoom(Room placeRoom)
        {
            base.PlaceInRoom(placeRoom);
            // Snaps to the centre of the saved tile and picks a random unit rotation; lastRotation
            // is copied so the first drawn frame does not slerp from a zero vector.
            firstChunk.HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos));

            rotation = Custom.RNV();
            lastRotation = rotation;
        }
        public override void HitByWeapon(Weapon weapon)
        {
            base.HitByWeapon(weapon);
        }

        public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            sLeaser.sprites = new FSprite[1];
            sLeaser.sprites[0] = new FSprite("DeadHead0", true);
            AddToContainer(sLeaser, rCam, null);
        }

        public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            // Position and rotation are interpolated by timeStacker between the previous and
            // current update, so motion draws smoothly between physics ticks.
            Vector2 vector = Vector2.Lerp(firstChunk.lastPos, firstChunk.pos, timeStacker);
           
            Vector2 rot = Vector3.Slerp(lastRotation, rotation, timeStacker);

            lastDarkness = darkness;
            // Room darkness scaled down by how much light reaches this point; the palette is
            // reapplied only when the value changed.
            darkness = rCam.room.Darkness(vector) * (1f - rCam.room.LightSourceExposure(vector));
            if (darkness != lastDarkness) ApplyPalette(sLeaser, rCam, rCam.currentPalette);

            for (int i = 0; i < 1; i++)
            {
                sLeaser.sprites[i].x = vector.x - camPos.x;
                sLeaser.sprites[i].y = vector.y - camPos.y;
                sLeaser.sprites[i].rotation = Custom.VecToDeg(rot);
                // Frame index is 5 - bites clamped to 0..4: 5 bites left shows DeadHead0, 3 shows
                // DeadHead2, and 1 or 0 both show DeadHead4.
                sLeaser.sprites[i].element = Futile.atlasManager.GetElementWithName("DeadHead" + Custom.IntClamp(5 - bites, 0, 4));
            }
            // Sprites are dropped once the item is slated for deletion or the camera shows another
            // room.
            if (slatedForDeletetion || room != rCam.room) sLeaser.CleanSpritesAndRemove();
        }

        public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            Color color = Color.white;
            if (owner != null)
            {
                color = PlayerGraphics.JollyColor(owner.playerState.playerNumber, 0);
            }

            sLeaser.sprites[0].color = color;
        }
        public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
        {
            // Without a given container the sprite goes to the Items layer; detaching first keeps
            // it from staying in a previous container.
            if (newContainer == null) newContainer = rCam.ReturnFContainer("Items");
            for (int i = 0; i < sLeaser.sprites.Length; i++) sLeaser.sprites[i].RemoveFromContainer();
            newContainer.AddChild(sLeaser.sprites[0]);
        }

        public void BitByPlayer(Creature.Grasp grasp, bool eu)
        {
            bites--;
            // The last bite plays the eat sound and earlier ones the bite sound; the item is then
            // pulled to the biter's main chunk.
            room.PlaySound(bites == 0 ? SoundID.Slugcat_Eat_Dangle_Fruit : SoundID.Slugcat_Bite_Dangle_Fruit, firstChunk.pos);
            firstChunk.MoveFromOutsideMyUpdate(eu, grasp.grabber.mainBodyChunk.pos);
            // On the last bite, the grabber, cast to Player, is credited through ObjectEaten, then
            // the grasp is released and the item destroyed.
            if (bites < 1)
            {
                (grasp.grabber as Player).ObjectEaten(this);
                grasp.Release();
                Destroy();
            }
        }

        public void ThrowByPlayer() { }

    }

        sealed class DeadHeadAbstract : AbstractPhysicalObject
    {
        /// <summary>
        /// These defaults (hue 1, saturation 0.5, scale 1) are replaced when Parse builds the
        /// object, because Parse sets all four fields.
        /// </summary>
        public DeadHeadAbstract(World world, WorldCoordinate pos, EntityID ID) : base(world, DeadHeadFisob.DeadHead, null, pos, ID)
        {
            scaleX = 1;
            scaleY = 1;

            saturation = .5f;
            hue = 1;
        }

        public override void Realize()
        {
            base.Realize();
            if (realizedObject == null) realizedObject = new DeadHead(this);
        }

        public override string ToString()
        {
            // Saves hue;saturation;scaleX;scaleY, the order Parse reads by index, e.g.
            // 0.5;1;1.2;1.2.
            return Fisobs.Core.Ext.SaveToString(this, $"{hue};{saturation};{scaleX};{scaleY}");
        }

        public float saturation;
        public float hue;
        
        public float scaleX;
        public float scaleY;
    }

    sealed class DeadHeadFisob : Fisobs.Items.Fisob
    {
        public static readonly AbstractPhysicalObject.AbstractObjectType DeadHead = new("DeadHead", register: true);

        public DeadHeadFisob() : base(DeadHead)
        {
            Icon = new DeadHeadIcon();
            SandboxPerformanceCost = new(.35f, 0f);
        }



        public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock? unlock)
        {
            // With fewer than four parts the array becomes five nulls, on which float.TryParse
            // fails. So hue 0, saturation 1 and both scales 1 are used. A single unparsable part
            // falls back the same way.
            string[] fields = saveData.CustomData.Split(';');
            if (fields.Length < 4)
            {
                fields = new string[5];
            }
           

            var retVal = new DeadHeadAbstract(world, saveData.Pos, saveData.ID)

            {
             
                hue = float.TryParse(fields[0], out float f) ? f : 0,
                saturation = float.TryParse(fields[1], out float g) ? g : 1,
                scaleX = float.TryParse(fields[2], out float i) ? i : 1,
                scaleY = float.TryParse(fields[3], out float k) ? k : 1

            };



            // A sandbox unlock sets hue to its data over 1000, e.g. 500 gives 0.5, reversing
            // DeadHeadIcon.Data. Data 0 also adds 0.2 to both scales, so 1 becomes 1.2.
            if (unlock is { } u)
            {
                retVal.hue = u.Data / 1000f;

                if (u.Data == 0)
                {
                    retVal.scaleX += 0.2f;
                    retVal.scaleY += 0.2f;
                }
            }
            return retVal;
        }
    }

  

    /// <summary>
    /// Icon data is hue times 1000 truncated, e.g. 0.3456 gives 345, and is 0 for any other object.
    /// </summary>
    class DeadHeadIcon : Fisobs.Core.Icon
    {
        // Returns an item's identifying data value.
        public override int Data(AbstractPhysicalObject apo) => apo is not DeadHeadAbstract b ? 0 : (int)(b.hue * 1000);

        // Returns icon color based on data value
        public override Color SpriteColor(int data) => Custom.HSL2RGB(data / 1000f, 0.65f, 0.4f);

        // Returns the item's icon file name.
        public override string SpriteName(int data) => $"icon_DeadHead";

    }



}
