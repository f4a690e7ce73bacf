/*
 * Builds the mod's Remix settings page. The constructor binds each setting to a fixed config key
 * with a default. Initialize builds three tabs whose checkboxes, list boxes and sliders are bound
 * to those same Configurable fields, so editing a control edits the stored value behind that
 * field. Choice settings are Configurable<string> values holding the selected entry's text, and
 * tentacle counts are integer sliders capped at 4.
 */
using UnityEngine;
using Menu.Remix.MixedUI;
using static Mutant.Mutant_InitialStart;

namespace Mutant
{
    /// <summary>
    /// The settings are readonly fields created once in the constructor; Initialize binds its
    /// controls to these same instances.
    /// </summary>
    internal class MutantOptions : OptionInterface
    {
        public readonly Configurable<bool> twitchingCheckBox;
        /// <summary>
        /// Settings bound to list boxes are strings, whatever their names suggest, and hold the
        /// chosen entry's translated text, so their stored value depends on the active language.
        /// </summary>
        public readonly Configurable<string> throwingbonus;
        public readonly Configurable<string> Tentaclebonus;
        public readonly Configurable<bool> electrocutionCheckBox;
        public readonly Configurable<bool> ImmuneanesthesiaCheckBox;
        public readonly Configurable<string> autoSearchFoodCheckBox;
        public readonly Configurable<bool> fastKillCheckBox;
        public readonly Configurable<bool> hatredCheckBox;
        public readonly Configurable<bool> forcedTractionCheckBox;
        public readonly Configurable<string> ControllevelSlider;
        public readonly Configurable<bool> OldTentacleclimbingCheckBox;
        /// <summary>
        /// Integer counts edited by sliders in the second tab, each with max 4. The defaults are 4
        /// maximum, 3 initial and 2 consumed.
        /// </summary>
        public readonly Configurable<int> LegsNumberSlider;
        public readonly Configurable<int> Initialnumberoftentacles;
        public readonly Configurable<int> ReviveNumberSlider;
        public readonly Configurable<bool> manytentaclesCheckBox;
        public readonly Configurable<bool> HeatspearCheckBox;
        public readonly Configurable<bool> AllTentaclesCheckBox;
        public readonly Configurable<bool> AllHurtCheckBox;
        public readonly Configurable<bool> gunCheckBox;
        public MutantOptions()
        {
            // The key strings identify stored values: a renamed key finds no saved value and the
            // default applies. Keys do not always match field types, e.g. throwingbonus holds a
            // string under Mutant_Bool_throwing.
            twitchingCheckBox = config.Bind("Mutant_Bool_twitching", true);
            // String defaults go through Translate just like the list entries, so the default
            // equals one entry's text in the current language, here Normal.
            throwingbonus = config.Bind("Mutant_Bool_throwing", Translate("Normal"));
            Tentaclebonus = config.Bind("Mutant_String_Bonus", Translate("Normal"));
            electrocutionCheckBox = config.Bind("Mutant_Bool_electricity", true);
            ImmuneanesthesiaCheckBox = config.Bind("Mutant_Bool_Immune", true);
            autoSearchFoodCheckBox = config.Bind("Mutant_Bool_food", Translate("Tentacle automatic feeding"));
            fastKillCheckBox = config.Bind("Mutant_Bool_kill", false);
            hatredCheckBox = config.Bind("Mutant_Bool_hatred", true);
            forcedTractionCheckBox = config.Bind("Mutant_Bool_traction", true);
            // Restricted is the entry listed with 0 in the control-level list, the same position
            // Normal holds in the two bonus lists.
            ControllevelSlider = config.Bind("Mutant_Bool_ControlLevel", Translate("Restricted"));
            OldTentacleclimbingCheckBox = config.Bind("Mutant_Bool_oldclimb", false);
            LegsNumberSlider = config.Bind("Mutant_Bool_legsnumber", 4);
            Initialnumberoftentacles = config.Bind("Mutant_Bool_Initiallegsnumber", 3);
            ReviveNumberSlider = config.Bind("Mutant_Bool_Revivelegsnumber", 2);
            manytentaclesCheckBox = config.Bind("Mutant_Bool_Many", false);
            HeatspearCheckBox = config.Bind("Mutant_Bool_Heatspear", false);
            AllTentaclesCheckBox = config.Bind("Mutant_Bool_Alltentacles", false);
            AllHurtCheckBox = config.Bind("Mutant_Bool_Allhurt", false);
            gunCheckBox = config.Bind("Mutant_Bool_gun", false);
        }
        public override void Initialize()
        {
            // Tabs appear in the order of this array: body, tentacle, then experimenter settings.
            var optionsTab = new Menu.Remix.MixedUI.OpTab(this, Translate("Body Setting"));
            var optionsTab2 = new Menu.Remix.MixedUI.OpTab(this, Translate("Tentacle Setting"));
            var optionsTab3 = new Menu.Remix.MixedUI.OpTab(this, Translate("Experimenter Setting"));

            Tabs = new OpTab[]
            {
                optionsTab,
                optionsTab2,
                optionsTab3
            };


            // An empty container at the origin is added to the first tab before its other
            // elements.
            Menu.Remix.MixedUI.OpContainer opContainer = new Menu.Remix.MixedUI.OpContainer(new Vector2(0f, 0f));
            optionsTab.AddItems([
                opContainer
                ]);
            // Used as both width and height for the ordinary labels; the three headings use 200 by
            // 200 instead.
            int i = 100;
            // Layout used for every checkbox row in all three tabs: the checkbox sits at x 0, 40
            // units above its label at x 30, so a label at y 400 pairs with a checkbox at y 440.
            // In this tab each list box starts 100 units below its label (label 370, box 270) and
            // is 200 wide. Its last count equals its entry count, 5.
            optionsTab.AddItems(
                new Menu.Remix.MixedUI.UIelement[]
                {
                    new Menu.Remix.MixedUI.OpLabel(new Vector2(0, 450), new Vector2(200f, 200f), Translate("Body Setting"), bigText: true),
                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 400), new Vector2(i, i), Translate("High tentacle count twitching")),
                    new Menu.Remix.MixedUI.OpCheckBox(twitchingCheckBox,0f, 440),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(0, 370), new Vector2(i, i), Translate("The impact of tentacles on throwing")),
                    new Menu.Remix.MixedUI.OpListBox(throwingbonus,new Vector2(00f, 270), 200,
                        [
                            new ListItem(Translate("Forever super throwing"),-2),
                            new ListItem(Translate("No debuff"),-1),
                            new ListItem(Translate("Normal"), 0),
                            new ListItem(Translate("No gain"),1),
                            new ListItem(Translate("Forever unable to throw"),2),
                        ],5),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(0, 205), new Vector2(i, i), Translate("The impact of tentacles on maneuverability")),
                    new Menu.Remix.MixedUI.OpListBox(Tentaclebonus,new Vector2(00f, 105), 200,
                        [
                            new ListItem(Translate("Forever super jumping"),-2),
                            new ListItem(Translate("No debuff"),-1),
                            new ListItem(Translate("Normal"), 0),
                            new ListItem(Translate("No gain"),1),
                            new ListItem(Translate("Forever unable to jump"),2),
                        ], 5),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 40), new Vector2(i, i), Translate("Electrocution")),
                    new Menu.Remix.MixedUI.OpCheckBox(electrocutionCheckBox,0f, 80),
                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 10), new Vector2(i, i), Translate("Immune anesthesia")),
                    new Menu.Remix.MixedUI.OpCheckBox(ImmuneanesthesiaCheckBox,0f, 50),
                });

            // Adds a second column at x 300: each slider sits 10 units above its label (label 450,
            // slider 460), is 100 long and horizontal, has max 4 and shows its value. The
            // control-level list shows 6 entries and the feeding list 3, matching their entry
            // counts.
            optionsTab2.AddItems(
                new Menu.Remix.MixedUI.UIelement[]
                {
                    new Menu.Remix.MixedUI.OpLabel(new Vector2(0, 450), new Vector2(200f, 200f), Translate("Tentacle Setting"), bigText: true),
                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 400), new Vector2(i, i), Translate("Tentacle rapid killing")),
                    new Menu.Remix.MixedUI.OpCheckBox(fastKillCheckBox,0f, 440),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 370), new Vector2(i, i), Translate("Second tentacle forced traction")),
                    new Menu.Remix.MixedUI.OpCheckBox(forcedTractionCheckBox,0f, 410),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 340), new Vector2(i, i), Translate("Tentacle damage generates hatred")),
                    new Menu.Remix.MixedUI.OpCheckBox(hatredCheckBox,0f, 380),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 310), new Vector2(i, i), Translate("Third tentacle uses old movement logic")),
                    new Menu.Remix.MixedUI.OpCheckBox(OldTentacleclimbingCheckBox,0f, 350),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(0, 280), new Vector2(i, i), Translate("Second tentacle control level")),
                    new Menu.Remix.MixedUI.OpListBox(ControllevelSlider,new Vector2(00f, 160), 200,
                        [
                            new ListItem(Translate("unattacked"),-3),
                            new ListItem(Translate("self-possessed"),-2),
                            new ListItem(Translate("Deterred"),-1),
                            new ListItem(Translate("Restricted"), 0),
                            new ListItem(Translate("Massacred"),1),
                            new ListItem(Translate("Internecined"),2),
                        ],6),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(0, 95), new Vector2(i, i), Translate("Tentacle feeding")),
                    new Menu.Remix.MixedUI.OpListBox(autoSearchFoodCheckBox,new Vector2(00f, 30), 200,
                        [
                            new ListItem(Translate("Tentacle automatic feeding"),-1),
                            new ListItem(Translate("Press the pick button to feed"), 0),
                            new ListItem(Translate("Not feeding"),1),
                        ],3),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(300f,450), new Vector2(i, i), Translate("Maximum number of tentacles")),
                    new Menu.Remix.MixedUI.OpSlider(LegsNumberSlider,new Vector2(300f, 460),100,false){max=4,hideLabel =false},

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(300f, 400), new Vector2(i, i), Translate("Initial number of tentacles")),
                    new Menu.Remix.MixedUI.OpSlider(Initialnumberoftentacles,new Vector2(300f, 410),100,false){max=4,hideLabel =false},

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(300f, 350), new Vector2(i, i), Translate("The number of tentacles consumed")),
                    new Menu.Remix.MixedUI.OpSlider(ReviveNumberSlider,new Vector2(300f, 360),100,false){max=4,hideLabel =false},

                });

            // Only checkbox rows here, each 30 units below the last, with labels from y 400 down
            // to 280 and checkboxes 40 above them.
            optionsTab3.AddItems(
                new Menu.Remix.MixedUI.UIelement[]
                {
                    new Menu.Remix.MixedUI.OpLabel(new Vector2(0, 450), new Vector2(200f, 200f), Translate("Experimenter Setting"), bigText: true),
                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 400), new Vector2(i, i), Translate("More tentacles")),
                    new Menu.Remix.MixedUI.OpCheckBox(manytentaclesCheckBox,0f, 440),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 370), new Vector2(i, i), Translate("Heat the spear in the body")),
                    new Menu.Remix.MixedUI.OpCheckBox(HeatspearCheckBox,0f, 410),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 340), new Vector2(i, i), Translate("Storage Capability in All Tentacles")),
                    new Menu.Remix.MixedUI.OpCheckBox(AllTentaclesCheckBox,0f, 380),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 310), new Vector2(i, i), Translate("All extra tentacles can damage creatures")),
                    new Menu.Remix.MixedUI.OpCheckBox(AllHurtCheckBox,0f, 350),

                    new Menu.Remix.MixedUI.OpLabel(new Vector2(30f, 280), new Vector2(i, i), Translate("Automatic firing by tentacle (highly deprecated)")),
                    new Menu.Remix.MixedUI.OpCheckBox(gunCheckBox,0f, 320),
                });
        }
    }
}
