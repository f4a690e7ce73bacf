/*
 * Stand-in for Rain World's Menu namespace (Menu.Menu, MenuObject, SleepAndDeathScreen,
 * SlugcatSelectMenu with its continue page), written from the mod's callers. The continue page
 * owns a HUD with a food meter sized by SlugcatStats.SlugcatFoodMeter.
 */
namespace Menu
{
    /// <summary>
    /// Gives menus and menu objects only their manager, ID and owner links; a continue page builds
    /// its own HUD in its hooked constructor body.
    /// </summary>
    public class Menu
    {
        public ProcessManager manager;
        public ProcessManager.ProcessID ID;

        public Menu(ProcessManager manager, ProcessManager.ProcessID ID)
        {
            this.manager = manager;
            this.ID = ID;
        }
    }

    public class MenuObject
    {
        public Menu menu;
        public MenuObject owner;

        public MenuObject(Menu menu, MenuObject owner)
        {
            this.menu = menu;
            this.owner = owner;
        }
    }

    public class SleepAndDeathScreen : Menu, HUD.IOwnAHUD
    {
        public SleepAndDeathScreen(ProcessManager manager, ProcessManager.ProcessID ID) : base(manager, ID)
        {
        }

        /// <summary>400, moved 50 per unit of down.</summary>
        public float FoodMeterXPos(float down)
        {
            return 400f + 50f * down;
        }

        public HUD.HUD.OwnerType GetOwnerType() => ID == ProcessManager.ProcessID.SleepScreen ? HUD.HUD.OwnerType.SleepScreen : HUD.HUD.OwnerType.DeathScreen;
    }

    public class SlugcatSelectMenu : Menu
    {
        public SlugcatSelectMenu(ProcessManager manager) : base(manager, ProcessManager.ProcessID.SlugcatSelect)
        {
        }

        public class SlugcatPageContinue : MenuObject, HUD.IOwnAHUD
        {
            public int pageIndex;
            public SlugcatStats.Name slugcatNumber;
            public HUD.HUD hud;

            public SlugcatPageContinue(Menu menu, MenuObject owner, int pageIndex, SlugcatStats.Name slugcatNumber) : base(menu, owner)
            {
                On.Menu.SlugcatSelectMenu.SlugcatPageContinue.ctorChain((s, m, o, i, n) => s.CtorBody(m, o, i, n))(this, menu, owner, pageIndex, slugcatNumber);
            }

            private void CtorBody(Menu menu, MenuObject owner, int pageIndex, SlugcatStats.Name slugcatNumber)
            {
                this.menu = menu;
                this.owner = owner;
                this.pageIndex = pageIndex;
                this.slugcatNumber = slugcatNumber;
                hud = new HUD.HUD(this);
                RWCustom.IntVector2 meter = SlugcatStats.SlugcatFoodMeter(slugcatNumber);
                // Only a food meter is added here, while the game's continue page also shows the
                // save's karma meter.
                hud.AddPart(new HUD.FoodMeter(hud, meter.x, meter.y, null, 0));
            }

            public HUD.HUD.OwnerType GetOwnerType() => HUD.HUD.OwnerType.CharacterSelect;
        }
    }
}
