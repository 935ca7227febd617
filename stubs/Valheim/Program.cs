// Stand-in for the game (Valheim), which can't be had here: boots the engine stand-in, loads the
// plug-ins through the BepInEx stand-in, sets up the language and the start menu, then a world with
// the game's prefabs that the plug-in looks up, a player and a camera. A player drives it with typed
// commands, one a line, each followed by a few frames.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx.Bootstrap;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    public const float FrameTime = 0.02f;
    public const string Commands = "build, hover, attach <item>, use [shift|alt], scale +|-, destroy, status, wait <seconds>, quit";
    private static int s_built;

    public static void Main(string[] args)
    {
        int language = Array.IndexOf(args, "--language");
        Boot(AppContext.BaseDirectory, language >= 0 && language + 1 < args.Length ? args[language + 1] : "English");
        Console.WriteLine("Commands: " + Commands);
        // Unlike the game, which Unity runs frame after frame on its own, here the world stands
        // still between commands and moves on only in the frames that Boot and Run step.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
            Run(line);

        // On quit, as in Unity, every object is destroyed and hears OnDestroy.
        foreach (GameObject go in Engine.s_objects.ToList())
            Object.Destroy(go);
    }

    public static void Boot(string gameRootPath, string language)
    {
        Chainloader.Start(gameRootPath);
        Localization.instance.SetupLanguage(language);
        new GameObject("FejdStartup").AddComponent<FejdStartup>();
        Frames(1);

        GameObject[] items = { Item("Hammer"), Item("Stone"), Item("SurtlingCore"), Item("Chain"), Item("Amber"), Item("Resin"),
            Item("TrophyBoar"), Item("TrophyDeer"), Item("TrophyNeck"), Item("TrophyGreydwarf") };
        items[0].GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = Prefab("_HammerPieceTable", typeof(PieceTable)).GetComponent<PieceTable>();
        GameObject ravens = Prefab("Ravens");
        GameObject workbench = Prefab("piece_workbench", typeof(Piece), typeof(CraftingStation));
        var guidePoint = new GameObject("GuidePoint");
        guidePoint.transform.parent = workbench.transform;
        guidePoint.AddComponent<GuidePoint>().m_ravenPrefab = ravens;

        var main = new GameObject("_GameMain");
        main.SetActive(false);
        ObjectDB db = main.AddComponent<ObjectDB>();
        db.m_items.AddRange(items);
        db.m_recipes.Add(ScriptableObject.CreateInstance<Recipe>());
        main.AddComponent<ZNetScene>().m_prefabs.AddRange(items.Concat(new[] { Prefab("piece_stonecutter", typeof(Piece), typeof(CraftingStation)), workbench, ravens }));
        main.SetActive(true);

        new GameObject("Player").AddComponent<Player>();
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Hud").AddComponent<TextViewer>();
        Frames(10);
        Debug.Log($"ObjectDB holds {db.m_items.Count} items and {db.m_StatusEffects.Count} status effects");
    }

    private static GameObject Prefab(string name, params Type[] components)
    {
        var prefab = new GameObject(name) { m_asset = true };
        foreach (Type type in components)
            prefab.AddComponent(type);
        return prefab;
    }

    private static GameObject Item(string name)
    {
        GameObject prefab = Prefab(name, typeof(ItemDrop), typeof(Rigidbody), typeof(MeshRenderer), typeof(Collider));
        ItemDrop.ItemData item = prefab.GetComponent<ItemDrop>().m_itemData;
        item.m_shared.m_name = name;
        item.m_shared.m_icons = new[] { new Sprite { name = name } };
        item.m_dropPrefab = prefab;
        return prefab;
    }

    private static void Frames(int count)
    {
        // Every frame here advances by the fixed FrameTime of 0.02 s, while in Unity
        // Time.deltaTime varies from frame to frame; so "wait 1.5" steps exactly 75 frames.
        for (int i = 0; i < count; i++)
            Engine.Frame(FrameTime);
    }

    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string argument = words.ElementAtOrDefault(1);
        switch (words.FirstOrDefault())
        {
            case null:
                return;
            case "build":
                Build(argument);
                break;
            case "hover":
                Hoverable hoverable = Aimed<Hoverable>();
                Console.WriteLine(hoverable == null ? "Nothing there." : Regex.Replace($"Hover: {hoverable.GetHoverName()}\n{hoverable.GetHoverText()}", "<[^>]*>", ""));
                break;
            case "attach":
                Attach(argument);
                break;
            case "use":
                Use(argument);
                break;
            case "scale" when argument == "+" || argument == "-":
                Input.Press(argument == "+" ? KeyCode.Equals : KeyCode.Minus);
                Frames(1);
                Input.Release(argument == "+" ? KeyCode.Equals : KeyCode.Minus);
                ItemStand stand = Aimed<ItemStand>(true);
                Console.WriteLine(stand?.m_visual == null ? "No trophy there." : $"Trophy scale: {stand.m_visual.transform.localScale}");
                break;
            case "destroy":
                WearNTear piece = Aimed<WearNTear>();
                Console.WriteLine(piece == null ? "Nothing there." : $"Destroyed {piece.name}.");
                piece?.Destroy();
                break;
            case "status":
                Status();
                break;
            case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Frames((int)Math.Round(seconds / FrameTime));
                return;
            default:
                Console.WriteLine("Commands: " + Commands);
                return;
        }
        Frames(10);
    }

    // What the camera looks at within 10 m, searched from the object hit up through its parents,
    // or down through its children.
    public static T Aimed<T>(bool inChildren = false) where T : class
    {
        Transform camera = Camera.main.transform;
        if (!Physics.Raycast(new Ray(camera.position, camera.forward), out RaycastHit hit, 10f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            return null;
        for (Transform t = hit.transform; t != null; t = t.parent)
        {
            T found = inChildren ? t.GetComponentInChildren<T>(true) : t.GetComponent<T>();
            if (found != null)
                return found;
        }
        return null;
    }

    private static void Build(string pieceName)
    {
        PieceTable table = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
        GameObject prefab = pieceName == null ? table.m_pieces.LastOrDefault() : table.m_pieces.Find(p => p.name == pieceName);
        if (prefab == null)
        {
            Console.WriteLine("The Hammer has no such piece.");
            return;
        }

        // Each piece stands 3 m in front of the player, who then looks at it.
        var spot = new Vector3(4f * s_built++, 0f, 3f);
        Object.Instantiate(prefab, spot, Quaternion.identity);
        Player.m_localPlayer.transform.position = Camera.main.transform.position = spot - new Vector3(0f, 0f, 3f);
        Piece piece = prefab.GetComponent<Piece>();
        string resources = string.Join(", ", piece.m_resources.Select(r => $"{r.m_resItem.name} x{r.m_amount}" + (r.m_recover ? "" : " (not recovered)")));
        Console.WriteLine($"Built {Localization.instance.Localize(piece.m_name)} at {spot}. Station: {(piece.m_craftingStation != null ? piece.m_craftingStation.name : "none")}. Resources: {resources}.");
    }

    private static void Attach(string itemName)
    {
        GameObject prefab = itemName == null ? null : ObjectDB.instance.GetItemPrefab(itemName);
        Interactable target = Aimed<Interactable>();
        if (prefab == null || target == null)
        {
            Console.WriteLine(prefab == null ? $"No such item: {itemName}" : "Nothing there.");
            return;
        }

        ItemDrop.ItemData item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
        item.m_dropPrefab = prefab;
        target.UseItem(Player.m_localPlayer, item);
    }

    private static void Use(string modifier)
    {
        Interactable target = Aimed<Interactable>();
        if (target == null)
        {
            Console.WriteLine("Nothing there.");
            return;
        }

        KeyCode? key = modifier == "shift" ? KeyCode.LeftShift : modifier == "alt" ? KeyCode.LeftAlt : null;
        if (key.HasValue)
            Input.Press(key.Value);
        target.Interact(Player.m_localPlayer, false, false);
        if (key.HasValue)
            Input.Release(key.Value);
    }

    private static void Status()
    {
        Console.WriteLine("Status effects: " + string.Join(", ", Player.m_localPlayer.GetSEMan().GetStatusEffects()
            .Select(se => $"{Localization.instance.Localize(se.m_name)} ({se.name}, {se.m_ttl - se.m_time:0} s left)")));
        Console.WriteLine("Items in the world: " + string.Join(", ", Engine.Live<ItemDrop>().Select(item => $"{item.name} x{item.m_itemData.m_stack} at {item.transform.position}")));
        Renderer renderer = Aimed<Piece>()?.GetComponent<Renderer>();
        if (renderer != null)
            Console.WriteLine($"{renderer.name} glows {renderer.materials[0].GetColor("_EmissionColor")}");
    }
}
