/*
 * Holds the state for a ribbon chain attached to one body chunk of a creature and computes target
 * positions for its points. RibbonPointList keeps pointcount rows of three vectors, and aim reads
 * slot 0 of each row as a point's position. The first two targets sit fixed distances out from the
 * chunk, and each later target extends the line through the previous two points by Length.
 */
using RWCustom;

namespace Mutant.DisillusionPlayer
{
	public class Disillusion_Ribbon
	{
		public Creature owner;
		public int Spriteindex;
		public UnityEngine.Vector2 offset;
		public float dir;
		public int pointcount;
		public UnityEngine.Vector2[,] RibbonPointList;
		public float Length;
		public float soft;

		public Disillusion_Ribbon(Creature owner, int spriteindex, UnityEngine.Vector2 offset, float dir, int pointcount, float length, float soft)
		{

			this.owner = owner;
			this.Spriteindex = spriteindex;
			this.offset = offset;
			this.dir = dir;
			this.pointcount = pointcount;
			this.RibbonPointList = new UnityEngine.Vector2[pointcount, 3];
			this.Length = length;
			this.soft = soft;

		}

		public void Ribbon_update()
		{

		}

		public UnityEngine.Vector2 aim(int index)
		{
			if (index == 0)
			{
				// Spriteindex is used as the body chunk index. Targets 0 and 1 lie 7 and 10 units
				// from that chunk, along its rotation turned by dir degrees.
				return owner.bodyChunks[Spriteindex].pos + 7f * Custom.DegToVec(Custom.VecToDeg(owner.bodyChunks[Spriteindex].Rotation) + dir);
			}
			else if (index == 1)
			{
				return owner.bodyChunks[Spriteindex].pos + 10f * Custom.DegToVec(Custom.VecToDeg(owner.bodyChunks[Spriteindex].Rotation) + dir);
			}
			else
			{
				// For example, point 0 at (0,0) and point 1 at (0,3) with Length 5 give direction
				// (0,1) and target (0,8). The index must be below pointcount. If the two points
				// coincide, the direction is zero and the target equals point index-1.
				UnityEngine.Vector2 normalized = (RibbonPointList[index - 1, 0] - RibbonPointList[index - 2, 0]).normalized;
				return RibbonPointList[index - 1, 0] + Length * normalized;
			}
		}
		public void Ribbon_basephysical()
		{
			
			if (pointcount > 1)
			{
			}
			for (int i = 1; i < pointcount; i++)
			{
			}
		}

	}
}
