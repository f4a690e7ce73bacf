/*
 * Replaces the Mutant's tail sprite with a textured strip mesh whose texture scrolls with the
 * body's bend. InitiateSprites loads the shared atlas and builds the mesh. Update turns the angle
 * between body and tail into movelength, and DrawSprites rewrites every UV from that value each
 * frame, so each Update shows on the next draw. Hook must run once on an instance for any of this
 * to happen.
 */
using BepInEx.Logging;
using MoreSlugcats;
using RWCustom;
using System.Security.Policy;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace BradaNor
{
    public class 非对称尾巴外观
    {
        #region Fields

        /// <summary>
        /// Static, and set in InitiateSprites. Update and DrawSprites read its element, so a
        /// Mutant's sprites must have been initiated first.
        /// </summary>
        public static FAtlas tailAtlas;
        public TriangleMesh tailmesh;
        /// <summary>
        /// Vertical UV offset in atlas units, ranging from minus to plus the element's UV height.
        /// Update writes it and each player's own copy in movelengths, which DrawSprites reads.
        /// </summary>
        public float movelength;
        private readonly ConditionalWeakTable<PlayerGraphics, StrongBox<float>> movelengths = new();
        public float tailAngle;

        #endregion Fields

        #region Constructors

        public 非对称尾巴外观()
        {

        }

        #endregion Constructors

        #region Methods

        #region Tail

        public void Hook()
        {
            On.PlayerGraphics.InitiateSprites += PlayerGraphics_InitiateSprites;
            On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;
            On.PlayerGraphics.Update += PlayerGraphics_Update;
        }

        private void PlayerGraphics_InitiateSprites(On.PlayerGraphics.orig_InitiateSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            orig(self, sLeaser, rCam);
            if (self.player.slugcatStats.name.value == "Mutant")
            {
                tailAtlas = Futile.atlasManager.LoadImage("atlases/tail");
                // Thirteen triangles, each sharing two vertices with the next, form a strip over
                // 15 vertices. The UV pass treats even and odd vertices as the strip's two edges.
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
                    new TriangleMesh.Triangle(12, 13, 14),
                };
                this.tailmesh = new TriangleMesh("atlases/tail", tris, flat: false, smoothMesh: true);
                // Slot 2 is replaced, placed behind slot 1, and the sprites are re-added to their
                // containers so the new mesh is drawn.
                sLeaser.sprites[2].RemoveFromContainer();
                sLeaser.sprites[2] = this.tailmesh;
                sLeaser.sprites[2].MoveBehindOtherNode(sLeaser.sprites[1]);
                self.AddToContainer(sLeaser, rCam, null);
                UnityEngine.Debug.Log("New tail applied");
            }
        }

        private void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, UnityEngine.Vector2 camPos)
        {
            orig(self, sLeaser, rCam, timeStacker, camPos);
            if (self.player.slugcatStats.name.value == "Mutant")
            {
                TriangleMesh tailmesh = (TriangleMesh)sLeaser.sprites[2];
                float movelength = movelengths.GetOrCreateValue(self).Value;
                // fraction is the element's UV height. With 15 vertices, repeatCount is (15-2)/2 =
                // 6 and repeatCount2 is 7.
                float fraction = tailAtlas._elementsByName["atlases/tail"].uvTopLeft.y - tailAtlas._elementsByName["atlases/tail"].uvBottomLeft.y; // Height
                int repeatCount = (tailmesh.UVvertices.Length - 2) / 2;
                int repeatCount2 = repeatCount + 1;
                float vert = 0f;

                for (int j = 0; j < tailmesh.UVvertices.Length; j++)
                {
                    bool pair = j % 2 == 0;

                    UnityEngine.Vector2 v = UnityEngine.Vector2.zero;

                    // x uses vert from the previous pass. Vertices 0, 1 and 2 sit at the left
                    // edge, vertex 3 at 2/14 of the width, vertex 4 at 2/12, and vertex 14 reaches
                    // the right edge at 12/12.
                    v.x = UnityEngine.Mathf.Lerp(tailAtlas._elementsByName["atlases/tail"].uvBottomLeft.x, tailAtlas._elementsByName["atlases/tail"].uvTopRight.x, vert);
                    // Even vertices sample a quarter of the way up the element and odd ones three
                    // quarters. Both shift by a quarter of movelength, which at a full 90° bend is
                    // a quarter of the element height.
                    v.y = UnityEngine.Mathf.Lerp(tailAtlas._elementsByName["atlases/tail"].uvBottomLeft.y + 0.25f * fraction, tailAtlas._elementsByName["atlases/tail"].uvBottomLeft.y + 0.75f * fraction, pair ? 0f : 1f) + 0.25f * movelength;
                    float index, span;
                    if (pair)
                    {
                        index = j;
                        span = 2f * repeatCount2;
                    }
                    else
                    {
                        index = j - 1;
                        span = 2f * repeatCount;
                    }
                    vert = index / span;

                    tailmesh.UVvertices[j] = v;
                }
            }
        }

        private void PlayerGraphics_Update(On.PlayerGraphics.orig_Update orig, PlayerGraphics self)
        {
            orig(self);
            if (self.player.slugcatStats.name.value == "Mutant")
            {
                float fraction = tailAtlas._elementsByName["atlases/tail"].uvTopRight.y - tailAtlas._elementsByName["atlases/tail"].uvBottomLeft.y; // Height
                // Signed angle between the body axis and the first tail segment, clamped to ±90°
                // and scaled so that 90° gives one full element height. For example, 45° gives
                // half the height.
                UnityEngine.Vector2 v = (self.owner.bodyChunks[1].pos - self.owner.bodyChunks[0].pos).normalized;
                UnityEngine.Vector2 v2 = (self.tail[1].pos - self.tail[0].pos).normalized;
                tailAngle = UnityEngine.Mathf.Clamp(UnityEngine.Vector2.SignedAngle(v, v2), -90f, 90f);
                movelength = tailAngle * (fraction / 90f);
                movelengths.GetOrCreateValue(self).Value = movelength;
            }
        }
        #endregion

        #endregion Methods
    }
}
