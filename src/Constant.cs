/*
 * Collects the client's shared settings: server paths with their paired _POS keys, Android bridge
 * names, mode switches, enums and reward field keys. Static helpers here format numbers, colors,
 * times and masses, build timestamps and event keys, check strings, and pick a reward type from
 * JSON. Others drive LeanTween countdowns, fades and sways. No helper keeps state except
 * GetEventKey's counter. CountDownTimer and the sway helpers cancel every tween on their
 * GameObject first, so starting one stops any other tween running on that object.
 */
#pragma warning disable 169,114,108,219
using System;
using UnityEngine;

public static class Constant
{
    public const string GAME_NAME = "多多果园";
    #region server
    /// <summary>
    /// URL ends with a slash and the endpoint paths below have none at the start, so URL + path
    /// joins without a doubled slash.
    /// </summary>
    public const string URL = "http://203.0.113.10:19900/";

    public const string TestToken = "YOUR_TEST_TOKEN";
    public const string TestUID = "177";

    //访问量统计
    public const string VISIT = "user/visit";

    // 大树
    public const string BIGTREE = "game/tree";

    //==== 自动领取水滴
    public const string COLLECT_WATER = "game/water/collect";
    public const string COLLECT_WATER_POS = "water_collect";
    //浇水 领取经验
    public const string COLLECT_WATER_INFO = "game/water/collect/info";
    public const string COLLECT_WATER_INFO_POS = "water_collect_info";

    //=== 自动领取阳光
    public const string COLLECT_SUN = "game/sun/collect";
    public const string COLLECT_SUN_POS = "sun_collect";
    //采蜜 领取经验
    public const string COLLECT_SUN_INFO = "game/sun/collect/info";
    public const string COLLECT_SUN_INFO_POS = "sun_collect_info";

    //施肥（401）
    public const string GAIN_SUN = "game/sun/gain";
    public const string GAIN_SUN_POS = "sun_gain";
    //施肥 领取经验（400）
    public const string GAIN_SUN_INFO = "game/sun/gain/info";
    public const string GAIN_SUN_INFO_POS = "sun_gain_info";

    //== 采摘 领取水滴
    public const string COLLECT_FRUIT = "game/water/collect";
    public const string COLLECT_FRUIT_POS = "water_collect";
    //采摘 领取经验
    public const string COLLECT_FRUIT_INFO = "game/water/collect/info";
    public const string COLLECT_FRUIT_INFO_POS = "water_collect_info";


    //加速次数信息
    public const string ACCELERATE_INFO = "game/fruit/accelerate/info";
    public const string ACCELERATE_INFO_POS = "fruit_accelerate_info";

    //水果加速
    public const string ACCELERATE_FRUIT = "game/fruit/accelerate";
    public const string ACCELERATE_FRUIT_MATURE_POS = "fruit_mature";
    public const string ACCELERATE_FRUIT_POS = "fruit_accelerate";


    //一键出售
    public const string FRUIT_GAINSELL = "game/fruit/gainsell";

    //微信登陆
    public const string WX = "user/wx";
    //保存上传游戏数据
    public const string GAMEDATA = "user/game";
    // 关卡列表
    public const string LEVELLIST = "stage/list";
    //获取游戏配置(折扣）
    public const string CONFIG = "client/conf";
    //=================
    // 检查版本更新
    public const string VERSION = "client/version";
    // 获取广告配置
    public const string AD = "ad/conf";
    // 支付套餐信息
    public const string PAYINFO = "pay/info";
    // 支付套餐列表
    public const string PAYLIST = "pay/list";

    // 支付
    public const string PAYSTART = "pay/start";
    //支付历史记录
    public const string PAYHISTORY = "pay/history";
    //奖励
    public const string REWARD = "reward";
    // 奖励广告
    public const string REWARDAD = "rewardad";

    public const string REWARD_AD_CONFIG = "reward/ad";
    // 任务列表
    public const string TASKLIST = "task/list";

    public const string ANDOID_CLASS = "UnityBridge";
    public const string ANDOID_METHOD_POST = "postMessage";

    public const string USER_REDPACKET_GET = "user/redpacket/get";

    public const string TURNTABLE_DATA = "game/wheel/info";
    public const string TURNTABLE_RUN = "game/wheel/lottery";
    public const string TURNTABLE_HISTORY = "game/wheel/history";
    public const string TURNTABLE_RESET = "wheel/reset";

    public const string GRASS_INFO = "game/grass/info";
    public const string CUT_GRASS = "game/grass/clear";


    public const string FRUIT_GAIN_INFO = "game/fruit/gain/info"; //采摘信息（468）
    public const string FRUIT_GAIN = "game/fruit/gain"; //采摘（469）

    public const string CASK_INFO = "game/bag/info"; //酒桶信息（457）

    public const string MARKET_INFO = "game/market/info"; //集市信息（410）
    public const string MARKET_SELL = "game/market/sell"; //出售（411）
    public const string MARKET_FUTUREPRICE = "game/market/futureprice"; //商品趋势（412）

    public const string TUTORIAL_FINISH = "game/tutorial/finish"; //完成教学（413）

    public const string CONDITION_UPDATE = "condition/update"; //更新条件（1000）
    public const string TOOL_OPENSPECIAL = "tool/openspecial"; //开启特殊钻（1001）

    //重量单位
    public const string MASS_UNIT = "g";

    public const float TILE_DISTANCE_MAX = 0.5f;
    public const float TILE_DISTANCE_MIN = 0.01f;
    public const float PIXELRATE = 0.4658475f;

    public enum TestMode
    {
        open,
        close
    }
    //客户端连接模式
    public enum ConnectMode
    {
        local,
        onlien
    }
    public enum AndroidPost
    {
        unity,
        android
    }

    public enum RECEIVE_STATE
    {
        success,
        fail,
        close
    }

    public enum RewardType
    {
        diamond = 1,
        coin = 2,
        iphone = 3,
        ipad = 4,
        help = 5,
        telephone_charge5 = 6,
        telephone_charge100 = 7,
        pay_sign = -1,
    }

    /// <summary>
    /// String keys for reward fields; some names differ from their values, such as Coin mapping to
    /// "gold" and Barrel to "bag".
    /// </summary>
    public class RewardKey
    {
        public const string Fruit = "fruit";
        public const string Drip = "water";
        public const string Sunlight = "sun";
        public const string Coin = "gold";
        public const string Barrel = "bag";
        public const string PaySign = "pay_sign";
    }

    public struct ConditionType
    {
        public const string ad = "ad";
        public const string adset = "adset";
        public const string special = "special";
        public const string share = "share";
    }

    public const string oss = "http://cdn.orchard-assets.example/pintu/mapData-1.json";

    //网络环境配置
    public const TestMode TestModeState = TestMode.close;
    public const ConnectMode ConnectModeState = ConnectMode.onlien;
    public const AndroidPost AndroidPostState = AndroidPost.android;

    public const bool IS_HIGH = false;

    public const string ANDROIDCLASS = "com.meltadex.game.pgdd.UnityBridge";

    //地区
    public const string CN = "china";
    public const string US = "usa";

    #endregion
    #region game
    // 数值转换为k m g t
    public static string ConvertToKMG(decimal data, int decimalPlaces = 2)
    {
        // The suffix is chosen from Math.Abs, so the sign carries through: 1500 gives "1.5K",
        // -2500000 gives "-2.5M", and anything from 10^12 up stays in T. Math.Round on decimal
        // rounds halves to even.
        string strReturn = "";
        int oneS = 1000;
        //小于1000 为1 等于 为943.09
        if (Math.Abs(data) < oneS)
        {
            strReturn = "";
            return Math.Round(data, decimalPlaces) + strReturn;
        }
        //小于 1000 的平方=1000000 等于 943099
        if (Math.Abs(data) < (decimal)Math.Pow(oneS, 2))
        {
            strReturn = "K";
            return Math.Round(data / oneS, decimalPlaces) + strReturn;
        }
        //小于1000的3次方1000000000 等于943099099 
        if (Math.Abs(data) < (decimal)Math.Pow(oneS, 3))
        {
            strReturn = "M";
            return Math.Round(data / (decimal)Math.Pow(oneS, 2), decimalPlaces) + strReturn;
        }
        // 小于1000的4次方=1000000000000 等于 943099099098 
        if (Math.Abs(data) < (decimal)Math.Pow(oneS, 4))
        {
            strReturn = "G";
            return Math.Round(data / (decimal)Math.Pow(oneS, 3), decimalPlaces) + strReturn;
        }

        strReturn = "T";
        return Math.Round(data / (decimal)Math.Pow(oneS, 4), decimalPlaces) + strReturn;
    }
    //16进制 => color
    public static Color HexToColor(string hex)
    {
        // Removes "0x" and "#", then reads three hex pairs as RGB in 0..1; alpha is 1 unless
        // exactly 8 characters remain. For example, "#FF8000" gives (1, 0.502, 0, 1). Fewer than 6
        // characters makes Substring throw, and non-hex digits make byte.Parse throw
        // FormatException.
        hex = hex.Replace("0x", ""); //in case the string is formatted 0xFFFFFF
        hex = hex.Replace("#", ""); //in case the string is formatted #FFFFFF
        float maxByte = 255.0f;
        float alpha = 255.0f / maxByte;
        //normalization
        float br = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber) / maxByte;
        float bg = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber) / maxByte;
        float bb = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber) / maxByte;
        if (hex.Length == 8)
        {
            alpha = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) / maxByte;
        }
        return new Color(br, bg, bb, alpha);
    }
    //时间戳 转为 时间
    public static DateTime TimeStampToDateTime(string timeStamp)
    {
        // The Unix epoch is converted to local time first, so the result is a local DateTime;
        // double.Parse throws on text that is not a number.
        DateTime dateTimeStart = TimeZoneInfo.ConvertTime(new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc), TimeZoneInfo.Local);
        return dateTimeStart.AddSeconds(double.Parse(timeStamp));
    }
    //时间转换
    public static string FormatTime(float seconds)
    {
        // The cast drops fractions, and the pattern depends on size: 3725 gives "01:02:05", 65
        // gives "01:05" and 5 gives "00:05". Hours come from TotalHours, so 90000 gives "25:00:00"
        // rather than wrapping at a day.
        TimeSpan ti = new TimeSpan(0, 0, (int)seconds);
        string stime = "";

        int hours = (int)ti.TotalHours;
        if (hours > 0)
        {
            stime = hours.ToString("00") + ":" + ti.Minutes.ToString("00") + ":" + ti.Seconds.ToString("00");
        }
        if ((hours == 0) && ti.Minutes > 0)
        {
            stime = ti.Minutes.ToString("00") + ":" + ti.Seconds.ToString("00");
        }
        if ((hours == 0) && (ti.Minutes == 0))
        {
            stime = "00:" + ti.Seconds.ToString("00");
        }

        // Negative input still builds a string above, but it is discarded here and an empty string
        // is returned.
        if (seconds < 0)
        {
            return "";
        }
        return stime;
    }
    //mass 转换成相应的kg数 1000g=1kg 
    public static int FormatMass(float m)
    {
        // Converts grams to whole kilograms by rounding: 1499 gives 1 and 1600 gives 2.
        return Mathf.RoundToInt((m * 0.001f));
    }
    //获得时间戳 如果为true则返回秒级别，否则返回毫秒级别
    public static string GetTimeStampStr(bool inSeconds = false)
    {
        // The default here is milliseconds, while GetTimeStamp defaults to seconds; the value is
        // returned as a "?v=" query-string fragment.
        return "?v=" + GetTimeStamp(inSeconds);
    }
    public static long GetTimeStamp(bool inSeconds = true)
    {
        TimeSpan elapsed = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
        long t;
        // Convert.ToInt64 rounds to the nearest integer rather than truncating, so an elapsed 10.6
        // seconds gives 11.
        if (inSeconds)
        {
            t = Convert.ToInt64(elapsed.TotalSeconds);  //精确到秒
        }
        else
        {
            t = Convert.ToInt64(elapsed.TotalMilliseconds);//精确到毫秒
        }
        return t;
    }

    /// <summary>
    /// Running suffix shared by every GetEventKey call; it grows by the same step on each call and
    /// nothing shown here resets it.
    /// </summary>
    private static float keyL;
    public static string GetEventKey()
    {
        TimeSpan elapsed = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));
        keyL += 57.29578f;
        // Millisecond time followed by the counter, so calls within one millisecond differ by
        // their counter suffix.
        return Convert.ToInt64(elapsed.TotalMilliseconds).ToString() + keyL.ToString();
    }

    public static bool IsURLStr(string s)
    {
        if (s.Contains("https://"))
        {
            return true;
        }
        return false;
    }
    public static bool IsNullStr(string s)
    {
        // Treats null, empty and the literal words "null", "Null" and "NULL" as empty; other
        // casings such as "nULL" count as text.
        if ((s == null) || (s.Equals("null")) || s.Equals("Null") || s.Equals("NULL") || s.Equals("") || string.IsNullOrEmpty(s))
        {
            return true;
        }
        return false;
    }

    public static bool IntToBool(int v)
    {
        // Only 1 maps to true; 0 and every other value, such as 2 or -1, give false.
        if (v == 0)
        {
            return false;
        }
        if (v == 1)
        {
            return true;
        }
        return false;
    }
    //是否是 数字
    public static bool IsNumber(string message)
    {
        try
        {
            // Convert.ToInt32 returns 0 for a null string, so null counts as a number; "1.5",
            // non-digits and values beyond the int range throw and give false.
            int i = System.Convert.ToInt32(message);
            Debug.Log(i);
            return true;
        }
        catch
        {
            return false;
        }
    }

    #region 奖励类型
    public static RewardType GetRewardType(JSONObject reward)
    {
        // Fields are checked in priority order: a diamond field wins over pay_ticket, which wins
        // over item_type. An unmatched item_type, or none of these fields, leaves the diamond
        // default.
        RewardType rewardType = RewardType.diamond;
        if (reward.HasField("diamond"))
        {
            rewardType = RewardType.diamond;
        }
        else if (reward.HasField("pay_ticket"))
        {
            rewardType = RewardType.coin;
        }
        else if (reward.HasField("item_type"))
        {
            switch (reward["item_type"].str)
            {
                case "diamond":
                    rewardType = RewardType.diamond;
                    break;
                case "pay_ticket":
                    rewardType = RewardType.coin;
                    break;
                case "iphone":
                    rewardType = RewardType.iphone;
                    break;
                case "ipad":
                    rewardType = RewardType.ipad;
                    break;
                case "telephone_charge5":
                    rewardType = RewardType.telephone_charge5;
                    break;
                case "telephone_charge100":
                    rewardType = RewardType.telephone_charge100;
                    break;
                case "help":
                    rewardType = RewardType.help;
                    break;
            }
        }
        return rewardType;
    }
    #endregion

    #region 倒计时

    public static void CountDownTimer(GameObject obj, float startTime, Action<float> callBack, bool isCountDown = true)
    {
        // Rounds the start so the ticks land on whole numbers; 2.6 becomes 3.
        startTime = Mathf.Round(startTime);
        // LeanTween.cancel(obj) stops every tween on obj, so only one timer runs per object and
        // any other animation on it, such as a sway, is cut off.
        LeanTween.cancel(obj);

        if (isCountDown)
        {
            // Counting down from 3 calls back 3 at once, then 2, 1 and 0 one second apart. The
            // tick that sees startTime at 0 cancels the repeat but still reports 0.
            callBack(startTime--);
            // Repeats without limit; the cancel inside the callback is what ends it.
            LeanTween.delayedCall(obj, 1.0f, () =>
            {
                if (startTime <= 0)
                {
                    LeanTween.cancel(obj);
                }
                callBack(startTime--);
            }).setRepeat(-1);
        }
        else
        {
            int time = 0;
            // Counting up to 3 calls back 0 at once, then 1, 2 and 3. The tick where time reaches
            // startTime cancels the repeat and still reports that value.
            callBack(time++);
            LeanTween.delayedCall(obj, 1.0f, () =>
            {
                if (time >= startTime)
                {
                    LeanTween.cancel(obj);
                }
                callBack(time++);
            }).setRepeat(-1);
        }
    }


    #endregion
    #region LeanTween 动画
    public static LTDescr FadeIn(GameObject obj, float time, Action callBack = null)
    {
        // FadeIn expects obj to already carry a CanvasGroup; unlike FadeOut it does not add one,
        // and it looks the component up on every update.
        return LeanTween.value(obj, (float val) =>
        {
            obj.GetComponent<CanvasGroup>().alpha = val;
        }, 0, 1, time).setEaseOutQuart().setOnComplete(() =>
        {
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    public static LTDescr FadeOut(GameObject obj, float time, Action callBack = null)
    {
        // Adds a CanvasGroup when one is missing, so the fade always has an alpha to drive.
        CanvasGroup cGroup = obj.GetComponent<CanvasGroup>();
        if (cGroup == null)
        {
            cGroup = obj.AddComponent<CanvasGroup>();
        }
        return LeanTween.value(obj, (float val) =>
        {
            cGroup.alpha = val;
        }, 1, 0, time).setEaseOutQuart().setOnComplete(() =>
        {
            if (callBack != null)
            {
                callBack();
            }
        });
    }
    //中心旋转z轴摇晃
    private const float shakingV = 0.2f;
    private const float shakingAngle = 15;
    /// <summary>
    /// 开启摇摆动画
    /// </summary>
    /// <param name="obj"></param>
    public static void StartSwayAnimation(GameObject obj)
    {
        if (obj != null)
        {
            // Cancelling first resets the rotation, so a new sway starts from upright instead of
            // mid-swing.
            StopSwayAnimation(obj);
            // Runs four chained rotations: to -15 degrees in 0.1 s, to +15 in 0.2 s, back to -15
            // in 0.2 s, then to 0 in 0.1 s, about 0.6 s in all.
            LeanTween.rotateZ(obj, -shakingAngle, 0.1f).setOnComplete(() =>
            {
                LeanTween.rotateZ(obj, shakingAngle, shakingV).setOnComplete(() =>
                {
                    LeanTween.rotateZ(obj, -shakingAngle, shakingV).setOnComplete(() =>
                    {
                        LeanTween.rotateZ(obj, 0, 0.1f);
                    });
                });
            });

        }
    }
    /// <summary>
    /// 停止摇摆动画
    /// </summary>
    /// <param name="obj"></param>
    public static void StopSwayAnimation(GameObject obj)
    {
        if (obj != null)
        {
            LeanTween.cancel(obj);
            // Sets the world rotation to identity, undoing any partial sway left by the cancelled
            // tweens.
            obj.transform.rotation = Quaternion.identity;
        }
    }
    #endregion
    #region 水量
    //格式化水量大小
    public static string WaterNumFormat(decimal num)
    {
        //小于1000 mg
        if (num < 1000)
        {
            // Any value below 1000, negatives included, is shown unchanged with "mg".
            return num + "mg";
        }
        // 1250 becomes 1.25, which Math.Round to one place turns into 1.2 because decimal halves
        // round to even, giving "1.2g".
        return Math.Round((num / 1000), 1) + "g";
    }
    #endregion
    #region 数字转换
    //根据传过来的数值 保留小数点几位（截取 不四舍五入）
    public static string ToFixedFloor(float num, int digits)
    {
        // Scales up, floors, then scales back: 3.14159 with 2 digits gives 314.159, floored to
        // 314, giving "3.14". Floor moves negatives down, so -1.234 gives "-1.24".
        int t = (int)Math.Pow(10, digits);

        double temp = Math.Floor(num * t) / t;

        return temp.ToString("F" + digits);
    }
    #endregion
    #region 时间
    /// <summary>
    /// 时间戳转日期
    /// </summary>
    /// <param name="unixTimestamp"></param>
    /// <param name="fmt"></param>
    /// <returns> string</returns>
    public static string unix2Str(long unixTimestamp, string fmt)
    {
        //unix时间戳的基准时间是1970年1月1日 0点0分0秒 UTC 时间
        var dateTimeBase = TimeZoneInfo.ConvertTime(new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc), TimeZoneInfo.Local);
        //TimeZoneInfo.Local 代表当前电脑的时区
        var dateTime = dateTimeBase.AddSeconds(unixTimestamp);
        // Like TimeStampToDateTime, this counts seconds from the epoch in local time and then
        // formats with fmt; for example, "yyyy-MM-dd HH:mm" gives a local date string.
        return dateTime.ToString(fmt);
    }
    #endregion
    #endregion
}
