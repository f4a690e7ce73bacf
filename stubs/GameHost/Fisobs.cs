/*
 * Stand-in for the Fisobs mod (Content registry, Fisob, Icon, Ext, EntitySaveData, sandbox
 * types), written from the mod's callers. Content.Register keeps each fisob by its object type;
 * Content.Parse hands save data to the registered fisob, and the abstract object it returns
 * realizes itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fisobs.Core
{
    public interface IContent
    {
    }

    public static class Content
    {
        public static readonly Dictionary<AbstractPhysicalObject.AbstractObjectType, Fisobs.Items.Fisob> fisobs = new();

        public static void Register(params IContent[] content)
        {
            foreach (IContent c in content)
            {
                // Only Fisob items are kept, and a Critob passed in is skipped without error. The
                // Fisobs library registers custom creatures through this same call.
                if (c is Fisobs.Items.Fisob fisob) fisobs[fisob.Type] = fisob;
            }
        }

        /// <summary>The registered fisob's Parse for data.Type, or null when none is registered.</summary>
        public static AbstractPhysicalObject Parse(World world, EntitySaveData data, Fisobs.Sandbox.SandboxUnlock? unlock = null)
        {
            return fisobs.TryGetValue(data.Type, out Fisobs.Items.Fisob fisob) ? fisob.Parse(world, data, unlock) : null;
        }
    }

    public abstract class Icon
    {
        public abstract int Data(AbstractPhysicalObject apo);
        public abstract Color SpriteColor(int data);
        public abstract string SpriteName(int data);
    }

    public static class Ext
    {
        /// <summary>"ID&lt;oA&gt;type&lt;oA&gt;pos&lt;oA&gt;customData".</summary>
        public static string SaveToString(AbstractPhysicalObject apo, string customData)
        {
            return apo.ID + "<oA>" + apo.type + "<oA>" + apo.pos + "<oA>" + customData;
        }
    }

    public class EntitySaveData
    {
        public AbstractPhysicalObject.AbstractObjectType Type;
        public EntityID ID;
        public WorldCoordinate Pos;
        public string CustomData;

        public EntitySaveData(AbstractPhysicalObject.AbstractObjectType type, EntityID id, WorldCoordinate pos, string customData)
        {
            Type = type;
            ID = id;
            Pos = pos;
            CustomData = customData;
        }
    }
}

namespace Fisobs.Sandbox
{
    public struct SandboxUnlock
    {
        public int Data;

        public SandboxUnlock(int data)
        {
            Data = data;
        }
    }

    public struct SandboxPerformanceCost
    {
        public float Linear;
        public float Exponential;

        public SandboxPerformanceCost(float linear, float exponential)
        {
            Linear = linear;
            Exponential = exponential;
        }
    }
}

namespace Fisobs.Items
{
    public abstract class Fisob : Fisobs.Core.IContent
    {
        public AbstractPhysicalObject.AbstractObjectType Type;
        public Fisobs.Core.Icon Icon;
        public Fisobs.Sandbox.SandboxPerformanceCost SandboxPerformanceCost;

        protected Fisob(AbstractPhysicalObject.AbstractObjectType type)
        {
            Type = type;
        }

        public abstract AbstractPhysicalObject Parse(World world, Fisobs.Core.EntitySaveData saveData, Fisobs.Sandbox.SandboxUnlock? unlock);
    }
}

namespace Fisobs.Creatures
{
    public abstract class Critob : Fisobs.Core.IContent
    {
    }
}

namespace Fisobs.Properties
{
    public class ItemProperties
    {
    }
}
