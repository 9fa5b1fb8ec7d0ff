/*
 * Shop button for one building. What a click does depends on the player's level, how many of this
 * building already exist and the gold and gem balances. When the count has reached the manager's
 * maximum, a click spends BuyPrice gems and calls BuyBuiding. Otherwise, if both costs can be
 * paid, the click opens the map placement. If a cost cannot be paid, the gem shop opens for a gem
 * shortage and the coin shop for a gold shortage. UpdateState runs in OnEnable and every
 * LateUpdate, so the labels follow changes in count, level and costs.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel.Module.Building;

[RequireComponent(typeof(UIButton))]
public class BuildingButton : YcBehaviour
{
    [MonoBean]
    ShopPanel _shopPanel;

    [MonoBean]
    BuildingMap map;

    public Player _player;

    public BuildingManager _manager;

    UIButton _button;

    BuildingInfo _buildingInfo;

    public UILabel Gem;

    public UILabel Gold;

    public GameObject Free;

    UIButtonColor.State _state;

    public BuildingInfo BuildingInfo
    {
        get { return _buildingInfo; }
        set
        {
            // A null value is ignored, and the same value is not set again, so UpdateState runs
            // only when the building actually changes.
            if (value == null)
                return;
            if (_buildingInfo != value)
            {
                _buildingInfo = value;
                UpdateState();
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (_button == null)
            _button = GetComponent<UIButton>();
        _button.onClick.Add(new EventDelegate(OnClickEvent));
    }

    void OnClickEvent()
    {
        // Clicks are ignored below the building's level. At the maximum count, the level check
        // still applies before BuyPrice is taken.
        if (_player.Level < BuildingInfo.Level)
            return;

        if (_manager.GetCount(BuildingInfo.BuildingName) >= _manager.GetMaxCount(BuildingInfo))
        {
            if (_player.Backpack.Gem >= BuildingInfo.BuyPrice)
            {
                _player.Backpack.Gem -= BuildingInfo.BuyPrice;
                _manager.BuyBuiding(BuildingInfo);
                return;
            }
            _shopPanel.ShowGem();
            return;
        }

        // Gem shortage is checked first. For a cost of 100 gold and 0 gems with 50 gold held, the
        // gem check passes and the coin shop opens.
        if (_player.Backpack.Gold >= BuildingInfo.CostGold && _player.Backpack.Gem >= BuildingInfo.CostGem)
        {
            map.Show(BuildingInfo);
            return;
        }

        if (_player.Backpack.Gem < BuildingInfo.CostGem)
        {
            _shopPanel.ShowGem();
            return;
        }
        _shopPanel.ShowCoin();
    }

    void UpdateState()
    {
        if (BuildingInfo == null)
            return;

        // This can be reached through the BuildingInfo setter before Awake runs, so the button is
        // fetched here if needed.
        if (_button == null)
            _button = GetComponent<UIButton>();

        // At the maximum count the button stays enabled whatever the level, and only the gem
        // BuyPrice is shown.
        if (_manager.GetCount(BuildingInfo.BuildingName) >= _manager.GetMaxCount(BuildingInfo))
        {
            _button.isEnabled = true;
            // Each label is both scaled and activated, so the hidden ones are zero-sized as well
            // as inactive.
            Free.transform.localScale = Vector3.zero;
            Gem.transform.localScale = Vector3.one;
            Gold.transform.localScale = Vector3.zero;
            Gem.gameObject.SetActiveRecursively(true);
            Gem.text = BuildingInfo.BuyPrice.ToString();
            Free.gameObject.SetActiveRecursively(false);
            Gold.gameObject.SetActiveRecursively(false);
        }
        else
        {
            _button.isEnabled = _player.Level >= BuildingInfo.Level;
            // Each branch covers one cost mix: both zero shows Free, gem only shows Gem, gold only
            // shows Gold. When both costs are non-zero, no branch runs and the labels keep their
            // previous state.
            if (BuildingInfo.CostGold == 0 && BuildingInfo.CostGem == 0)
            {
                Free.transform.localScale = Vector3.one;
                Gem.transform.localScale = Vector3.zero;
                Gold.transform.localScale = Vector3.zero;
                Free.gameObject.SetActiveRecursively(true);
                Gem.gameObject.SetActiveRecursively(false);
                Gold.gameObject.SetActiveRecursively(false);
            }
            else if (BuildingInfo.CostGold == 0 && BuildingInfo.CostGem != 0)
            {
                Free.transform.localScale = Vector3.zero;
                Gem.transform.localScale = Vector3.one;
                Gold.transform.localScale = Vector3.zero;
                Gem.gameObject.SetActiveRecursively(true);
                Gem.text = BuildingInfo.CostGem.ToString();
                Free.gameObject.SetActiveRecursively(false);
                Gold.gameObject.SetActiveRecursively(false);
            }
            else if (BuildingInfo.CostGold != 0 && BuildingInfo.CostGem == 0)
            {
                Free.transform.localScale = Vector3.zero;
                Gem.transform.localScale = Vector3.zero;
                Gold.transform.localScale = Vector3.one;
                Gold.gameObject.SetActiveRecursively(true);
                Gold.text = BuildingInfo.CostGold.ToString();
                Free.gameObject.SetActiveRecursively(false);
                Gem.gameObject.SetActiveRecursively(false);
            }
        }
    }

    void OnEnable()
    {
        UpdateState();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        UpdateState();
    }
}
