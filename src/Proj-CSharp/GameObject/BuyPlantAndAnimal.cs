/*
 * Purchase dialog shown when the backpack raises NoItem for an item. It opens the animal or plant
 * page, shows the gem price, and on OK spends gems to add one animal or a pack of every plant.
 * ShowDialog stores the item in _current, which OnClickOK later reads. For animals, UpdateAnimal
 * collects per-model position setters that Update reapplies every frame.
 */
using System.Collections.Generic;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class BuyPlantAndAnimal : YcBehaviour
{
    [MonoBean] private Backpack backpack;
    [MonoBean] private Player player;
    [MonoBean] private PrefabManager manager;
    [MonoBean] private BagGrid _grid;
    [MonoBean] private ShopPanel shop;
    public GameObject AnimalPage;
    public GameObject PlantPage;
    public UILabel Cost;
    public UIButton OK;
    private Item _current;
    public UILabel AnimalName;
    public Transform Models;
    public int PlantPackPrice = 100;
    public int PlantPackCount = 20;
    public int AnimalPrice = 50;
    private List<System.Action> UpdateModelPosition = new List<System.Action>();
    private void Start()
    {
        backpack.NoItem += ShowDialog;
		Debug.Log("lordetec--背包--BuyPlantAndAnimal--Start");
        OnChinesizationPlatnAndAnimals();
		OK.onClick.Add(new EventDelegate(OnClickOK));
    }
    private void OnClickOK()
    {
        

        // The price is read back from the Cost label set in ShowDialog, so its text must stay a
        // plain integer or int.Parse throws. With AnimalPrice 50 and 120 gems, 50 is spent and 70
        // remain; with 30 gems the gem shop opens instead.
        if (backpack.Gem < int.Parse(Cost.text))
        {
            shop.ShowGem();
            return;
        }
        backpack.Gem -= int.Parse(Cost.text);

        if (_current is AnimalItem)
        {
            
            _current.SetCount(player, _current.Count(player) + 1);
			Debug.Log("lordetec--BuyAnimal");
        }
        else if (_current is PlantItem)
        {
            // Each entry in _grid.PLANT is parsed as an item and gains PlantPackCount, so every
            // plant kind gets the same amount.
            foreach (var plant in _grid.PLANT)
            {
                var item = Item.FromString(plant);
				item.SetCount(player, item.Count(player) + PlantPackCount);
            }
			Debug.Log("lordetec--BuyPlant");
        }

        gameObject.SetActiveRecursively(false);

    }
    /// <summary>
    /// 显示广告
    /// </summary>
    private void ShowDialog(Item item)
    {
		
		Debug.Log("lordetec-BuyPlantAndAnimal-ShowDialog");
		GGManager.showAD(8);
        _current = item;
        if (item is AnimalItem)
        {
            gameObject.SetActiveRecursively(true);
            PlantPage.SetActiveRecursively(false);
            UpdateAnimal(item);
            Cost.text = AnimalPrice.ToString();
        }
        else if (item is PlantItem)
        {
            gameObject.SetActiveRecursively(true);
            AnimalPage.SetActiveRecursively(false);
            Cost.text = PlantPackPrice.ToString();
        }
    }

    void OnDisable()
    {
        gameObject.SetActive(false);
    }

    public void UpdateAnimal(Item item)
    {
        MyDebuger.Debuger.Log(item.Info.MetaInfoStr);
        var name = item.Info.MetaInfoStr;
            
        // Cleared first so repeated dialogs don't stack setters left from earlier calls.
        UpdateModelPosition.Clear();
        // Only the child whose name equals the item's MetaInfoStr stays active, and each child's
        // world position at this moment is captured so Update holds it there.
        for (int i = 0; i < Models.childCount; i++)
        {
            
            var go = Models.GetChild(i).gameObject;
            go.SetActiveRecursively(go.name == name);
            var pos = go.transform.position;
            UpdateModelPosition.Add(() => { go.transform.position = pos; });
        }
        AnimalName.text = manager.GetName(name);
    }
    void Update()
    {
        for (int i = 0; i < UpdateModelPosition.Count; i++)
        {
            UpdateModelPosition[i].Invoke();
        }
    }

    private void OnChinesizationPlatnAndAnimals()
    {
        // These label texts are fixed strings and do not read PlantPackCount or the prices.
        transform.Find("Animal/Label").GetComponent<UILabel>().text = "用动物来装饰你的世界!";
        transform.Find("Plant/Label").GetComponent<UILabel>().text = "所有植物+ 20!用植物来装饰你的世界!";
    }
}
