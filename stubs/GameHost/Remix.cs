/*
 * Stand-in for Rain World's Remix options framework (OptionInterface, Configurable<T>,
 * MachineConnector, Menu.Remix.MixedUI controls), written from the mod's callers. Bind gives a
 * Configurable whose Value starts at the default; Translate returns the text as given; tabs keep
 * their items and each control keeps the Configurable it is bound to.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps options in memory only: Bind stores each Configurable under its key, replacing any earlier
/// one, and MachineConnector maps mod IDs to interfaces, giving null for an unknown ID.
/// </summary>
public class OptionInterface
{
    public ConfigHolder config;
    public Menu.Remix.MixedUI.OpTab[] Tabs;

    public OptionInterface()
    {
        config = new ConfigHolder(this);
    }

    public class ConfigHolder
    {
        public OptionInterface owner;
        public Dictionary<string, ConfigurableBase> configurables = new();

        public ConfigHolder(OptionInterface owner)
        {
            this.owner = owner;
        }

        public Configurable<T> Bind<T>(string key, T defaultValue)
        {
            Configurable<T> configurable = new Configurable<T>(key, defaultValue);
            configurables[key] = configurable;
            return configurable;
        }
    }

    public static string Translate(string text)
    {
        return text;
    }

    public virtual void Initialize()
    {
    }
}

public class ConfigurableBase
{
    public string key;
}

public class Configurable<T> : ConfigurableBase
{
    public T defaultValue;
    /// <summary>
    /// A plain field here, never loaded from or saved to a config file as in Remix.
    /// </summary>
    public T Value;

    public Configurable(string key, T defaultValue)
    {
        this.key = key;
        this.defaultValue = defaultValue;
        Value = defaultValue;
    }
}

public static class MachineConnector
{
    public static readonly Dictionary<string, OptionInterface> registeredOIs = new();

    public static bool SetRegisteredOI(string modID, OptionInterface oi)
    {
        registeredOIs[modID] = oi;
        return true;
    }

    public static OptionInterface GetRegisteredOI(string modID)
    {
        return registeredOIs.TryGetValue(modID, out OptionInterface oi) ? oi : null;
    }
}

namespace Menu.Remix.MixedUI
{
    public class UIelement
    {
        public Vector2 pos;
        public Vector2 size;
    }

    public class UIconfig : UIelement
    {
        public ConfigurableBase cfgEntry;

        public UIconfig(ConfigurableBase cfgEntry, Vector2 pos)
        {
            this.cfgEntry = cfgEntry;
            this.pos = pos;
        }
    }

    public class OpTab
    {
        public OptionInterface owner;
        public string name;
        public List<UIelement> items = new();

        public OpTab(OptionInterface owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        public void AddItems(params UIelement[] elements)
        {
            items.AddRange(elements);
        }
    }

    public class OpContainer : UIelement
    {
        public OpContainer(Vector2 pos)
        {
            this.pos = pos;
        }
    }

    public class OpLabel : UIelement
    {
        public string text;
        public bool bigText;

        public OpLabel(Vector2 pos, Vector2 size, string text = "", bool bigText = false)
        {
            this.pos = pos;
            this.size = size;
            this.text = text;
            this.bigText = bigText;
        }
    }

    public class OpCheckBox : UIconfig
    {
        public OpCheckBox(Configurable<bool> config, float posX, float posY) : base(config, new Vector2(posX, posY))
        {
        }
    }

    public struct ListItem
    {
        public string name;
        public int value;

        public ListItem(string name, int value)
        {
            this.name = name;
            this.value = value;
        }
    }

    public class OpListBox : UIconfig
    {
        public float width;
        public ListItem[] itemList;
        public int lineCount;

        public OpListBox(Configurable<string> config, Vector2 pos, float width, ListItem[] list, int lineCount) : base(config, pos)
        {
            this.width = width;
            itemList = list;
            this.lineCount = lineCount;
        }
    }

    public class OpSlider : UIconfig
    {
        public int length;
        public bool vertical;
        /// <summary>
        /// Fixed at 100 here, while Remix takes a slider's range from its Configurable's acceptable
        /// range.
        /// </summary>
        public int max = 100;
        public bool hideLabel;

        public OpSlider(Configurable<int> config, Vector2 pos, int length, bool vertical) : base(config, pos)
        {
            this.length = length;
            this.vertical = vertical;
        }
    }
}
