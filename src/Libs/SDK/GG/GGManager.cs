/*
 * Triggers native ad calls through a Java bridge class. showAD shows an ad with a chance picked
 * from num, and getwudian reads a flag once per run into wudian and starts a looping banner when
 * that flag is nonzero.
 */
using UnityEngine;

using jalriNor.Devs;

public class GGManager {
    
    public static int wudian = 0;
    public static bool isFirst = true;
    /// <param name="num">决定广告产生机率的参数，参数的范围为2-9 </param>
    public static void showAD(int num)
    {
        Debug.Log("showAD" + num);
		int proportion = 10;//这个宏定义的值是你调用广告控制广告出现概率的值，这个值是一个大于0，小于等于10的值，
	                     //这个值越大那么你调用广告的出现概率就越大,每次调用都会概率的计算，值越小，出现广告的概率越低
        switch (num)
        {
            case 2:
            case 4:
            case 6:
            case 8: proportion = 5;
                break;
            case 3: proportion = 4;
                break;
            case 7: proportion = 3;
                break;
            case 9: proportion = 2;
                break;
            default:
                break;
        }
        // The upper bound 10 is excluded, so ran is 0-9 and the chance is proportion in 10. num 4
        // gives 50% and 9 gives 20%, while 5 or any unlisted value keeps 10 and shows on every
        // call.
        int ran = UnityEngine.Random.Range(0, 10);
        if (ran < proportion)
        {
			AndroidJavaClass aj = new AndroidJavaClass("org.roid.sharp.ILBridge");
			aj.CallStatic("mediaLoadNative");
			aj.Dispose();
				
        }


    }
    public static void getwudian()
    {
        if (!isFirst)
        {
            return;
        }
        // Cleared before the Java call, so later calls return early even if this one throws.
        isFirst = false;
		AndroidJavaClass aj = new AndroidJavaClass("org.roid.sharp.ILBridge");
		int flag = aj.CallStatic<int>("getMediaFlag");

        Debug.Log("getFlag." + flag);
        wudian = flag;
        if (wudian != 0)
        {
			aj.CallStatic("mediaLoopBanner", true);		
        }
		aj.Dispose();
    }
}
