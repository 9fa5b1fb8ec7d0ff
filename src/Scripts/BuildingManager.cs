/*
 * Keeps the world's placed buildings, writes their blocks into voxel chunks and tracks each one
 * from ghost outline to finished structure. Add checks the rotated blueprint size against the
 * target box, records the instance, writes either ghost cells (PlaceBuilding) or solid ones
 * (PlaceAndFinishBuilding), then raises OnStart. The player fills ghosts one by one through
 * PlaceBuildingBlock, which counts RestBlocks down and opens neighbouring cells, while
 * FinishBuilding converts all remaining ghosts at once. Each frame the nearest unfinished building
 * drives the Hint marker. Building lists and per-name purchase counts go to Pref, and purchases
 * raise the limit CheckCost enforces.
 */
using Libs;
using Libs.Unity;
using Libs.Unity.Attributes;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System;
using System.Collections;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;
using Config = Voxel.Config;
using Debug = MyDebuger.Debuger;

public class BuildingManager : YcBehaviour, IEnumerable<BuildingInstance>, ISavable
{

    /// <summary>
    /// Moved by UpdateNearBuilding to the first target cell of the nearest unfinished building, and
    /// hidden when there is none.
    /// </summary>
    public GameObject Hint;
    public UnityEngine.TextAsset Csv;

    [System.Serializable]
    public class BuildingConfig
    {
        public string FileName;
        public string BuildingName;
        public string BuildingType;
        public int Level;
        public int MaxNum;
        public int CostGold;
        public int CostGem;
        public int GainExp;
        public int GainGold;
        public BuildingConfig()
        {
        }
    }

    public List<string> BuildingList;

    /* 存储建筑物信息 */
    public Voxel.Module.Building.BuildingRepertory Repertory;

    [MonoBean]
    protected UnityWorld _world;

    [MonoBean]
    private Player _player;

    [SerializeField]
    [Persistent]
    private List<BuildingInstance> _buildings;

    [MonoBean]
    private Achievement _achievement;

    /// <summary>
    /// Set by PlaceBuildingBlock so OnFillBuildingBlock knows whose target list to extend; it must
    /// be assigned before the broadcast.
    /// </summary>
    private BuildingInstance _building;
    private BuildingInstance _nearBuilding;

    public event System.Action<BuildingInstance> OnStart;
    public event System.Action<BuildingInstance> OnRemove;
    /// <summary>
    /// Raised whenever RestBlocks reaches zero; Awake's handler grants the rewards and saves.
    /// </summary>
    public event System.Action<BuildingInstance> OnFinish;
    public event System.Action<BuildingInstance> NearChanged;
    /// <summary>
    /// Optional filter for IsLock: null passes every building, and a rejected building counts as
    /// locked.
    /// </summary>
    public static Func<BuildingInfo, bool> Limit;

    /// <summary>
    /// Live purchase counts by name; _buyBuildingNum is only its serialized mirror, rebuilt in
    /// Save.
    /// </summary>
    private Dictionary<string, NamePair> _buildingBuyDict;
    private List<NamePair> _buyBuildingNum = new List<NamePair>();
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    public int GetCount(string building)
    {
        return _buildings.FindAll(b => b.Name == building).Count;
    }
    public BuildingInstance Find(Vector3i location)
    {
        return _buildings.Find(state => state.Bounds.Contains(location));
    }
    /// <summary>
    /// A box is available only between height 1 and Config.ChunkY and when its footprint overlaps
    /// no existing building at any height.
    /// </summary>
    public bool Available(Bounds b)
    {
        if (b.max.y > Config.ChunkY)
        {
            return false;
        }

        if (b.min.y < 1)
        {
            return false;
        }
        // Stretching the box to height 10000 about its centre makes buildings above or below in
        // the same columns count as overlaps.
        b = new Bounds(b.center, new Vector3(b.size.x, 10000, b.size.z));
        foreach (var building in _buildings)
        {
            if (building.Bounds.Intersects(b))
            {
                return false;
            }
        }
        return true;
    }
    public BuildingInstance Add(Vector3i from, Vector3i to, int rotation, BuildingInfo buildingInfo, bool finish = false)
    {
        //真实建造
        var blocks = buildingInfo.Data.Blocks;
        // Rotating the blueprint dimensions by the yaw and taking absolute values gives the placed
        // size: a 4×3×2 blueprint at 90 degrees becomes 2×3×4. to - from must match it, so to must
        // exceed from on every axis.
        var rotatedSize = Quaternion.Euler(0, rotation, 0) * new Vector3(blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2));
        rotatedSize.x = Mathf.Abs(rotatedSize.x);
        rotatedSize.y = Mathf.Abs(rotatedSize.y);
        rotatedSize.z = Mathf.Abs(rotatedSize.z);
        if (rotatedSize != to - from)
        {
            Debug.Log((Quaternion.Euler(0, rotation, 0) * new Vector3(blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2))));
            Debug.Log(to - from);
            throw new System.Exception();
        }

        var building = new BuildingInstance(buildingInfo, new Vector3i(Mathf.Min(from.x, to.x), Mathf.Min(from.y, to.y), Mathf.Min(from.z, to.z)), new Vector3i(Mathf.Max(from.x, to.x), Mathf.Max(from.y, to.y), Mathf.Max(from.z, to.z)), rotation);
        _buildings.Add(building);
        // With finish set, OnFinish is raised inside PlaceAndFinishBuilding, before OnStart below.
        if (!finish)
        {
            PlaceBuilding(building, blocks);
        }
        else
        {
            PlaceAndFinishBuilding(building, blocks);
        }

        if (OnStart != null)
            OnStart(building);
        return building;
    }
    /// <summary>
    /// OnRemove runs while the instance is still listed and its blocks still stand. Only cells
    /// flagged Building are cleared, so terrain inside the box stays.
    /// </summary>
    public void Remove(BuildingInstance building)
    {
        if (this.OnRemove != null)
            this.OnRemove(building);
        Vector3i.CubeLoop(building.From, building.To, pos =>
        {
            if ((_world.State[pos] & BlockState.Building) == BlockState.Building)
            {
                _world.Block[pos] = 0;
                _world.State[pos] = BlockState.Air;
            }
        });
        _buildings.Remove(building);
    }
    /// <summary>
    /// Maps a local offset in the placed box to an index in the unrotated blueprint, turning about
    /// the vertical axis; y passes through. With size 4×3×2 at 180, offset (0,0,0) reads blueprint
    /// cell (3,0,1). Any other angle left after the modulo returns the offset unchanged.
    /// </summary>
    private static Vector3i Rotate(Vector3i v, Vector3i size, int r)
    {
        r %= 360;

        if (r == 0)
        {
            return v;
        }
        if (r == 90)
        {
            return new Vector3i(size.x - 1 - v.z, v.y, v.x);
        }
        if (r == 180)
        {
            return new Vector3i(size.x - 1 - v.x, v.y, size.z - 1 - v.z);
        }
        if (r == 270)
        {
            return new Vector3i(v.z, v.y, size.z - 1 - v.x);
        }
        return v;
    }
    /// <summary>
    /// Writes the blueprint directly as solid finished cells, fills the ground beneath, then zeroes
    /// RestBlocks and raises OnFinish.
    /// </summary>
    private void PlaceAndFinishBuilding(BuildingInstance buildingInstance, byte[,,] blocks)
    {
        var min = buildingInstance.From;
        var max = buildingInstance.To;
        var rot = buildingInstance.Rotation;
        var size = new Vector3i(blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2));
        Vector2i.RectLoop(new Vector2i(min.x, min.z), new Vector2i(max.x, max.z), ij =>
        {
            var x = ij.x;
            var z = ij.y;
            int fly = buildingInstance.From.y;
            // Chunks are looked up by world column; fillpos wraps x and z into local range with a
            // modulo that stays non-negative: for a width of 16, x = -3 gives 13 and x = 35 gives
            // 3.
            var chunk = _world.Chunk[x, 0, z];
            var m = Rotate(new Vector3i(x - min.x, 0, z - min.z), size, rot);
            byte bottom = blocks[m.x, m.y, m.z];
            var fillpos = new Vector3i((Config.ChunkX + x % Config.ChunkX) % Config.ChunkX, fly, (Config.ChunkZ + z % Config.ChunkZ) % Config.ChunkZ);
            if (chunk.GetBlock(fillpos.x, fillpos.y, fillpos.z) == 0)
            {
                _world.RemoveBlock(x, fly, z);
            }
            if (bottom != 0)
            {
                buildingInstance.BuildingCubes.Add(new Vector3i(x, fly, z));
            }
            chunk.SetBlock(fillpos.x, fillpos.y, fillpos.z, bottom);
            chunk.SetState(fillpos.x, fillpos.y, fillpos.z, bottom != 0 ? BlockState.Building | BlockState.Finish | BlockState.Solid : BlockState.Air);
            // Layers above the bottom, up to but not including To.y, come from the rotated
            // blueprint; empty blueprint cells become air.
            for (var j = min.y + 1; j < max.y; j++)
            {
                m = Rotate(new Vector3i(x - min.x, j - min.y, z - min.z), size, rot);
                var b = blocks[m.x, m.y, m.z];
                chunk.SetBlock(fillpos.x, j, fillpos.z, b);
                chunk.SetState(fillpos.x, j, fillpos.z, b != 0 ? BlockState.Building | BlockState.Finish | BlockState.Solid : BlockState.Air);
            }
        });
        // Every empty cell from height 1 up to just below From.y is filled with the column's block
        // at height 1, or BlockInfo.TUDI when that is empty, with state taken from that block's
        // definition.
        for (int x = buildingInstance.From.x; x < buildingInstance.To.x; x++)
        {
            for (int z = buildingInstance.From.z; z < buildingInstance.To.z; z++)
            {
                var chunk = _world.Chunk[x, 0, z];
                var fillpos = new Vector3i((Config.ChunkX + x % Config.ChunkX) % Config.ChunkX, 1, (Config.ChunkZ + z % Config.ChunkZ) % Config.ChunkZ);
                byte bottom = chunk.GetBlock(fillpos.x, 1, fillpos.z);
                if (bottom == 0)
                    bottom = BlockInfo.TUDI;
                for (int y = 1; y < buildingInstance.From.y; y++)
                {
                    if (chunk.GetBlock(fillpos.x, y, fillpos.z) == 0)
                    {
                        chunk.SetBlock(fillpos.x, y, fillpos.z, bottom);
                        chunk.SetState(fillpos.x, y, fillpos.z, Voxel.World.Block.BlockDef.List[bottom].State);
                    }
                }
            }
        }
        // Zeroing RestBlocks makes Finish true so OnFinish fires; the targets recorded above are
        // dropped.
        buildingInstance.RestBlocks = 0;
        buildingInstance.BuildingCubes.Clear();
        if (buildingInstance.Finish && OnFinish != null)
        {
            OnFinish(buildingInstance);
        }
    }
    /// <summary>
    /// Same layout as PlaceAndFinishBuilding, but non-empty cells become ghosts and RestBlocks
    /// keeps the blueprint count. Bottom ghosts carry Finish and enter BuildingCubes, so they are
    /// fillable first; upper ghosts start Pending and open only through OnFillBuildingBlock.
    /// </summary>
    private void PlaceBuilding(BuildingInstance buildingInstance, byte[,,] blocks)
    {
        var min = buildingInstance.From;
        var max = buildingInstance.To;
        var rot = buildingInstance.Rotation;
        var size = new Vector3i(blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2));
        Vector2i.RectLoop(new Vector2i(min.x, min.z), new Vector2i(max.x, max.z), ij =>
        {
            var x = ij.x;
            var z = ij.y;
            int fly = buildingInstance.From.y;
            var chunk = _world.Chunk[x, 0, z];
            var m = Rotate(new Vector3i(x - min.x, 0, z - min.z), size, rot);
            byte bottom;
            try
            {
                bottom = blocks[m.x, m.y, m.z];
            }
            catch (System.Exception e)
            {
                Debug.Log(m);
                Debug.Log(new Vector3(blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2)));
                throw e;
            }
            var fillpos = new Vector3i((Config.ChunkX + x % Config.ChunkX) % Config.ChunkX, fly, (Config.ChunkZ + z % Config.ChunkZ) % Config.ChunkZ);
            if (chunk.GetBlock(fillpos.x, fillpos.y, fillpos.z) == 0)
            {
                _world.RemoveBlock(x, fly, z);
            }
            if (bottom != 0)
            {
                buildingInstance.BuildingCubes.Add(new Vector3i(x, fly, z));
            }
            chunk.SetBlock(fillpos.x, fillpos.y, fillpos.z, bottom);
            chunk.SetState(fillpos.x, fillpos.y, fillpos.z, bottom != 0 ? BlockState.Building | BlockState.Ghost | BlockState.Finish : BlockState.Air);
            for (var j = min.y + 1; j < max.y; j++)
            {
                m = Rotate(new Vector3i(x - min.x, j - min.y, z - min.z), size, rot);
                var b = blocks[m.x, m.y, m.z];
                chunk.SetBlock(fillpos.x, j, fillpos.z, b);
                chunk.SetState(fillpos.x, j, fillpos.z, b != 0 ? BlockState.Building | BlockState.Pending | BlockState.Ghost : BlockState.Air);
            }
        });

        for (int x = buildingInstance.From.x; x < buildingInstance.To.x; x++)
        {
            for (int z = buildingInstance.From.z; z < buildingInstance.To.z; z++)
            {
                var chunk = _world.Chunk[x, 0, z];
                var fillpos = new Vector3i((Config.ChunkX + x % Config.ChunkX) % Config.ChunkX, 1, (Config.ChunkZ + z % Config.ChunkZ) % Config.ChunkZ);
                byte bottom = chunk.GetBlock(fillpos.x, 1, fillpos.z);
                if (bottom == 0)
                    bottom = BlockInfo.TUDI;
                for (int y = 1; y < buildingInstance.From.y; y++)
                {
                    if (chunk.GetBlock(fillpos.x, y, fillpos.z) == 0)
                    {
                        chunk.SetBlock(fillpos.x, y, fillpos.z, bottom);
                        chunk.SetState(fillpos.x, y, fillpos.z, Voxel.World.Block.BlockDef.List[bottom].State);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Broadcast callback for cells around a freshly placed block. A Building cell lacking Finish,
    /// a Pending ghost, becomes fillable and joins _building's targets, so the structure opens
    /// upward from placed blocks. Errors are only logged, and true is returned either way.
    /// </summary>
    private bool OnFillBuildingBlock(Vector3i pos, int step)
    {
        try
        {
            var s = _world.State[pos];
            if (s.HasFlag(BlockState.Building) && !s.HasFlag(BlockState.Finish))
            {
                _building.BuildingCubes.Add(pos);
                _world.State[pos] = BlockState.Building | BlockState.Ghost | BlockState.Finish;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e);
        }
        return true;
    }
    /// <summary>
    /// Fills one ghost cell using the block id already stored there and returns that id, or 0 when
    /// the position is outside the bounds or the item's Use fails.
    /// </summary>
    public int PlaceBuildingBlock(Vector3i position, BuildingInstance building, int index)
    {
        Debug.Log("PlaceBuildingBlock");

        _building = building;
        var b = building.Bounds;
        if (!b.Contains(position))
        {
            return 0;
        }
        var block = _world.Block[position];
        // A block item carrying the ghost's id goes into the hand slot with InBuilding set, and
        // the placement itself runs through the item's Use on the player.
        var item = new BlockItem
        {
            Info = new Item.ItemInfo
            {
                Type = "Block",
                MetaInfo = block
            }
        };

        _player.Equip[_player.Equip.OnHand] = item;
        _player.Equip.InBuilding = true;
        if (!item.Use(_player))
        {
            return 0;
        }
        Debug.Log(position);
        // On success the cell turns solid, leaves the targets, and the 2×2×2 broadcast promotes
        // adjacent pending ghosts before RestBlocks is counted down.
        _world.State[position] = BlockState.Building | BlockState.Finish | BlockState.Solid;
        building.BuildingCubes.Remove(position);
        GameUtils.Broadcast(position, new Bounds(position, new Vector3(2, 2, 2)), OnFillBuildingBlock);
        building.RestBlocks--;
        if (building.Finish && OnFinish != null)
        {
            OnFinish(building);
        }
        return block;
    }
    /// <summary>
    /// Converts every cell holding all of Building, Ghost and Finish, or all of Building, Pending
    /// and Ghost, to solid, taking one from RestBlocks per cell; HasFlag with combined flags needs
    /// every bit. Unless the count lands exactly on zero, 'Not Finished!' is thrown and converted
    /// cells stay solid. A null building does nothing.
    /// </summary>
    public void FinishBuilding(BuildingInstance building)
    {

        if (building == null) return;
        Debug.Log("Finish:" + building.Name);
        for (int x = building.From.x; x < building.To.x; x++)
        {
            for (int z = building.From.z; z < building.To.z; z++)
            {
                var chunk = _world.Chunk[x, 0, z];
                var p = new Vector3i((Config.ChunkX + x % Config.ChunkX) % Config.ChunkX, 0, (Config.ChunkZ + z % Config.ChunkZ) % Config.ChunkZ);
                for (int y = building.From.y; y < building.To.y; y++)
                {
                    var state = chunk.GetState(p.x, y, p.z);
                    if (state.HasFlag(BlockState.Building | BlockState.Ghost | BlockState.Finish) || state.HasFlag(BlockState.Building | BlockState.Pending | BlockState.Ghost))
                    {
                        chunk.SetState(p.x, y, p.z, BlockState.Building | BlockState.Finish | BlockState.Solid);
                        building.RestBlocks--;
                    }
                }
            }
        }
        if (building.RestBlocks != 0)
        {
            throw new System.Exception("Not Finished!");
        }

        building.BuildingCubes.Clear();
        if (building.Finish && OnFinish != null)
        {
            OnFinish(building);
        }
    }
    /// <summary>
    /// Returns the unfinished building nearest to location, or null. SqrDistance is squared yet
    /// compared with max directly, so the default 9999 reaches about 100 units; a point inside
    /// bounds scores 0. Finished buildings score float.MaxValue and never win, and ties keep the
    /// earlier one.
    /// </summary>
    public BuildingInstance FindNearBuilding(Vector3 location, float max = 9999f)
    {
        BuildingInstance building = null;
        var distance = max;
        for (int i = 0; i < _buildings.Count; i++)
        {
            BuildingInstance b = _buildings[i];
            var d = !b.Finish ? b.Bounds.SqrDistance(location) : float.MaxValue;
            if (distance > d)
            {
                building = b;
                distance = d;
            }
        }
        return building;
    }
    public void RemoveBuilding(Vector3i location)
    {
        var b = Find(location);
        Remove(b);
    }

    /// <summary>
    /// Blueprints are initialised and state loaded before handlers attach. Handlers run in the
    /// order added, so the logging handlers at the end follow the saving ones.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        for (int i = 0; i < Repertory.Buildings.Count; i++)
        {
            Repertory.Buildings[i].Init();
        }
        Load();
        OnStart += state =>
        {
            Debug.Log("Building Start:" + state.Name);
            _player.Save();
            this.Save();
        };
        OnFinish += state =>
        {
            // A name missing from Repertory gives a fallback reward of 10 gold and 5 experience.
            var bi = Repertory[state.Name];
            if (bi == null)
            {
                _player.Backpack.Gold += 10;
                _player.Backpack.Gem += 0;
                _player.Exp += 5;
            }
            else
            {
                _player.Backpack.Gold += bi.GainGold;
                _player.Backpack.Gem += bi.GainGem;
                _player.Exp += bi.GainExp;
            }
            _player.Save();
            this.Save();
        };
        this.TimeTask(3f, () =>
        {
            this.Save();
            return true;
        });
        Hint.SetActiveRecursively(false);
        OnStart += state =>
        {
            UnityEngine.Debug.Log("zorn---StartBuilding:"+state.Name);
        };
        OnFinish += state =>
        {
            UnityEngine.Debug.Log("zorn---FinishBuilding:" + state.Name);
        };
    }
    /// <summary>
    /// A different instance, compared by reference, raises NearChanged with the new value, possibly
    /// null; the same one does nothing.
    /// </summary>
    public BuildingInstance NearBuilding
    {
        get
        {
            return _nearBuilding;
        }
        set
        {
            if (value != _nearBuilding)
            {
                _nearBuilding = value;
                if (NearChanged != null)
                {
                    NearChanged(_nearBuilding);
                }
            }
        }
    }
    /// <summary>
    /// Called from Update each frame. Hint moves to the centre of the first target cell, and
    /// SetActiveRecursively runs only when visibility changes.
    /// </summary>
    private void UpdateNearBuilding()
    {
        NearBuilding = FindNearBuilding(_player.Position);
        var active = false;
        if (_nearBuilding != null && _nearBuilding.BuildingCubes.Count != 0)
        {
            active = true;
            var newpos = _nearBuilding.BuildingCubes[0];
            if (Hint.transform.position != newpos)
            {
                Hint.transform.position = GameUtils.ToBlockCenter(newpos);
            }
        }
        if (Hint.active != active)
        {
            Hint.SetActiveRecursively(active);
        }
    }
    public void Update()
    {
        UpdateNearBuilding();
    }
    /// <summary>
    /// Conditional on UNITY_EDITOR, so calls are dropped from other builds.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void UpdateBuildingArea()
    {
        foreach (var building in _buildings)
        {
            building.DrawDebug();
        }
    }

    /// <summary>
    /// After the normal Save, an XML copy of the list is written under "BuildingState", without the
    /// world prefix Save and Load use, and Pref is flushed.
    /// </summary>
    public void OnDestroy()
    {
        Save();
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<BuildingInstance>));
        StringBuilder xmlObj = new StringBuilder();
        StringWriter xmlWriter = new StringWriter(xmlObj);
        xmlSerializer.Serialize(xmlWriter, _buildings);
        Pref.SetString("BuildingState", xmlObj.ToString());
        Pref.Save();
    }

    public IEnumerator<BuildingInstance> GetEnumerator()
    {
        return _buildings.GetEnumerator();
    }

    /// <summary>
    /// Requires level, gold and gems, and a placed count still below GetMaxCount; nothing is
    /// deducted here.
    /// </summary>
    public bool CheckCost(BuildingInfo buildingInfo)
    {
        return _player.Level >= buildingInfo.Level &&
            _player.Backpack.Gold >= buildingInfo.CostGold &&
            _player.Backpack.Gem >= buildingInfo.CostGem &&
            GetCount(buildingInfo.BuildingName) < GetMaxCount(buildingInfo);

    }
    /// <summary>
    /// Parses as (building != null &amp;&amp; filter passes) ? level too low : true. Null or
    /// Limit-rejected buildings are locked; otherwise a level-3 building is locked at player level
    /// 2 and open at 3.
    /// </summary>
    public bool IsLock(BuildingInfo building)
    {
        return building != null && (Limit == null || Limit(building)) ? _player.Level < building.Level : true;
    }        

    /// <summary>
    /// Guide mode starts empty and reads nothing. Otherwise buildings come from this world's key
    /// and purchases from one shared key; a duplicate saved name makes Dictionary.Add throw.
    /// </summary>
    public void Load()
    {
        if (UnityWorld.GuideMode)
        {
            _buildings = new List<BuildingInstance>();
            _buyBuildingNum = new List<NamePair>();
            _buildingBuyDict = new Dictionary<string, NamePair>();
            return;
        }

        string key = _world.WorldName + "-BuildingState";
        if (Pref.HasKey(key))
            _buildings = Pref.GetObj<List<BuildingInstance>>(key);
        else
            _buildings = new List<BuildingInstance>();

        if (Pref.HasKey("BuyBuildingNum"))
            _buyBuildingNum = Pref.GetObj<List<NamePair>>("BuyBuildingNum");
        else
            _buyBuildingNum = new List<NamePair>();


        _buildingBuyDict = new Dictionary<string, NamePair>();
        for (int i = 0; i < _buyBuildingNum.Count; i++)
        {
            var b = _buyBuildingNum[i];
            _buildingBuyDict.Add(b.Name, b);
        }
    }

    /// <summary>
    /// The purchase list is rebuilt from the dictionary before writing; guide mode writes nothing.
    /// </summary>
    public void Save()
    {
        if (UnityWorld.GuideMode)
        {
            return;
        }
        Pref.SetObj<List<BuildingInstance>>(string.Format("{0}-BuildingState", _world.WorldName), _buildings);
        _buyBuildingNum = new List<NamePair>();
        foreach (var pair in _buildingBuyDict)
        {
            _buyBuildingNum.Add(pair.Value);
        }
        Pref.SetObj<List<NamePair>>("BuyBuildingNum", _buyBuildingNum);
    }
    
    /// <summary>
    /// Grows by LevelNum per player level above the building's level, plus purchases: MaxNum 2,
    /// LevelNum 1, building level 3, player level 5 and 1 purchase give 2 + 2 + 1 = 5. Only the
    /// branch without purchases is clamped at 0.
    /// </summary>
    public int GetMaxCount(BuildingInfo building)
    {
        NamePair ret = null;
        if (_buildingBuyDict.TryGetValue(building.BuildingName, out ret))
        {
            return building.MaxNum + (_player.Level - building.Level) * building.LevelNum + ret.Count;
        }
        return Mathf.Max(building.MaxNum + (_player.Level - building.Level) * building.LevelNum, 0); 
    }
    
    /// <summary>
    /// Adds one purchased slot for the name, starting new entries at 1, and saves immediately.
    /// </summary>
    public void BuyBuiding(BuildingInfo building)
    {
        NamePair b = null;
        if (_buildingBuyDict.TryGetValue(building.BuildingName, out b))
        {
            b.Count++;
        }
        else
        {
            _buildingBuyDict[building.BuildingName] = new NamePair { Name = building.BuildingName, Count = 1 };
        }
        this.Save();
        UnityEngine.Debug.Log("zorn---BuyBuilding:"+building.BuildingName);
    }
    /// <summary>
    /// Same as BuyBuiding, keyed by name alone and without the log.
    /// </summary>
    public void BuyBuilding(string buildingName)
    {
        NamePair b = null;
        if (_buildingBuyDict.TryGetValue(buildingName, out b))
        {
            b.Count++;
        }
        else
        {
            _buildingBuyDict[buildingName] = new NamePair { Name = buildingName, Count = 1 };
        }
        this.Save();
    }
}

// Outside BuildingManager: Mono's XmlSerializer refuses a type nested in a class that is IEnumerable without Add.
[System.Serializable]
public class NamePair
{
    public string Name;
    public int Count;
    public NamePair()
    {
    }
}
