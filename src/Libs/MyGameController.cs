/*
 * Maps an English building identifier to its Chinese display name and returns any unlisted name
 * unchanged.
 */
using UnityEngine;


public class MyGameController  {


	//中文化建筑名称方法
	public static string ChinesizationBuilding(string name)
	{

		// Logs before the lookup; a null name passes this line but throws at the first Equals
		// below.
		Debug.Log("dev--BuildingDetail--Name:"+name);

		// These are independent ifs, not else-ifs, so each later check compares against the name
		// as it now stands. Every replacement is Chinese text that matches no later key, so at
		// most one replacement takes effect. Matching is exact and case-sensitive, so "tree" comes
		// back unchanged.
		if(name.Equals("Tree")) 
			name = "树";
		if(name.Equals("Well")) 
			name = "井"; 
		if(name.Equals("WorkShop")) 
			name = "车间";
		if(name.Equals("FlowerGarden")) 
			name = "花园"; 
		if(name.Equals("SmallHouse")) 
			name = "小房子";
		if(name.Equals("Farm")) 
			name = "农场"; 
		if(name.Equals("SailingBoat")) 
			name = "行船"; 
		if(name.Equals("Mill")) 
			name = "磨粉机"; 
		if(name.Equals("Stable")) 
			name = "马厩";
		if(name.Equals("Beacon")) 
			name = "灯塔";
		if(name.Equals("WhiteHouse")) 
			name = "白房子"; 
		if(name.Equals("WoodHouse")) 
			name = "木板房"; 
		if(name.Equals("Temple")) 
			name = "寺庙";
		if(name.Equals("FolkHouse")) 
			name = "民居"; 
		if(name.Equals("Maya")) 
			name = "玛雅"; 
		if(name.Equals("ChristmasTree")) 
			name = "圣诞树";
		if(name.Equals("OldTemple")) 
			name = "老庙"; 
		if(name.Equals("EiffelTower")) 
			name = "埃菲尔铁塔";
		if(name.Equals("HolidayHouse")) 
			name = "度假居";
		if(name.Equals("Hotel")) 
			name = "旅馆"; 
		if(name.Equals("Mansion")) 
			name = "大厦";
		if(name.Equals("PumpkinHouse")) 
			name = " 水泵房";
		if(name.Equals("Fair")) 
			name = "露天房";
		// A repeated key finds the name already replaced and leaves it as it is.
		if(name.Equals("EiffelTower")) 
			name = "埃菲尔铁塔";
		if(name.Equals("GardenHouse")) 
			name = "园亭";
		if(name.Equals("Church")) 
			name = "教堂";
		if(name.Equals("ChickenCoop")) 
			name = "鸡舍";
		if(name.Equals("Pavilion")) 
			name = "大帐篷"; 
		if(name.Equals("Theatre")) 
			name = "电影院";
		if(name.Equals("RoyalGarden")) 
			name = "玫瑰园";
		if(name.Equals("ArchofTriumph")) 
			name = "凯旋门";
		if(name.Equals("AncientCity")) 
			name = "古都";
		if(name.Equals("LeaningTower")) 
			name = "斜塔"; 
		if(name.Equals("ModernHouse")) 
			name = "摩登豪宅"; 
		if(name.Equals("Castle")) 
			name = "城堡"; 
		if(name.Equals("Sphinx")) 
			name = "狮身人面像"; 
		if(name.Equals("InariSheine")) 
			name = "环绕豪宅";
		if(name.Equals("MarinaBaySands")) 
			name = "滨海湾金沙购物广场";
		if(name.Equals("FerrisWheel")) 
			name = "摩天轮";
		if(name.Equals("EasterIslandStatues")) 
			name = "复活节岛雕像";
		if(name.Equals("TreeHouse")) 
			name = "树上小屋";
		if(name.Equals("BigBen")) 
			name = "大钟";

		// For example, "Farm" returns 农场, while "Barn" returns "Barn".
		return name;
	}


}
