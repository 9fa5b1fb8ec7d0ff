/*
 * Detail panel for the selected BuildingInfo. It shows the name, rewards, block count, sprite and
 * unlock level, and passes the building to its BuildButton. While enabled it shows the model
 * camera. Each frame it shows either the Lock or the Unlock group, depending on the manager. With
 * no selection, it falls back to the first building in the manager's repertory. Start sets several
 * fixed Chinese captions by child path.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel.Module.Building;

public class BuildingDetail : YcBehaviour
{
    [MonoBean]
    Player _player;

    [MonoBean]
    BuildingManager _manager;

    public BuildingInfo Current;

    public BuildingDisplayer Displayer;

    public UILabel Name;

    public UILabel Coins;

    public UILabel Blocks;

    public UILabel Exp;

    public UILabel UnlockMessage;

    public UISprite View;

    public UIButton Build;

    public GameObject ModelCamera;

    public GameObject Lock;

    public GameObject Unlock;

    public BuildingButton BuildButton;

    bool _first = true;

    public void SetBuilding(BuildingInfo building, bool force = false)
    {
        // Choosing the building already shown does nothing unless force is set. The forced path is
        // used to set up the first building.
        if (!force && Current == building)
            return;

        Current = building;
        // A null building clears Current but leaves the old labels shown; the next Update then
        // picks the first building.
        if (Current == null)
            return;

        Displayer.Building = building;

        // The panel shows gold gain, block count and experience gain, each with a Chinese unit,
        // and the unlock level.
        Name.text = MyGameController.ChinesizationBuilding(building.BuildingName);
        Coins.text = string.Format("+{0} 金币", building.GainGold);
        Blocks.text = string.Format("{0} 积木", building.Count);
        Exp.text = string.Format("+{0} 经验", building.GainExp);
        View.spriteName = building.BuildingName;

        UnlockMessage.text = string.Format("等级 {0} 解锁", building.Level);
        this.BuildButton.BuildingInfo = building;
    }

    void Update()
    {
        if (Current != null)
        {
            bool isLock = _manager.IsLock(Current);
            if (isLock)
            {
                // Lock and Unlock are both scaled and activated, so the hidden group is zero-sized
                // and inactive.
                Lock.transform.localScale = Vector3.one;
                Unlock.transform.localScale = Vector3.zero;
            }
            else
            {
                Lock.transform.localScale = Vector3.zero;
                Unlock.transform.localScale = Vector3.one;
            }

            Lock.SetActiveRecursively(isLock);
            Unlock.SetActiveRecursively(!isLock);
        }
        else
        {
            SetBuilding(_manager.Repertory.Buildings[0], true);
        }
    }

    void OnEnable()
    {
        ModelCamera.SetActiveRecursively(true);
        // Only the first enable picks the first building. Later enables keep the previous
        // selection.
        if (_first)
        {
            _first = false;
            this.SetBuilding(this._manager.Repertory.Buildings[0],true);
        }
    }

    void OnDisable()
    {
        ModelCamera.SetActiveRecursively(false);
    }


 



    void Start()
    {
        Debug.Log("trace--BuildingDetail--Start");
        BuildButton.transform.Find("BuildNow").GetComponent<UILabel>().text = "立即建造";
        Lock.transform.Find("LockButton/Label").GetComponent<UILabel>().text = "锁定";
        Unlock.transform.Find("Button/BuildNow").GetComponent<UILabel>().text = "立即建造";
        OnChinesizaitonTitle();
    }


    void OnChinesizaitonTitle()
    {
        // The filter labels are found by path under Name's third ancestor, so this needs that
        // exact object layout.
        Name.transform.parent.parent.parent.Find("List/Filter/All/Label").GetComponent<UILabel>().text = "所有";
        Name.transform.parent.parent.parent.Find("List/Filter/AMUSEMENT/Label").GetComponent<UILabel>().text = "娱乐";
        Name.transform.parent.parent.parent.Find("List/Filter/CITY/Label").GetComponent<UILabel>().text = "城市";
        Name.transform.parent.parent.parent.Find("List/Filter/FAME/Label").GetComponent<UILabel>().text = "名著";
        Name.transform.parent.parent.parent.Find("List/Filter/OTHER/Label").GetComponent<UILabel>().text = "其他";

    }
}
