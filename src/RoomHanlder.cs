using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Domain;
using State;
using Tree;
using Tree.Nodes;
using UnityEngine;

/// <summary>
/// One floor of the tree, the object "Trunk/Hole/&lt;floor key&gt;" of a floor item. The floor's bad
/// and good prefabs are laid into it; thing n of the floor is the sprite "n_Bad" under the bad
/// prefab's "Objects" and "n_Good" under the good one's. A thing is fixed once its number is in
/// the floor's Fixed keys of the save.
/// </summary>
public class RoomHanlder : MonoBehaviour
{
    /// <summary>
    /// Floor keys from the top of the tree down. The last one, the ground floor, is fixed first,
    /// so the active index moves from FLOORS.Length - 1 toward 0.
    /// </summary>
    public static readonly string[] FLOORS = { "Attick", "Greenhouse", "Bedroom", "Entrance", "BoilerRoom", "Basement" };

    public static readonly Dictionary<string, FloorDescriptor> FloorDescriptors = new Dictionary<string, FloorDescriptor>
    {
        {"Attick", new FloorDescriptor {achievmentId = GPGSIds.achievement_attick, Bad = () => AttickBadMechanicNode.Instance.Prefab, Good = () => AttickGoodMechanicNode.Instance.Prefab}},
        {"Greenhouse", new FloorDescriptor {achievmentId = GPGSIds.achievement_greenhouse, Bad = () => GreenhouseBadMechanicNode.Instance.Prefab, Good = () => GreenhouseGoodMechanicNode.Instance.Prefab}},
        {"Bedroom", new FloorDescriptor {achievmentId = GPGSIds.achievement_bedroom, Bad = () => BedroomBadMechanicNode.Instance.Prefab, Good = () => BedroomGoodMechanicNode.Instance.Prefab}},
        {"Entrance", new FloorDescriptor {achievmentId = GPGSIds.achievement_entrance, Bad = () => EntranceBadMechanicNode.Instance.Prefab, Good = () => EntranceGoodMechanicNode.Instance.Prefab}},
        {"BoilerRoom", new FloorDescriptor {achievmentId = GPGSIds.achievement_boiler_room, Bad = () => BoilerRoomBadMechanicNode.Instance.Prefab, Good = () => BoilerRoomGoodMechanicNode.Instance.Prefab}},
        {"Basement", new FloorDescriptor {achievmentId = GPGSIds.achievement_basement, Bad = () => BasementBadMechanicNode.Instance.Prefab, Good = () => BasementGoodMechanicNode.Instance.Prefab}}
    };

    /// <summary>
    /// The bad prefab of each floor; its "Objects" child holds the sprites "1_Bad" to "N_Bad".
    /// </summary>
    public static readonly Dictionary<string, Func<Transform>> BadFactory = FLOORS.ToDictionary(key => key, key => FloorDescriptors[key].Bad);

    private readonly List<EntityDecriptor> _things = new List<EntityDecriptor>();
    private Transform _bad;

    /// <summary>
    /// The FLOORS index of the floor being fixed: the lowest floor not complete yet, or 0, the top
    /// floor, once every floor below it is.
    /// </summary>
    public static int GetActiveIndex()
    {
        for (var index = FLOORS.Length - 1; index > 0; index--)
        {
            if (GetFixedKeys(FLOORS[index]).Count < GetSize(FLOORS[index]))
            {
                return index;
            }
        }
        return 0;
    }

    /// <summary>
    /// Lays the floor's prefabs into the room on the first call, then shows every thing as the
    /// save has it: fixed things good, the others bad. A complete floor hides its whole bad layer,
    /// as FixView does when the floor gets done.
    /// </summary>
    public void Init()
    {
        if (_bad == null)
        {
            Build();
        }
        var fixedKeys = GetFixedKeys(name);
        for (var i = 0; i < _things.Count; i++)
        {
            var isFixed = fixedKeys.Contains(GetThingKey(i + 1));
            _things[i].EnableBadSprites(!isFixed);
            _things[i].EnableGoodSprites(isFixed);
        }
        _bad.gameObject.SetActive(fixedKeys.Count < GetSize(name));
    }

    private void Build()
    {
        var floor = FloorDescriptors[name];
        _bad = Instantiate(floor.Bad(), transform);
        var good = Instantiate(floor.Good(), transform);
        var bads = GetSpritesByName(_bad);
        var goods = GetSpritesByName(good);
        for (var number = 1; bads.ContainsKey(number + "_Bad"); number++)
        {
            _things.Add(new EntityDecriptor
            {
                Bad = bads[number + "_Bad"],
                Good = goods[number + "_Good"]
            });
        }
    }

    private static Dictionary<string, tk2dSprite> GetSpritesByName(Transform layer)
    {
        return layer.Find("Objects").GetComponentsInChildren<tk2dSprite>(true)
            .ToDictionary(sprite => sprite.CurrentSprite.name);
    }

    /// <summary>
    /// Fixed things over all things of this floor: 3 of 4 gives 0.75.
    /// </summary>
    public float GetCompletePercent()
    {
        var values = GetCompleteValues();
        return (float) values[0] / values[1];
    }

    /// <summary>
    /// { fixed things, all things } of this floor.
    /// </summary>
    public int[] GetCompleteValues()
    {
        return new[] {GetFixedKeys(name).Count, GetSize(name)};
    }

    /// <summary>
    /// Numbers of the things still to fix on this floor, lowest first.
    /// </summary>
    public IEnumerable<int> GetThingsToFix()
    {
        var fixedKeys = GetFixedKeys(name);
        return Enumerable.Range(1, GetSize(name)).Where(number => !fixedKeys.Contains(GetThingKey(number)));
    }

    /// <summary>
    /// Scrolls to the active floor, then zooms in on the thing and opens the fix view over it. The
    /// tree stays locked on the thing until FixView has revealed it fixed.
    /// </summary>
    public void StartFixing(int thingIndex)
    {
        var desc = _things[thingIndex - 1];
        TreeView.Lock(desc);
        var treeView = TreeView.Instance;
        treeView.ScrollToActiveFloorAndDo(() =>
        {
            treeView.FixView.SetUp(this, name, GetThingKey(thingIndex));
            treeView.FixView.FixPrepZoomIn(desc);
        });
    }

    private static string GetThingKey(int thingIndex)
    {
        return thingIndex.ToString();
    }

    private static int GetSize(string floorKey)
    {
        return StateHolder.Instance.Index.floorSizes[floorKey];
    }

    private static List<string> GetFixedKeys(string floorKey)
    {
        JsonFloorState floorState;
        StateHolder.Instance.Save.TreeState.FloorStates.TryGetValue(floorKey, out floorState);
        return floorState == null ? new List<string>() : floorState.Fixed;
    }
}
