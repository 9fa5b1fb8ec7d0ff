/*
 * UI cell for one achievement that shows its progress bar, up to three stars and a reward button.
 * The claim state is kept in Pref under AchievementName: 0 (the default) or any other value is not
 * yet claimable, 1 means ready to claim, and 2 or more means claimed. OnEnable refreshes the bar
 * and buttons every time the cell appears. A click in state 1 grants the reward, stores 2,
 * refreshes the cell and posts "ClickAchievement" through EventManager. Start also translates the
 * detail text with fixed English-to-Chinese phrase replacements.
 */
using System;
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;

public class AchievementCell : Libs.YcBehaviour
{
    [MonoBean]
    Achievement _achievement;

    [MonoBean]
    Player _player;

    public UILabel Detail;

    public UIProgressBar Bar;

    public UILabel BarLabel;

    public UILabel RecieveCount;

    public UIButton GetButton;

    public UISprite Star1;
    public UISprite Star2;
    public UISprite Star3;

    public UISprite IconGem;
    public UISprite IconCoin;

    public GameObject HaveGot;
    public GameObject Get;

    public AchievementInfo Info;

    void Start()
    {

        GetButton.onClick.Add(new EventDelegate(() =>
        {
            // The reward is granted only in state 1. Storing 2 right after means a second click
            // finds state 2 and does nothing.
            if (Pref.GetInt(Info.AchievementName, 0) == 1)
            {
                switch (Info.Item)
                {
                    case "coin":
                        Debug.Log("领取成就");
                        GGManager.showAD(3);
                        // Coin and gem rewards add Info.Recieve and show an ad first. Any other
                        // Item string is parsed by Item.FromString and its count goes up by
                        // exactly one, whatever Recieve holds.
                        _player.Backpack.Gold += Info.Recieve;
                        break;
                    case "gem":
                        Debug.Log("领取成就");
                        GGManager.showAD(3);
                        _player.Backpack.Gem += Info.Recieve;
                        break;
                    default:
                        var item = Item.FromString(Info.Item);
                        item.SetCount(_player, item.Count(_player) + 1);
                        break;
                }
                Pref.SetInt(Info.AchievementName, 2);
                UpdateProgress();
                UpdateUi();
                EventManager.Instance.Post("ClickAchievement");
            }

        }));

        RecieveCount.text = Info.Recieve.ToString();

        // Both icons are hidden when the reward is an item rather than coin or gem.
        IconCoin.enabled = Info.Item == "coin";
        IconGem.enabled = Info.Item == "gem";

        Detail.text = Info.Detail;

        OnChinesization();
        // Logs every label under the cell's fifth ancestor, so the cell must sit at least five
        // levels deep or Start fails here.
        OnShowText(transform.parent.parent.parent.parent.parent);
    }

    /// <summary>
    /// Chooses the counter that matches Info.Type and caps it at TargetNum. It then sets the bar to
    /// progress / TargetNum and the label to "progress/target". For example, 3 of 10 gives 0.3 and
    /// "3/10".
    /// </summary>
    void UpdateProgress()
    {
        var progress = 0;
        switch (Info.Type)
        {
            case AchieveType.BlockCount:
                progress = _achievement.Data.UseBlock;
                break;
            case AchieveType.BuildingCount:
                progress = _achievement.Data.FinishBuilding;
                break;
            case AchieveType.AnimalCount:
                progress = _achievement.Data.PlaceAnimal;
                break;
            case AchieveType.LoginDay:
                progress = _achievement.Data.LoginDay;
                break;
            case AchieveType.PlayTime:
                // PlayTime is divided by 3600 and truncated toward zero, so 7199 gives 1 and 7200
                // gives 2.
                progress = (int)(_achievement.Data.PlayTime / 3600f);
                break;
            case AchieveType.Level:
                progress = _player.Level;
                break;
        }
        // The cap keeps the bar at 1 or below and the label from showing more than the target, for
        // example "10/10" rather than "14/10".
        progress = Mathf.Min(progress, Info.TargetNum);





        Bar.value = (float)progress / Info.TargetNum;
        // Values under 0.01 hide the foreground widget entirely, so an empty bar shows no sliver.
        if (Bar.value < 0.01f)
        {
            Bar.foregroundWidget.alpha = 0f;
        }
        else
        {
            Bar.foregroundWidget.alpha = 1f;
        }

        BarLabel.text = string.Format("{0}/{1}", progress, Info.TargetNum);
    }

    void UpdateUi()
    {
        // The button is clickable only in state 1, which matches the check in the click handler.
        GetButton.isEnabled = Pref.GetInt(Info.AchievementName, 0) == 1;
        Debuger.Log(Info.AchievementName + "    " + Pref.GetInt(Info.AchievementName, 0));
        if (Pref.GetInt(Info.AchievementName, 0) >= 2)
        {
            HaveGot.gameObject.SetActiveRecursively(true);
            Get.gameObject.SetActiveRecursively(false);
        }
        else
        {
            HaveGot.gameObject.SetActiveRecursively(false);
            Get.gameObject.SetActiveRecursively(true);
        }

        // Stars follow the bar value: 0.3 shows none, 0.5 shows one, 0.7 shows two, and only a
        // full bar shows three.
        Star1.enabled = Bar.value >= 0.33f;
        Star2.enabled = Bar.value >= 0.66f;
        Star3.enabled = Bar.value >= 1f;
    }

    void OnEnable()
    {

        UpdateProgress();
        UpdateUi();
    }

    /// <summary>
    /// Does the same as the button handler, without the ad or the log line.
    /// </summary>
    void ReceiveReward()
    {
        if (Pref.GetInt(Info.AchievementName, 0) != 1)
            return;

        switch (Info.Item)
        {
            case "coin":
                _player.Backpack.Gold += Info.Recieve;
                break;
            case "gem":
                _player.Backpack.Gem += Info.Recieve;
                break;
            default:
                var item = Item.FromString(Info.Item);
                item.SetCount(_player, item.Count(_player) + 1);
                break;
        }
        Pref.SetInt(Info.AchievementName, 2);
        UpdateProgress();
        UpdateUi();
        EventManager.Instance.Post("ClickAchievement");
    }

    /// <summary>
    /// Replacements run in order on the current text. "Animals" is replaced before "Animal", so the
    /// plural is swapped whole and no stray "s" is left behind.
    /// </summary>
    void OnChinesization()
    {
        if (Detail.text.Contains("Arrival Level"))
            Detail.text = Detail.text.Replace("Arrival Level", "水平等级");
        if (Detail.text.Contains("Finish"))
            Detail.text = Detail.text.Replace("Finish", "完成");
        if (Detail.text.Contains("Buildings"))
            Detail.text = Detail.text.Replace("Buildings", "建筑");
        if (Detail.text.Contains("Have"))
            Detail.text = Detail.text.Replace("Have", "拥有");
        if (Detail.text.Contains("Play For"))
            Detail.text = Detail.text.Replace("Play For", "玩");
        if (Detail.text.Contains("Hours"))
            Detail.text = Detail.text.Replace("Hours", "小时");
        if (Detail.text.Contains("Use"))
            Detail.text = Detail.text.Replace("Use", "使用");
        if (Detail.text.Contains("blocks"))
            Detail.text = Detail.text.Replace("blocks", "积木");
        if (Detail.text.Contains("Animals"))
            Detail.text = Detail.text.Replace("Animals", "动物");
        if (Detail.text.Contains("Login For"))
            Detail.text = Detail.text.Replace("Login For", "登陆");
        if (Detail.text.Contains("Days"))
            Detail.text = Detail.text.Replace("Days", "天");
        if (Detail.text.Contains("Animal"))
            Detail.text = Detail.text.Replace("Animal", "动物");
    }

    void OnShowText(Transform parent)
    {
        var labels = parent.transform.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; i++)
        {
            Debug.Log("字体父对象的名字是：" + labels[i].transform.parent.name + "字体的名字是：" + labels[i].transform.name + "字体是" + labels[i].text);
        }
    }

    [Serializable]
    public class AchievementInfo
    {
        public string AchievementName;
        public AchieveType Type;
        public string Detail;
        public int TargetNum;
        public string Item;
        public int Recieve;
    }

    public enum AchieveType
    {
        BlockCount = 0,
        BuildingCount = 1,
        AnimalCount = 2,
        LoginDay = 3,
        PlayTime = 4,
        Level = 5,
    }
}
