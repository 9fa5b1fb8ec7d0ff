/*
 * Turns clicks and long presses on a block's collider into world edits. Awake finds the shared
 * UnityWorld once and subscribes OnSelect, OnClick and OnHold to the InteractAble component.
 * Position moves the collider to the block centre, and Direct is the offset added to Position to
 * get the neighbouring cell where new items go. Clicking with an empty hand removes the block;
 * otherwise UseItem dispatches by item type to AddBlock, AddPlant or AddAnimal, and each consumes
 * the item via Use before changing the world and raising its static event. Holding removes plain
 * blocks, or handles building cells.
 */
using System;
using System.Collections.Generic;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;
using Voxel.World.Block;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(InteractAble))]
[RequireComponent(typeof(AudioSource))]
public class CubeSelector : YcBehaviour
{
    [MonoBean]
    BuildingManager _buildingManager;
    [MonoBean]
    ActorManager _actorManager;
    [MonoBean]
    Sounds _sounds;
    [MonoBean]
    YesNoDialog _dialog;
    AudioSource _source;
    /// <summary>
    /// Static so every selector shares one world lookup, done by whichever Awake runs first.
    /// </summary>
    static UnityWorld _world;
    /// <summary>
    /// 启用点击
    /// </summary>
    public static bool EnableClick = true;
    /// <summary>
    /// 允许长按
    /// </summary>
    public static bool EnableHold = true;
    /// <summary>
    /// 固定位置
    /// </summary>
    public static bool FixedPosition = false;
    public static event Action PlantAdded;
    public static event Action BlockAdded;
    public static event Action AnimalAdded;
    public AudioClip RemoveBlockSound;
    public Vector3i Direct;
    Vector3i _position;
    public Vector3i Position
    {
        get
        {
            return _position;
        }

        set
        {
            _position = value;
            transform.position = value.ToBlockCenter();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (_world == null)
        {
            _world = Root.GetComponentInChildren<UnityWorld>();
        }
        var interactAble = GetComponent<InteractAble>();
        _source = GetComponent<AudioSource>();
        interactAble.SelectAction += OnSelect;
        interactAble.ClickAction += OnClick;
        interactAble.HoldAction += OnHold;
    }

    void PlayRemoveSound(UnityWorld unityWorld, UnityWorld.BlockEvent blockEvent)
    {
        _source.PlayOneShot(RemoveBlockSound);
    }

    /// <summary>
    /// Long-press handler; it returns false on every path.
    /// </summary>
    public bool OnHold(GameObject player, int index)
    {
        if (!EnableHold) return false;
        var state = _world.State[_position];
        // Cells flagged BuildingBlock are ignored here.
        if (state.HasFlag(BlockState.BuildingBlock))
        {
            return false;
        }
        // Plant cells react only when they are also InBuilding; a plain plant cell does nothing.
        if (state.HasFlag(BlockState.InPlant))
        {
            if (state.HasFlag(BlockState.InBuilding))
            {
                var buildingInstance = _buildingManager.Find(_position);
                // A finished building is removed only if the player confirms the dialog; a null
                // second callback means declining does nothing.
                if (buildingInstance.Finish)
                {
                    _dialog.Show("移除?", () => { _buildingManager.Remove(buildingInstance); }, null);
                }
                else
                {
                    // For an unfinished building, the cell goes back into the building's list of
                    // cubes to build, and RestBlocks is incremented so the remaining count
                    // matches. The cell becomes a ghost building block.
                    buildingInstance.BuildingCubes.Add(_position);
                    buildingInstance.RestBlocks++;
                    _world.State[_position] = BlockState.Building | BlockState.Ghost | BlockState.Finish;
                }
            }
        }
        else
        {
            // A non-plant cell is removed outright, and the removal is reported to the daily
            // quest.
            _source.PlayOneShot(RemoveBlockSound);
            _world.RemoveBlock(_position.x, _position.y, _position.z);
            SingletonScript<DailyQuest>.Instance.RecoverBlock();
        }
        return false;
    }

    public bool OnSelect(GameObject player, int index)
    {
        return false;
    }

    /// <summary>
    /// Returns false when clicks are disabled or the cell is a plant outside a building; any other
    /// click returns true, including non-left buttons that do nothing.
    /// </summary>
    public bool OnClick(GameObject player, int index)
    {
        if (!EnableClick) return false;
        var equip = player.GetComponent<Equip>();
        var state = _world.State[_position];
        if (state.HasFlag(BlockState.InPlant) && !state.HasFlag(BlockState.InBuilding)) return false;

        if (index == 0)//左键
        {
            if (equip.OnHandItem == null)
            {
                _source.PlayOneShot(RemoveBlockSound);
                _world.RemoveBlock(_position.x, _position.y, _position.z);
                SingletonScript<DailyQuest>.Instance.RecoverBlock();
            }
            else
            {
                UseItem(player.GetComponent<Player>(), equip);
            }
            return true;
        }
        return true;
    }

    void UseItem(Player player, Equip equip)
    {
        // Dispatches on the type strings produced by Item.FromString; any other type, such as
        // "Hand", changes nothing. The new item goes into the cell at _position + Direct.
        switch (equip.OnHandItem.Info.Type)
        {
            case "Block":
                if (equip.OnHandItem is BlockItem)
                    AddBlock(player, (BlockItem)equip.OnHandItem, _position + Direct);
                break;
            case "Plant":
                AddPlant(player, equip.OnHandItem, _position + Direct);
                break;
            case "Animal":
                AddAnimal(player, equip.OnHandItem, _position + Direct);
                break;
        }
    }

    void AddPlant(Player player, Item item, Vector3i pos)
    {
        // A plant cannot be placed directly on top of another plant cell.
        if (_world.State[pos + Vector3i.Down].HasFlag(BlockState.Plant))
        {
            return;
        }
        int block = item.Info.MetaInfo;
        // The world changes only if Use reports that the item was consumed.
        if (item.Use(player))
        {
            _world.Block[pos] = block;
            _world.State[pos] = BlockDef.List[block].State;
            if (PlantAdded != null)
                PlantAdded();
        }
    }

    void AddBlock(Player player, BlockItem item, Vector3i pos)
    {
        //放置方块时播放声音
        var sound = BlockDef.List[item.Info.MetaInfo].PutSound;
        if (!string.IsNullOrEmpty(sound))
        {
            // A failure looking up or playing the named clip is logged with the sound name and
            // does not stop placement.
            try
            {
                _source.PlayOneShot(_sounds.clip[sound]);
            }
            catch (Exception e)
            {
                Debuger.Log(sound);
                Debuger.LogError(e);
            }
        }
        else
        {
            // Blocks without a PutSound use the "put_stone" clip.
            _source.PlayOneShot(_sounds.clip["put_stone"]);
        }
        var bound = pos.ToBounds();
        // Placement is refused if the player's collider overlaps the target cell, so the player is
        // never embedded in a block.
        if (player.GetComponent<Collider>().bounds.Intersects(bound))
        {
            return;
        }
        // The target cell must be empty, meaning block id 0.
        if (_world.Block[_position + Direct] != 0)
        {
            return;
        }
        if (item.Use(player.GetComponent<Player>()))
        {
            // The id is cast to byte; UnityWorld.AddBlock sets the state from the block definition
            // and raises OnBlockAdded.
            _world.AddBlock(pos, (byte)item.Info.MetaInfo);
            if (BlockAdded != null)
                BlockAdded();
        }
    }
    void AddAnimal(Player player, Item item, Vector3i pos)
    {
        if (item.Use(player))
        {
            // Spawns the prefab named by MetaInfoStr at the target cell.
            _actorManager.AddPrefab(pos, item.Info.MetaInfoStr, false);
            if (AnimalAdded != null)
                AnimalAdded();
        }
    }
}
