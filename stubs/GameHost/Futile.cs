/*
 * Stand-in for the Futile engine layer (Futile.atlasManager, FAtlas, FAtlasElement, FNode,
 * FContainer, FSprite, TriangleMesh), written from the mod's callers. Nothing is drawn: nodes keep
 * their fields and containers keep their children. Atlases are read from Futile.modFolder
 * (default: the nearest "mod" folder with a modinfo.json, walking up from the program's folder):
 * "<path>.png" must exist, else FileNotFoundException. The atlas has one element named after the
 * path; LoadAtlas also registers the element names listed in an optional "<path>.txt" (JSON frame
 * keys such as "Name.png": {...}, or one name per line). Unknown element names throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class FutileException : Exception
{
    public FutileException(string message) : base(message)
    {
    }
}

public static class Futile
{
    public static string modFolder = FindModFolder();
    public static FAtlasManager atlasManager = new FAtlasManager();

    public static string FindModFolder()
    {
        DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null)
        {
            string candidate = Path.Combine(dir.FullName, "mod");
            if (File.Exists(Path.Combine(candidate, "modinfo.json"))) return candidate;
            dir = dir.Parent;
        }
        return null;
    }
}

public class FAtlasElement
{
    public string name;
    public FAtlas atlas;
    /// <summary>
    /// Every element here covers the whole texture, 0 to 1 on both axes. In Futile, an element read
    /// from atlas data gets the UV corners of its own frame, so mesh UVs computed from these
    /// corners come out different here.
    /// </summary>
    public Vector2 uvTopLeft = new Vector2(0f, 1f);
    public Vector2 uvTopRight = new Vector2(1f, 1f);
    public Vector2 uvBottomLeft = new Vector2(0f, 0f);
    public Vector2 uvBottomRight = new Vector2(1f, 0f);

    public FAtlasElement(string name, FAtlas atlas)
    {
        this.name = name;
        this.atlas = atlas;
    }
}

public class FAtlas
{
    public string name;
    public List<FAtlasElement> _elements = new();
    public Dictionary<string, FAtlasElement> _elementsByName = new();

    public FAtlas(string name)
    {
        this.name = name;
    }

    public FAtlasElement AddElement(string elementName)
    {
        FAtlasElement element = new FAtlasElement(elementName, this);
        _elements.Add(element);
        _elementsByName[elementName] = element;
        return element;
    }
}

public class FAtlasManager
{
    /// <summary>Element names available without loading anything (the game's own atlases).</summary>
    public static readonly string[] builtInElements = { "Futile_White", "pixel", "Circle20", "LizardBubble", "BodyA", "HipsA", "HeadA0", "LegsA0", "PlayerArm0", "OnTopOfTerrainHand", "FaceA0" };

    public List<FAtlas> _atlases = new();
    public Dictionary<string, FAtlasElement> _allElementsByName = new();

    public FAtlasManager()
    {
        FAtlas builtIn = new FAtlas("Futile_BuiltIn");
        foreach (string name in builtInElements)
        {
            _allElementsByName[name] = builtIn.AddElement(name);
        }
        _atlases.Add(builtIn);
    }

    public FAtlas GetAtlasWithName(string name) => _atlases.Find(a => a.name == name);

    public FAtlasElement GetElementWithName(string elementName)
    {
        if (elementName != null && _allElementsByName.TryGetValue(elementName, out FAtlasElement element)) return element;
        throw new FutileException("Couldn't find element named '" + elementName + "'");
    }

    public FAtlas LoadImage(string imagePath)
    {
        return Load(imagePath, false);
    }

    public FAtlas LoadAtlas(string atlasPath)
    {
        return Load(atlasPath, true);
    }

    /// <summary>A path loaded before gives the same atlas again.</summary>
    private FAtlas Load(string path, bool readElementNames)
    {
        FAtlas atlas = GetAtlasWithName(path);
        if (atlas != null) return atlas;
        string file = Path.Combine(Futile.modFolder ?? "", path + ".png");
        if (!File.Exists(file)) throw new FileNotFoundException("Couldn't load the atlas image at " + file, file);
        atlas = new FAtlas(path);
        _allElementsByName[path] = atlas.AddElement(path);
        string listFile = Path.Combine(Futile.modFolder ?? "", path + ".txt");
        if (readElementNames && File.Exists(listFile))
        {
            string text = File.ReadAllText(listFile);
            MatchCollection keys = Regex.Matches(text, "\"([^\"]+?)(?:\\.png)?\"\\s*:\\s*\\{");
            IEnumerable<string> names = keys.Count > 0 ? MatchValues(keys) : text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string raw in names)
            {
                string name = raw.Trim();
                if (name.Length > 0) _allElementsByName[name] = atlas.AddElement(name);
            }
        }
        _atlases.Add(atlas);
        return atlas;
    }

    private static IEnumerable<string> MatchValues(MatchCollection matches)
    {
        foreach (Match match in matches)
        {
            if (match.Groups[1].Value != "frames" && match.Groups[1].Value != "meta") yield return match.Groups[1].Value;
        }
    }
}

public class FNode
{
    public float x;
    public float y;
    public float rotation;
    public float scaleX = 1f;
    public float scaleY = 1f;
    public float alpha = 1f;
    public bool isVisible = true;
    /// <summary>
    /// Never set in this stub, since adding a node to a container leaves it unchanged. In Futile, a
    /// node is on stage once it sits in a container that is itself on stage.
    /// </summary>
    public bool _isOnStage;
    public FContainer container;

    /// <summary>Reads scaleX, sets both scales.</summary>
    public float scale
    {
        get { return scaleX; }
        set
        {
            scaleX = value;
            scaleY = value;
        }
    }

    public void SetPosition(Vector2 pos)
    {
        x = pos.x;
        y = pos.y;
    }

    public void SetPosition(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public Vector2 GetPosition() => new Vector2(x, y);

    public void RemoveFromContainer()
    {
        container?.RemoveChild(this);
    }

    /// <summary>Moves this node just behind otherNode when both are in the same container.</summary>
    public void MoveBehindOtherNode(FNode otherNode)
    {
        if (container == null || otherNode.container != container) return;
        container._childNodes.Remove(this);
        container._childNodes.Insert(container._childNodes.IndexOf(otherNode), this);
    }

}

public class FContainer : FNode
{
    public List<FNode> _childNodes = new();

    public void AddChild(FNode node)
    {
        node.RemoveFromContainer();
        _childNodes.Add(node);
        node.container = this;
    }

    public void RemoveChild(FNode node)
    {
        if (node.container != this) return;
        _childNodes.Remove(node);
        node.container = null;
    }
}

public class FSprite : FNode
{
    public FAtlasElement element;
    public Color color = Color.white;
    public float anchorX = 0.5f;
    public float anchorY = 0.5f;

    public FSprite(string elementName, bool quadType = true)
    {
        element = Futile.atlasManager.GetElementWithName(elementName);
    }
}

public class TriangleMesh : FSprite
{
    public Triangle[] triangles;
    public Vector2[] vertices;
    public Vector2[] UVvertices;
    public bool flat;
    public bool smoothMesh;

    /// <summary>Vertex arrays as long as the highest triangle index + 1.</summary>
    public TriangleMesh(string elementName, Triangle[] triangles, bool flat, bool smoothMesh) : base(elementName, false)
    {
        this.triangles = triangles;
        this.flat = flat;
        this.smoothMesh = smoothMesh;
        int count = 0;
        foreach (Triangle t in triangles)
        {
            count = Math.Max(count, Math.Max(t.a, Math.Max(t.b, t.c)) + 1);
        }
        vertices = new Vector2[count];
        UVvertices = new Vector2[count];
    }

    public class Triangle
    {
        public int a;
        public int b;
        public int c;

        public Triangle(int a, int b, int c)
        {
            this.a = a;
            this.b = b;
            this.c = c;
        }
    }
}
