/*
 * Bag icon that holds one Item in its Container and shows its count. When clicked, it puts that
 * item in the player's hand slot. Awake passes ontype to PrefabLoader under "BagItemContainer".
 * BagGrid calls the loader kept under its prefab's name for each child with a type string. ontype
 * turns that string into an Item and stores it on the child's own BagItem.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
/// <summary>
/// 背包里的各个图标的信息
/// </summary>
public class BagItem : YcBehaviour
{ 
    [MonoBean]
    private Player _player;

    [MonoBean]
    private PrefabManager _prefabManager;

    public ItemContainer Container;
    public ItemCountDisplay Count;

    protected override void Awake()
    {
        base.Awake();
        Debug.Log("trace--BagItem--Start");
        // ontype reads the plant list from this instance's _prefabManager but writes to the
        // BagItem found on the object it is given.
        PrefabLoader.SetLoaderOnce("BagItemContainer", ontype);
    }

    public void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
			Debuger.Log(Container.Current.Info.MetaInfo);
            // Whatever the container holds, Hand included, replaces the item in the slot named by
            // Equip.OnHand.
            _player.Equip[_player.Equip.OnHand] = Container.Current;
            Item item = Container.Current;
            // Only a real item whose count for the player is zero or less goes to
            // Backpack.CheckItem.
            if (item != Item.Hand && item.Count(_player) <= 0)
                _player.Backpack.CheckItem(item);
        }));
    }


    /// <summary>
    /// Type strings map as follows: empty or null gives Hand; "5" gives a BlockItem with MetaInfo 5
    /// named "Block-5"; "Animal-X" gives an AnimalItem; "Plant-X" gives a PlantItem; any other
    /// "A-B" gives a plain Item.
    /// </summary>
    void ontype(GameObject obj, string type)
    {
        if (string.IsNullOrEmpty(type))
        {
            obj.GetComponent<BagItem>().Container.Current = Item.Hand;
            obj.GetComponent<BagItem>().Container.name = "Hand";
            obj.GetComponent<BagItem>().Count.Item = Item.Hand;
            return;
        }

        int block;
        if (int.TryParse(type, out block))
        {
            var item = new BlockItem { Info = new Item.ItemInfo { Type = "Block", MetaInfo = block } };
            obj.GetComponent<BagItem>().Container.Current = item;
            obj.GetComponent<BagItem>().Container.name = "Block-" + type;
            obj.GetComponent<BagItem>().Count.Item = item;
            return;
        }

        // Input without exactly one dash, such as "abc" or "a-b-c", leaves i as Hand, but the
        // container is still named after the raw string.
        string[] tmp = type.Split("-".ToCharArray());
        Item i = Item.Hand;
        if (tmp.Length == 2)
        {
            if (tmp[0] == "Animal")
            {
                i = new AnimalItem { Info = new Item.ItemInfo { Type = tmp[0], MetaInfoStr = tmp[1] }};
            }

            else if (tmp[0] == "Plant")
            {
                Debuger.Log(_prefabManager);
                // The plant's Id becomes MetaInfo. If no plant has that name, the icon falls back
                // to Hand.
                PrefabManager.Plant plant = _prefabManager.Plants.Find(
							plant1 =>
							{
								return plant1.Name == tmp[1];
							});
                if (plant != null)
                {
                    i = new PlantItem {Info = new Item.ItemInfo { Type = tmp[0], MetaInfo = plant.Id, MetaInfoStr = tmp[1] }};
                }
            }

            else
            {
                var item = new Item();
                item.Info.Type = tmp[0];
                item.Info.MetaInfoStr = tmp[1];
                i = item;
            }
        }
		
        obj.GetComponent<BagItem>().Container.Current = i;
        obj.GetComponent<BagItem>().Container.name = type;
        obj.GetComponent<BagItem>().Count.Item = i;
    }
}
