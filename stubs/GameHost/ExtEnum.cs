/*
 * Stand-in for Rain World's extensible enums (ExtEnum<T>) and the SoundID values the mod plays,
 * written from the mod's callers. Values made with register: true are listed per type in
 * ExtEnum<T>.values until Unregister(); equality is by the value string.
 */
using System.Collections.Generic;

public class ExtEnum<T> where T : ExtEnum<T>
{
    public static List<string> values = new();

    public string value;
    public int index = -1;

    public ExtEnum(string value, bool register = false)
    {
        this.value = value;
        if (register && !values.Contains(value))
        {
            values.Add(value);
        }
        index = values.IndexOf(value);
    }

    public void Unregister()
    {
        values.Remove(value);
        index = -1;
    }

    public override bool Equals(object obj)
    {
        return obj is ExtEnum<T> other && other.value == value;
    }

    public override int GetHashCode()
    {
        return value == null ? 0 : value.GetHashCode();
    }

    public override string ToString()
    {
        return value;
    }

    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b)
    {
        if (ReferenceEquals(a, null))
        {
            return ReferenceEquals(b, null);
        }
        return a.Equals(b);
    }

    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b)
    {
        return !(a == b);
    }
}

public class SoundID : ExtEnum<SoundID>
{
    public SoundID(string value, bool register = false) : base(value, register)
    {
    }

    public static readonly SoundID None = new("None", true);
    public static readonly SoundID Bomb_Explode = new("Bomb_Explode", true);
    public static readonly SoundID Bro_Digestion_Init = new("Bro_Digestion_Init", true);
    public static readonly SoundID Daddy_And_Bro_Tentacle_Grab_Creature = new("Daddy_And_Bro_Tentacle_Grab_Creature", true);
    public static readonly SoundID Daddy_And_Bro_Tentacle_Grab_Terrain = new("Daddy_And_Bro_Tentacle_Grab_Terrain", true);
    public static readonly SoundID Daddy_And_Bro_Tentacle_Release_Creature = new("Daddy_And_Bro_Tentacle_Release_Creature", true);
    public static readonly SoundID Dart_Maggot_Whizz_By = new("Dart_Maggot_Whizz_By", true);
    public static readonly SoundID Fire_Spear_Explode = new("Fire_Spear_Explode", true);
    public static readonly SoundID Hazer_Squirt_Smoke_LOOP = new("Hazer_Squirt_Smoke_LOOP", true);
    public static readonly SoundID SS_AI_Give_The_Mark_Boom = new("SS_AI_Give_The_Mark_Boom", true);
    public static readonly SoundID SS_AI_Give_The_Mark_Telekenisis = new("SS_AI_Give_The_Mark_Telekenisis", true);
    public static readonly SoundID Slugcat_Bite_Dangle_Fruit = new("Slugcat_Bite_Dangle_Fruit", true);
    public static readonly SoundID Slugcat_Eat_Dangle_Fruit = new("Slugcat_Eat_Dangle_Fruit", true);
    public static readonly SoundID Slugcat_Eat_Meat_A = new("Slugcat_Eat_Meat_A", true);
    public static readonly SoundID Slugcat_Flip_Jump = new("Slugcat_Flip_Jump", true);
    public static readonly SoundID Spear_Stick_In_Creature = new("Spear_Stick_In_Creature", true);
}
