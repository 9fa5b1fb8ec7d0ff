/*
 * Runs the teleport map. While the panel is open, the joystick pans a centre marker relative to
 * the map camera's heading, and CostLabel shows what teleporting from the player to the Hint
 * marker costs. Teleport charges that cost in gold and moves the player there, or opens the shop's
 * coin view when the gold is short; BackHome moves the player to the origin. Opening the panel
 * recentres it on the player and disables clouds, and closing it turns clouds back on.
 */
using System.Linq;
using UnityEngine;
using Libs.Unity.Attributes;
using Libs;
using Voxel.Math;
using System;
using Voxel.World;
using MyDebuger;

public class MapPanel : YcPanel
{
    [MonoBean]
    Player player;
    [MonoBean]
    ActorManager _actorManager;
    [MonoBean]
    ShopPanel _shop;
    [Serializable]
    public class TeleportConfig
    {
        public int MinCost = 100;
        public int MaxCost = 1000;
        public float TeleportMinRange = 100;
        public float TeleportMaxRange = 800;

        /// <summary>
        /// Between the range limits, cost grows linearly with distance and is rounded up. With the
        /// defaults, a distance of 450 gives t = 0.5 and a cost of 550; anything under 100 costs
        /// 100, and anything beyond 800 costs 1000.
        /// </summary>
        public int CalcCost(Vector2i from, Vector2i to)
        {
            var dist = Vector2i.Distance(from, to);
            if (dist < TeleportMinRange)
            {
                return MinCost;
            }
            if (dist > TeleportMaxRange)
            {
                return MaxCost;
            }
            return Mathf.CeilToInt(Mathf.Lerp(MinCost, MaxCost, (dist - TeleportMinRange) / (TeleportMaxRange - TeleportMinRange)));
        }
    }
    public float Speed; 
    public GameJoystick Joystick;
    public GameObject Center;
    public GameObject Hint;
    public Camera MapCamera;
    public UILabel CostLabel;
    public int Range = 5;
    
    private int cost = -1;
    public TeleportConfig teleportConfig;

    void Update()
    {
        // Joystick y moves along the camera's forward direction flattened to the ground, and x
        // moves along its right-hand perpendicular: a forward of (0,0,1) gives a right of (1,0,0).
        Vector3 axis = new Vector3(Joystick.Axis.x * Speed, 0, Joystick.Axis.y * Speed);
        Vector3 direction = MapCamera.transform.forward;
        direction.y = 0;
        direction = direction.normalized;
        Center.transform.position += direction * axis.z + new Vector3(direction.z, 0, -direction.x) * axis.x;
        // Hint coordinates are truncated to whole blocks, and the label is rewritten only when the
        // cost changes.
        var dest = new Vector2i((int)Hint.transform.position.x, (int)Hint.transform.position.z);
        var orig = new Vector2i(player.Position.x, player.Position.z);
        if (cost != teleportConfig.CalcCost(orig, dest))
        {
            cost = teleportConfig.CalcCost(orig, dest);
            CostLabel.text = string.Format("出发! [金币] {0}", cost);
        }

    }

    public void Teleport()
    {
        Vector3 pos = Hint.transform.position;
        var dest = new Vector2i((int)pos.x, (int)Hint.transform.position.z);
        var orig = new Vector2i(player.Position.x, player.Position.z);
        // The cost is recomputed here rather than taken from Update, so it matches the Hint
        // position at the moment of the call.
        var cost = teleportConfig.CalcCost(orig, dest);
        if (cost <= player.Backpack.Gold)
        {
            player.Backpack.Gold -= cost;
            player.transform.position = Hint.transform.position;
            gameObject.SetActiveRecursively(false);
            SingletonScript<DailyQuest>.Instance.Transport();
        }
        else
        {
            _shop.ShowCoin();
        }
    }

    public void BackHome()
    {
        player.transform.position = new Vector3(0, 1, 0);
        gameObject.SetActiveRecursively(false);
        // The coroutine is started on the player because this panel has just been deactivated, and
        // a coroutine on an inactive object does not run.
        player.StartCoroutine(player.GoToTop());
    }

    protected override void OnEnable()
    {
        var center = player.transform.position;
        center.y = 0;
        Center.transform.position = center;
        Cloud.Enable = false;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Cloud.Enable = true;
    }
}
