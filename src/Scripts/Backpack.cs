/*
 * Keeps the player's gold, gem and per-block counts and persists them through Pref. Gold, gem and
 * each block count are written by handlers on their change events, while block refill timestamps
 * are written in batches by Save. Awake loads everything, then starts a once-per-second coroutine
 * that tops any block below FillCount back up to FillCount once FillSecond seconds have passed
 * since its timestamp. Animal and plant counts are kept in Pref under each item's MetaInfoStr key.
 * The UseItem, SetItemCount and CheckItem overloads route each item kind to the matching store and
 * raise NoItem when a count runs out.
 */
using System;
using System.Collections;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;

public class Backpack : YcBehaviour,ISavable
{
    /// <summary>
    /// Raised with (block index, new count) by SetBlockCount, and by Load once for every slot.
    /// </summary>
    public event Action<int, int> BlockCountChanged;
    public event Action<int> GoldChanged;
    public event Action<Item> NoItem;

    public event Action<int> GemChanged;
    [MonoBean]
    public Player Player;

    [Persistent]
    private int _gold;
    public int Gold
    {
        get { return _gold; }
        set
        {
            // A negative value throws before assignment, so the stored gold is left unchanged;
            // setting the same value again still raises GoldChanged.
            if (value < 0)
            {
                throw new Exception("NoGold");
            }
            _gold = value;
            if (GoldChanged != null)
            {
                GoldChanged(_gold);
            }
        }
    }

    [Persistent]
    private int _gem;
    public int Gem
    {
        get { return _gem; }
        set
        {
            // Same rule as Gold: a negative value throws and leaves the stored gem count as it
            // was.
            if (value < 0)
            {
                throw new Exception("NoGem");
            }
            _gem = value;
            if (GemChanged != null)
            {
                GemChanged(_gem);
            }
        }
    }



    /// <summary>
    /// FillCount is both the default count for a block with no saved value and the level FillBlock
    /// restores; FillSecond is the wait in seconds before a refill.
    /// </summary>
    public int FillCount = 300;
    public int FillSecond = 3;

    [MonoBean]
    private Achievement _achievement;

    [Persistent]
    public int[] BlockCounts = new int[256];

    [Persistent]
    public DateTime[] BlockFilltime = new DateTime[256];

    //背包相关的事件
    protected override void Awake()
    {
        base.Awake();
        // Subscribed before Load, so Load's per-slot events write every count back to Pref,
        // including the FillCount default for slots never saved.
        BlockCountChanged += SaveBlockCount;
        Load();
        GGManager.getwudian();
        // Read into the fields directly, bypassing the setters, and the persistence handlers are
        // attached only afterwards, so loading neither raises GoldChanged or GemChanged nor
        // rewrites the prefs.
        _gold = Pref.GetInt("Backpack_Gold", 0);
        _gem = Pref.GetInt("Backpack_Gem", 0);
        Debug.Log("tester--钻石数是：" + Pref.GetInt("Backpack_Gem", 0));

        GoldChanged += Backpack_GoldChanged;
        GemChanged += BackpackGemChanged;

        StartCoroutine(FillBlock());

        //GM指令
        DebugCommand.CommandList["GEM"] = str =>
        {
            // Takes the second space-separated token as an amount added to Gem; a result below
            // zero makes the setter throw, and the exception is logged.
            string stringValue = str.Split(' ')[1];
            try
            {
                int intValue = int.Parse(stringValue);
                Gem += intValue;
            }
            catch (Exception e)
            {
                Debuger.Log(e);
            }
        };
        DebugCommand.CommandList["BLOCK"] = str =>
        {
            try
            {
                // Expects "BLOCK <index> <count>" and sets that slot's count outright rather than
                // adding to it.
                var _strBlock = str.Split(' ')[1];
                var _strCount = str.Split(' ')[2];
                int block = int.Parse(_strBlock);
                int to = int.Parse(_strCount);
                SetBlockCount(block, to);
            }
            catch (Exception e)
            {
                Debuger.Log(e);
            }
        };
    }

    public void Load()
    {
        for (int i = 0; i < BlockCounts.Length; ++i)
        {
            BlockCounts[i] = Pref.GetInt(string.Format("Backpack_Block{0}", i), this.FillCount);
            var key = string.Format("Backpack_BlockFilltime{0}", i);
            // A slot with no saved timestamp starts its refill timer now.
            if (Pref.HasKey(key))
            {
                BlockFilltime[i] = DateTime.Parse(Pref.GetString(key));
            }
            else
            {
                BlockFilltime[i] = DateTime.Now;
            }
            if (BlockCountChanged != null)
            {
                BlockCountChanged(i, BlockCounts[i]);

            }
        }
    }

    public void Save()
    {
        for (int i = 0; i < BlockFilltime.Length; i++)
        {
            var val = BlockFilltime[i];
            // Only timestamps are written here; counts are saved on each change by SaveBlockCount.
            Pref.SetString(string.Format("Backpack_BlockFilltime{0}", i), val.ToString());
        }
    }

    IEnumerator FillBlock()
    {
        int i = 0;
        // "now" is one DateTime snapshot plus unscaled real time elapsed since the coroutine
        // began, so it follows real time rather than game time.
        var start = DateTime.Now;
        var startSec = Time.realtimeSinceStartup;
        while (true)
        {
            var now = start.AddSeconds(Time.realtimeSinceStartup - startSec);
            i++;
            for (int j = 0; j < BlockFilltime.Length; j++)
            {
                var time = BlockFilltime[j];

                // A full slot keeps its timestamp pinned to the current tick, so the FillSecond
                // wait only starts counting from the last tick at which the slot was still full.
                if (BlockCounts[j] >= FillCount)
                {
                    BlockFilltime[j] = now;
                }
                else if ((now - time).TotalSeconds > FillSecond)
                {
                    // The refill jumps straight to FillCount rather than adding one. Example: with
                    // FillSecond 3 and a slot last full at T, the ticks near T+1 to T+3 fail the
                    // strict > test, and the tick near T+4 refills it.
                    BlockFilltime[j] = now;
                    SetBlockCount(j, FillCount);
                }
            }
            // Timestamps are flushed every tenth one-second tick.
            if (i % 10 == 0)
            {
                Save();
                i = 0;
            }
            yield return new WaitForSeconds(1);
        }
    }

    public DateTime GetBlockFillTime(int i)
    {
        // Moment the refill becomes due. FillBlock acts on the first tick after it, because its
        // test is strict and runs once a second.
        return BlockFilltime[i].AddSeconds(FillSecond);
    }


    void BackpackGemChanged(int obj)
    {
        Pref.SetInt("Backpack_Gem", obj);
    }

    void Backpack_GoldChanged(int obj)
    {
        Pref.SetInt("Backpack_Gold", obj);
    }

    void SaveBlockCount(int block, int to)
    {
        Pref.SetInt(string.Format("Backpack_Block{0}", block), to);
    }

    public bool UseItem(BlockItem item, int use = 1)
    {
        // Block counts come from the in-memory array, indexed by the item's MetaInfo.
        int count = BlockCounts[item.Info.MetaInfo];
        // Insufficient stock fires NoItem and returns false with nothing changed.
        if ((count - use) < 0)
        {
            if (NoItem != null)
            {
                NoItem(item);
            }
            return false;
        }
        // Uses Unity's object truth test. Achievement and daily-quest progress advance once per
        // call, whatever the value of use.
        if (_achievement)
        {
            _achievement.Data.UseBlock++;
            SingletonScript<DailyQuest>.Instance.UseBlock();

        }
        
        SetBlockCount(item.Info.MetaInfo, count - use);
        return true;
    }

    public bool UseItem(AnimalItem item, int use = 1)
    {
        // Animal and plant counts are read from Pref under the item's MetaInfoStr key, defaulting
        // to 0, and written back there rather than to BlockCounts.
        int val = Pref.GetInt(item.Info.MetaInfoStr, 0);
        if ((val - use) < 0)
        {
            if (NoItem != null)
            {
                NoItem(item);
            }
            return false;
        }
        Pref.SetInt(item.Info.MetaInfoStr, val - use);
        if (ItemCountChanged != null)
        {
            ItemCountChanged(item,val - use);
        }
        return true;
    }

    public bool UseItem(PlantItem item, int use = 1)
    {
        int val = Pref.GetInt(item.Info.MetaInfoStr, 0);
        if ((val - use) < 0)
        {
            if (NoItem != null)
            {
                NoItem(item);
            }
            return false;
        }
        Pref.SetInt(item.Info.MetaInfoStr, val - use);
        if (ItemCountChanged != null)
        {
            ItemCountChanged(item, val - use);
        }
        return true;
    }

    public void SetItemCount(Item item,int count)
    {
        // Every non-block item kind, not only animals and plants, is stored in Pref here.
        if (!(item is BlockItem))
        {
            Pref.SetInt(item.Info.MetaInfoStr, count);
            if (ItemCountChanged != null)
            {
                ItemCountChanged(item, count);
            }
        }
        else
        {
            SetBlockCount(item.Info.MetaInfo, count);
        }
    }

    public int CheckItem(Item item)
    {
        int count = 0;
        // A zero count in either store fires NoItem; item kinds other than block, animal or plant
        // return 0 without firing it.
        if (item is BlockItem)
        {
            count = BlockCounts[item.Info.MetaInfo];
            if (count == 0)
            {
                if (NoItem != null)
                {
                    NoItem(item);
                }
            }
        }
        else if (item is AnimalItem || item is PlantItem)
        {
            count = Pref.GetInt(item.Info.MetaInfoStr, 0);
            if (count == 0)
            {
                if (NoItem != null)
                {
                    NoItem(item);
                }
            }
        }
        return count;
    }

    public void SetBlockCount(int index,int count)
    {
        // No range or sign check here: an index outside 0..255 throws, and the count is stored
        // exactly as given.
        BlockCounts[index] = count;
        if (BlockCountChanged != null)
        {
            BlockCountChanged(index, BlockCounts[index]);
        }
    }

    public void Fill(int i)
    {
        SetBlockCount(i, FillCount);
    }



    public event Action<Item, int> ItemCountChanged;
}
