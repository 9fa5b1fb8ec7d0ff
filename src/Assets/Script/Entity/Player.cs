using System;
using System.Collections;
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel.World;

// The player: the actor that chunks stream around, with its backpack, hand slots, level and experience (kept in Pref).
public class Player : Actor
{
    public event Action<int> LevelChanged;
    public event Action<int> ExpChanged;
    public event Action<string> NameChanged;

    [MonoBean]
    public Backpack Backpack;
    [MonoBean]
    public Equip Equip;
    [MonoBean]
    RenderManager Render;

    // building placement radius, in steps of 25 blocks
    public float Area = 4;
    // animals and villagers whose chunk is farther than this (blocks, between chunk origins) are culled
    public int AnimalCullDist = 3 * Voxel.Config.ChunkX;
    public float RaycastDist = 8;
    // ExpMax = Level * ExpStep
    public int ExpStep = 100;

    public int Level
    {
        get { return Pref.GetInt("Player_Level", 1); }
        private set
        {
            Pref.SetInt("Player_Level", value);
            MainQuest.Instance.UpdateMainQuest();
            if (LevelChanged != null)
            {
                LevelChanged(value);
            }
        }
    }

    public int ExpMax
    {
        get { return Level * ExpStep; }
    }

    public int Exp
    {
        get { return Pref.GetInt("Player_Exp", 0); }
        set
        {
            while (ExpMax > 0 && value >= ExpMax)
            {
                value -= ExpMax;
                Level++;
            }
            Pref.SetInt("Player_Exp", value);
            if (ExpChanged != null)
            {
                ExpChanged(value);
            }
        }
    }

    public string Name
    {
        get { return Pref.GetString("Player_Name"); }
    }

    protected override void Awake()
    {
        base.Awake();
        if (Info == null)
        {
            Info = new ActorInfo();
        }
    }

    void Start()
    {
        UpdatePosition();
        var viewDist = Settings.CalcViewDist(Pref.GetFloat("ViewDist", 0.75f));
        ActorManager.Add(this, viewDist);
        Render.Area = viewDist;
        if (!UnityWorld.GuideMode)
        {
            TimeTask(3f, LoadActors);
        }
        StartCoroutine(GoToTop());
    }

    // Brings saved animals, villagers and new animals into the area around the player.
    bool LoadActors()
    {
        var v = new Vector2(transform.position.x, transform.position.z);
        ActorManager.LoadAnimal(v, AnimalCullDist);
        ActorManager.LoadNpcs(v, AnimalCullDist);
        ActorManager.CreateAnimals(transform.position);
        return true;
    }

    public void Save()
    {
        Pref.Save();
    }

    // Waits for the player's chunk, then stands the player on the top solid cell of its column.
    public IEnumerator GoToTop()
    {
        var p = GameUtils.ObjectToWorld(transform.position);
        while (true)
        {
            var chunk = _world.Chunk[p.x, 0, p.z];
            if (!chunk.None && chunk.Ready)
            {
                break;
            }
            yield return null;
        }
        int y = Voxel.Config.ChunkY - 1;
        while (y > 0 && (_world.State[p.x, y, p.z] & BlockState.Solid) == 0)
        {
            y--;
        }
        var pos = transform.position;
        pos.y += y + 1 - collider.bounds.min.y;
        transform.position = pos;
    }

    // Puts the player dist blocks in front of the building, on the ground.
    public void MoveToBuilidng(BuildingInstance building, float dist = 2)
    {
        var b = building.Bounds;
        transform.position = new Vector3(b.center.x, b.max.y, b.min.z - dist);
        StartCoroutine(GoToTop());
    }
}
