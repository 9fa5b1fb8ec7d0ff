using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

// Gem packs for real money: asks the store (through the Android bridge) and credits the gems only when it answers paid.
public class AndroidListener : YcBehaviour
{
    [MonoBean]
    Backpack _backpack;

    // Gems per pack, as BuyGem.BuyGems; the last one is the special offer (SpecialSellPanel.Gem).
    public int[] Gems = { 10, 130, 300, 650, 1700, 3500, 2000 };

    public void Buy1(string x) { Buy(0); }
    public void Buy2(string x) { Buy(1); }
    public void Buy3(string x) { Buy(2); }
    public void Buy4(string x) { Buy(3); }
    public void Buy5(string x) { Buy(4); }
    public void Buy6(string x) { Buy(5); }
    public void Buy7(string x) { Buy(6); }

    void Buy(int pack)
    {
        bool paid;
        using (var bridge = new AndroidJavaClass("org.roid.sharp.ILBridge"))
        {
            paid = bridge.CallStatic<bool>("pay", pack);
        }
        if (paid)
        {
            _backpack.Gem += Gems[pack];
        }
    }
}
