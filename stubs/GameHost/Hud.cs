/*
 * Stand-in for Rain World's HUD namespace (HUD.HUD and its parts: FoodMeter with its circles,
 * Map, KarmaMeter, TextPrompt, DialogBox), written from the mod's callers. Plain state: the food
 * meter follows its owner's food, the dialog box shows each message for its linger frames.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HUD
{
    public interface IOwnAHUD
    {
        HUD.OwnerType GetOwnerType();
    }

    public class HUD
    {
        public IOwnAHUD owner { get; set; }
        public List<HudPart> parts = new();
        public FoodMeter foodMeter;
        public Map map;
        public KarmaMeter karmaMeter;
        public TextPrompt textPrompt;
        public DialogBox dialogBox;

        public HUD(IOwnAHUD owner)
        {
            this.owner = owner;
        }

        public class OwnerType : ExtEnum<OwnerType>
        {
            public OwnerType(string value, bool register = false) : base(value, register)
            {
            }

            public static readonly OwnerType Player = new("Player", true);
            public static readonly OwnerType SleepScreen = new("SleepScreen", true);
            public static readonly OwnerType DeathScreen = new("DeathScreen", true);
            public static readonly OwnerType CharacterSelect = new("CharacterSelect", true);
        }

        /// <summary>Keeps the part; a FoodMeter, Map, KarmaMeter, TextPrompt or DialogBox also fills its field.</summary>
        public void AddPart(HudPart part)
        {
            parts.Add(part);
            if (part is FoodMeter meter) foodMeter = meter;
            else if (part is Map newMap) map = newMap;
            else if (part is KarmaMeter karma) karmaMeter = karma;
            else if (part is TextPrompt prompt) textPrompt = prompt;
            else if (part is DialogBox box) dialogBox = box;
        }

        /// <summary>Stock sleep HUD: a food meter for charStats (maxFood, foodToHibernate) and, with map data, a map.</summary>
        public void InitSleepHud(Menu.SleepAndDeathScreen sleepAndDeathScreen, Map.MapData mapData, SlugcatStats charStats)
        {
            On.HUD.HUD.InitSleepHudChain((s, d, m, c) => s.InitSleepHudBody(d, m, c))(this, sleepAndDeathScreen, mapData, charStats);
        }

        private void InitSleepHudBody(Menu.SleepAndDeathScreen sleepAndDeathScreen, Map.MapData mapData, SlugcatStats charStats)
        {
            AddPart(new FoodMeter(this, charStats.maxFood, charStats.foodToHibernate, null, 0));
            if (mapData != null) AddPart(new Map(this, mapData));
        }

        public void Update()
        {
            foreach (HudPart part in parts.ToArray())
            {
                part.Update();
            }
        }

        public void Draw(float timeStacker)
        {
            foreach (HudPart part in parts.ToArray())
            {
                part.Draw(timeStacker);
            }
        }
    }

    public class HudPart
    {
        public HUD hud;

        public HudPart(HUD hud)
        {
            this.hud = hud;
        }

        public virtual void Update()
        {
        }

        public virtual void Draw(float timeStacker)
        {
        }
    }

    public class HUDCircle
    {
        public FSprite sprite = new FSprite("Futile_White", true);
        public Color? forceColor;
    }

    public class FoodMeter : HudPart
    {
        public int maxFood;
        public int survivalLimit;
        public int showCount;
        public int eatCircles;
        public int eatCircleDelay;
        public Vector2 pos;
        public Vector2 lastPos;
        public List<MeterCircle> circles = new();

        /// <summary>One MeterCircle per food pip.</summary>
        public FoodMeter(HUD hud, int maxFood, int survivalLimit, Player associatedPup, int pupNumber) : base(hud)
        {
            this.maxFood = maxFood;
            this.survivalLimit = survivalLimit;
            for (int i = 0; i < maxFood; i++)
            {
                circles.Add(new MeterCircle(this, i));
            }
        }

        public void MoveSurvivalLimit(float to, bool smooth)
        {
            // The smooth argument is ignored, and the limit is cut to an int and set at once. The
            // game can move the survival limit marker gradually.
            survivalLimit = (int)to;
        }

        /// <summary>With a Player owner, showCount steps toward its food: up at once, down after eatCircleDelay frames (then 40 again).</summary>
        public override void Update()
        {
            lastPos = pos;
            if (!(hud.owner is Player player)) return;
            if (eatCircleDelay > 0)
            {
                eatCircleDelay--;
            }
            else if (showCount < player.CurrentFood)
            {
                showCount++;
            }
            else if (showCount > player.CurrentFood)
            {
                showCount--;
                eatCircleDelay = 40;
            }
            foreach (MeterCircle circle in circles)
            {
                circle.eaten = circle.number >= showCount;
            }
        }

        public override void Draw(float timeStacker)
        {
            foreach (MeterCircle circle in circles)
            {
                circle.Draw(timeStacker);
            }
        }

        public class MeterCircle
        {
            public FoodMeter meter;
            public int number;
            public bool eaten;
            public HUDCircle[] circles = { new HUDCircle(), new HUDCircle() };

            public MeterCircle(FoodMeter meter, int number)
            {
                this.meter = meter;
                this.number = number;
            }

            public void Draw(float timeStacker)
            {
                On.HUD.FoodMeter.MeterCircle.DrawChain((s, t) => s.DrawBody(t))(this, timeStacker);
            }

            /// <summary>Each sprite takes its forceColor, or white (grey once eaten).</summary>
            private void DrawBody(float timeStacker)
            {
                foreach (HUDCircle circle in circles)
                {
                    circle.sprite.color = circle.forceColor ?? (eaten ? Color.gray : Color.white);
                }
            }
        }
    }

    public class Map : HudPart
    {
        public MapData mapData;

        public Map(HUD hud, MapData mapData) : base(hud)
        {
            this.mapData = mapData;
        }

        public class MapData
        {
        }
    }

    public class KarmaMeter : HudPart
    {
        public int reinforceAnimation = -1;

        public KarmaMeter(HUD hud) : base(hud)
        {
        }
    }

    public class TextPrompt : HudPart
    {
        public bool gameOverMode;

        public TextPrompt(HUD hud) : base(hud)
        {
        }
    }

    public class DialogBox : HudPart
    {
        public List<Message> messages = new();

        public DialogBox(HUD hud) : base(hud)
        {
        }

        public class Message
        {
            public string text;
            public int linger;
            public int age;

            /// <summary>
            /// The linger is just the extraLinger passed to NewMessage. The game adds a time based
            /// on the text's length to it.
            /// </summary>
            public Message(string text, int linger)
            {
                this.text = text;
                this.linger = linger;
            }
        }

        public bool ShowingAMessage => messages.Count > 0;

        public Message NewMessage(string text, int extraLinger)
        {
            Message message = new Message(text, extraLinger);
            messages.Add(message);
            return message;
        }

        public void Interrupt(string text, int extraLinger)
        {
            messages.Clear();
            NewMessage(text, extraLinger);
        }

        /// <summary>The first message ages one frame and goes once it is older than its linger.</summary>
        public override void Update()
        {
            if (messages.Count == 0) return;
            messages[0].age++;
            if (messages[0].age > messages[0].linger) messages.RemoveAt(0);
        }
    }
}
