/*
 * Counters live in one AchievementData, loaded lazily from Pref key "Achievement" and written back
 * by each Check and on destroy; building and animal events and Update feed it, and Start hands
 * Check to TimeTask with a one-second interval.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

// Achievement progress kept in Pref: counts finished buildings, placed animals and play time (Backpack counts blocks,
// Daily login days) and marks an achievement claimable (Pref[AchievementName] = 1) once its cell's target is reached.
public class Achievement : YcBehaviour
{
    [Serializable]
    public class AchievementData
    {
        public int UseBlock;
        public int FinishBuilding;
        public int PlaceAnimal;
        public int LoginDay;
        public float PlayTime;
    }

    [MonoBean]
    BuildingManager _buildingManager;
    [MonoBean]
    Player _player;
    AchievementData _data;

    public AchievementData Data
    {
        // Loads once; when Pref holds no saved object, every counter starts at zero.
        get { return _data ?? (_data = Pref.GetObj<AchievementData>("Achievement") ?? new AchievementData()); }
    }

    protected override void Awake()
    {
        // _buildingManager is used right after base.Awake, so it must be set by then.
        base.Awake();
        _buildingManager.OnFinish += OnBuildingFinish;
        CubeSelector.AnimalAdded += OnAnimalAdded;
    }

    void Start()
    {
        TimeTask(1f, Check);
    }

    void Update()
    {
        // Time.deltaTime is in seconds, so PlayTime counts seconds, and only while this component
        // updates.
        Data.PlayTime += Time.deltaTime;
    }

    void OnBuildingFinish(BuildingInstance building)
    {
        Data.FinishBuilding++;
    }

    void OnAnimalAdded()
    {
        Data.PlaceAnimal++;
    }

    bool Check()
    {
        foreach (var cell in Root.GetComponentsInChildren<AchievementCell>(true))
        {
            var info = cell.Info;
            // Only achievements still at 0 are tested, so one that is already claimable is never
            // reset here.
            if (Pref.GetInt(info.AchievementName, 0) == 0 && Progress(info.Type) >= info.TargetNum)
            {
                Pref.SetInt(info.AchievementName, 1);
            }
        }
        Pref.SetObj("Achievement", Data);
        return true;
    }

    int Progress(AchievementCell.AchieveType type)
    {
        switch (type)
        {
            case AchievementCell.AchieveType.BlockCount:
                return Data.UseBlock;
            case AchievementCell.AchieveType.BuildingCount:
                return Data.FinishBuilding;
            case AchievementCell.AchieveType.AnimalCount:
                return Data.PlaceAnimal;
            case AchievementCell.AchieveType.LoginDay:
                return Data.LoginDay;
            case AchievementCell.AchieveType.PlayTime:
                // Whole hours, truncated: 5400 seconds gives 1, 3599 gives 0.
                return (int)(Data.PlayTime / 3600f);
            default:
                // Any other type is measured by the player's level.
                return _player.Level;
        }
    }

    void OnDestroy()
    {
        // The event is static, so without this it would keep this object reachable and call it
        // after destruction.
        CubeSelector.AnimalAdded -= OnAnimalAdded;
        Pref.SetObj("Achievement", Data);
    }
}
