// Stand-in for the game's server. It runs in process and is reached only through the Android shell
// stand-in (requestNet). It keeps one player's state, saved after each request to GameServerState.json in
// the working folder, as a server keeps it across restarts of the app; its clock is UnityEngine.Time.time
// (game seconds) added to a fixed start epoch, and a saved state's clock goes on from where it stopped. Timestamps are unix
// seconds, grow_time and left_time are seconds. Replies are {"code":0,"data":...,"msg":""} or a
// non-zero code with a message.
// Settings: STUB_WHEEL_SEED (int) seeds the lucky wheel's Random (unseeded when absent); STUB_NO_OFFER=1 no
// app offer can be added for the special task (its tips say so).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Server
{
    public static partial class GameServer
    {
        /// <summary>2024-05-01 08:00:00 UTC: the server time when the game time is 0.</summary>
        const long Epoch = 1714550400;

        // Farm rules (sent to the game as config).
        static readonly float[] StageTimes = { 1800, 3600, 5400, 7200 };
        const float GrowTotal = 18000;          // sum of the stage times
        const float GrowWater = 600;            // water one apple drinks from sprout to ripe
        const long ConsumeInterval = 60;        // the pool pays its use once per interval
        const float FruitSpeed = 2;             // per immature apple per interval
        const float GrassSpeed = 1;             // per weed showing per interval
        const int GrassSleep = 7200;
        const int WaterSecond = 10, WaterDropMax = 3, WaterDropCapacity = 30, WaterDayCapacity = 1000;
        const int SunSecond = 30, SunHeapMax = 3, SunHeapCapacity = 10, SunFallDayMax = 300, SunFallDuration = 8;
        const int SunGainBase = 1, SunGainDayTimes = 10, SunGainDirectTimes = 3;
        const int WaterRate = 2, SunRate = 2, SunGainRate = 2, TaskRate = 2;
        const int MatureDayTimes = 3, MatureFreeTimes = 1, MatureSun = 30, MatureInterval = 600;
        const int AccelDayTimes = 5, AccelFreeTimes = 2, AccelSun = 10, AccelDuration = 14400, AccelInterval = 300;

        class FruitState { public string Pos; public double Grow; }
        class GrassState { public string Pos; public long WakeAt; }

        class ServerError : Exception
        {
            public readonly int Code;
            public ServerError(int code, string msg) : base(msg) { Code = code; }
        }

        /// <summary>Everything the server knows about its one player.</summary>
        class Player
        {
            public long Start, SimTime;
            public int Day;
            public bool TutorialDone;
            public double Water, Sun;
            public long TotalGold, UsedGold;
            public int Bags, CaskFruit;
            public List<FruitState> Fruits = new List<FruitState>();
            public List<GrassState> Grasses = new List<GrassState>();
            public int WaterCollectUsed, SunCollectUsed, SunGainUsed, MatureUsed, AccelUsed;
            public long LastMature, LastAccel;
            public double WaterDayCount, SunFallDayCount, WaterFallCount, SunFallCount;
            public long RevealHour = long.MinValue;
            public Dictionary<string, TaskState> Tasks = new Dictionary<string, TaskState>();
            public int SignedDays, PaySign;
            public bool SignedToday;
            public int WheelUsed, Luck;
            public long WheelCycleStart;
            public int[] Fragments = new int[2];
            public List<JObject> WheelHistory = new List<JObject>();
            public JObject WheelPending;
            public List<JObject> CashRecords = new List<JObject>();
            public bool NewPacketGiven;
            public long LastAdPacket;
        }

        const string StateFile = "GameServerState.json";
        static readonly object Gate = new object();
        static Player P;
        /// <summary>Server time at game time 0.</summary>
        static long ClockBase = Epoch;
        static Random WheelRandom;

        /// <summary>Starts over with a fresh player at the current game time.</summary>
        public static void Reset()
        {
            lock (Gate)
            {
                long now = Now();
                SeedWheel();
                var p = new Player { Start = now, SimTime = now, Day = DayOf(now), Water = 2000, Sun = 20, Bags = 10, CaskFruit = 2 };
                // One apple ripe, the others at different stages; fruit_3 is 30 s from its next stage.
                double[] grows = { GrowTotal, 12000, 5370, 1000, 3000 };
                for (int i = 0; i < grows.Length; i++)
                    p.Fruits.Add(new FruitState { Pos = "fruit_" + (i + 1), Grow = grows[i] });
                // Two weeds showing, one asleep for another half hour.
                p.Grasses.Add(new GrassState { Pos = "grass_1", WakeAt = now - 1 });
                p.Grasses.Add(new GrassState { Pos = "grass_2", WakeAt = now - 1 });
                p.Grasses.Add(new GrassState { Pos = "grass_3", WakeAt = now + 1800 });
                foreach (var t in TaskDefs)
                    p.Tasks[t.Pos] = new TaskState { CyclesLeft = t.Cycles };
                p.WheelCycleStart = DayStart(now);
                P = p;
            }
        }

        public static string Request(string route, string paramsJson)
        {
            lock (Gate)
            {
                if (P == null) Load();
                long now = Now();
                try
                {
                    JObject p = ParseParams(paramsJson);
                    Touch(now);
                    JToken data = Dispatch(route ?? "", p, now);
                    File.WriteAllText(StateFile, JsonConvert.SerializeObject(P));
                    return Reply(0, data, "");
                }
                catch (ServerError e)
                {
                    return Reply(e.Code, null, e.Message);
                }
                catch (Exception e)
                {
                    return Reply(500, null, "服务器错误：" + e.Message);
                }
            }
        }

        static JToken Dispatch(string route, JObject p, long now)
        {
            switch (route)
            {
                case "game/tree": return Tree(now);
                case "game/water/collect/info": return CollectInfo("water", p);
                case "game/sun/collect/info": return CollectInfo("sun", p);
                case "game/sun/gain/info": return CollectInfo("gain", p);
                case "game/water/collect": return Collect("water", p, now);
                case "game/sun/collect": return Collect("sun", p, now);
                case "game/sun/gain": return Collect("gain", p, now);
                case "game/fruit/gain/info": return FruitGainInfo(p, now);
                case "game/fruit/gainsell": return FruitGainSell(p, now);
                case "game/fruit/gain": return FruitGain(p, now);
                case "game/fruit/accelerate/info": return AccelerateInfo(now);
                case "game/fruit/accelerate": return Accelerate(p, now);
                case "game/market/info": return MarketInfo(now);
                case "game/market/futureprice": P.RevealHour = HourIndex(now); return MarketInfo(now);
                case "game/market/sell": return MarketSell(now);
                case "game/bag/info":
                    return new JObject { ["cask_count"] = P.Bags, ["fruit_count"] = P.CaskFruit, ["fruit_price"] = Price(HourIndex(now)) };
                case "game/grass/info": return GrassInfo(now);
                case "game/grass/clear": return GrassClear(p, now);
                case "game/tutorial/finish":
                    if (!P.TutorialDone) { P.TutorialDone = true; P.SimTime = now; }
                    return Tree(now);
                case "task/list": return TaskList();
                case "reward/ad": return RewardConfig(Str(p, "pos"));
                case "reward": return Claim(Str(p, "pos"), true);
                case "rewardad": return Claim(Str(p, "pos"), false);
                case "condition/update": return ConditionUpdate(Str(p, "type"), Str(p, "pos"));
                case "game/wheel/info": return WheelInfo(now);
                case "game/wheel/lottery": return WheelLottery(now);
                case "game/wheel/history": return new JObject { ["items"] = new JArray(P.WheelHistory.Select(h => h.DeepClone())) };
                case "wheel/reset": return WheelReset(now);
                case "pay/info": return PayInfo();
                case "pay/history": return PayHistory((int)Num(p, "page"));
                case "user/redpacket/get": return RedPacket(now);
                default: throw Fail(404, "未知的请求：" + route);
            }
        }

        // ---- clock and the farm's own rules ----

        static long Now() => ClockBase + (long)Math.Floor(UnityEngine.Time.time);

        /// <summary>The saved player, with the clock going on from its last request; a fresh one when none is saved.</summary>
        static void Load()
        {
            if (!File.Exists(StateFile))
            {
                Reset();
                return;
            }
            P = JsonConvert.DeserializeObject<Player>(File.ReadAllText(StateFile));
            ClockBase = P.SimTime - (long)Math.Floor(UnityEngine.Time.time);
            SeedWheel();
        }

        static void SeedWheel()
        {
            string seed = Environment.GetEnvironmentVariable("STUB_WHEEL_SEED");
            WheelRandom = int.TryParse(seed, out int s) ? new Random(s) : new Random();
        }

        /// <summary>Local time as the game shows a server timestamp (Constant.TimeStampToDateTime).</summary>
        static DateTime Local(long ts) =>
            TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc), TimeZoneInfo.Local).AddSeconds(ts);

        static int DayOf(long ts) => (int)Math.Floor((Local(ts) - new DateTime(1970, 1, 1)).TotalDays);
        static long DayStart(long ts) => ts - (long)Local(ts).TimeOfDay.TotalSeconds;
        static long HourIndex(long ts) => (long)Math.Floor((Local(ts) - new DateTime(1970, 1, 1)).TotalHours);

        /// <summary>Brings the state up to now: a new day resets the daily counts, then the farm runs.</summary>
        static void Touch(long now)
        {
            int day = DayOf(now);
            if (day > P.Day)
            {
                P.Day = day;
                P.WaterCollectUsed = P.SunCollectUsed = P.SunGainUsed = P.MatureUsed = P.AccelUsed = 0;
                P.WaterDayCount = P.SunFallDayCount = 0;
                P.WheelUsed = 0;
                foreach (var t in TaskDefs.Where(t => t.Daily))
                    P.Tasks[t.Pos] = new TaskState { CyclesLeft = t.Cycles };
                if (P.SignedToday && P.SignedDays >= SignDays.Length) P.SignedDays = 0;
                P.SignedToday = false;
            }
            if (day > DayOf(P.WheelCycleStart) + 6) NewWheelCycle(now);
            Advance(now);
        }

        static bool Ripe(FruitState f) => f.Grow >= GrowTotal;
        static bool GrassShowing(GrassState g, long t) => g.WakeAt <= t;

        /// <summary>WaterHole's use per interval: immature apples and weeds showing.</summary>
        static double Consumption(long t) =>
            P.Fruits.Count(f => !Ripe(f)) * FruitSpeed + P.Grasses.Count(g => GrassShowing(g, t)) * GrassSpeed;

        /// <summary>
        /// Runs the client's rule second by second: apples grow while the pool covers one interval's
        /// use (WaterHole.SetData), and at each interval the pool pays that use only when it can pay it
        /// in full (WaterHole.CheckConsumeWater). Nothing runs until the tutorial is finished, as the
        /// client's pool and launchers wait for it too.
        /// </summary>
        static void Advance(long now)
        {
            if (now <= P.SimTime || !P.TutorialDone)
            {
                P.SimTime = now;
                return;
            }
            long from = Math.Max(P.SimTime, now - 40L * 86400);
            for (long t = from + 1; t <= now; t++)
            {
                if (P.Water >= Consumption(t - 1))
                    foreach (var f in P.Fruits)
                        if (!Ripe(f)) f.Grow = Math.Min(GrowTotal, f.Grow + 1);
                if ((t - P.Start) % ConsumeInterval == 0)
                {
                    double use = Consumption(t);
                    if (P.Water >= use) P.Water -= use;
                }
            }
            P.SimTime = now;
        }

        /// <summary>Water for every apple to finish (duration 0) or to grow `duration` more, as Apple.GetNeedWaterAccelerate.</summary>
        static double NeedWater(double duration)
        {
            double sum = 0;
            foreach (var f in P.Fruits)
            {
                double left = GrowTotal - f.Grow;
                if (duration > 0 && left > duration) left = duration;
                sum += left / GrowTotal * GrowWater;
            }
            return Math.Round(sum, 2);
        }

        static int Price(long hour)
        {
            uint h = unchecked((uint)hour * 2654435761u);
            return 6 + (int)((h >> 16) % 9);
        }

        static long Gold => P.TotalGold - P.UsedGold;

        // ---- game/tree ----

        static JObject Config()
        {
            var stages = new JArray();
            for (int i = 0; i < StageTimes.Length; i++)
                stages.Add(new JObject { ["flg"] = "grow" + (i + 1), ["time"] = StageTimes[i] });
            return new JObject
            {
                ["fruit_count"] = 5,
                ["fruit_config"] = stages,
                ["fruit_mature_day_times"] = MatureDayTimes,
                ["fruit_mature_day_free_times"] = MatureFreeTimes,
                ["fruit_mature_sun_count"] = MatureSun,
                ["fruit_accelerate_day_times"] = AccelDayTimes,
                ["fruit_accelerate_sun_count"] = AccelSun,
                ["fruit_accelerate_duration"] = AccelDuration,
                ["fruit_accelerate_free_times"] = AccelFreeTimes,
                ["fruit_mature_interval"] = MatureInterval,
                ["fruit_accelerate_interval"] = AccelInterval,
                ["fruit_accelerate_floaterval"] = AccelInterval,
                ["fruit_grow_time"] = GrowTotal,
                ["fruit_grow_water_count"] = GrowWater,
                ["water_consume_interval"] = ConsumeInterval,
                ["fruit_water_consume_speed"] = FruitSpeed,
                ["fruit_collect_ad_rate"] = new JArray(2),
                ["grass_clear_day_free_times"] = 3,
                ["grass_sleep_second"] = GrassSleep,
                ["grass_water_consume_speed"] = GrassSpeed,
                ["grass_max"] = 3,
                ["water_drop_collect_rate"] = WaterRate,
                ["sun_second"] = SunSecond,
                ["sun_gain_base"] = SunGainBase,
                ["sun_gain_day_times"] = SunGainDayTimes,
                ["sun_gain_day_rate"] = new JArray(SunGainRate),
                ["sun_fall_duration"] = SunFallDuration,
                ["sun_heap_max"] = SunHeapMax,
                ["sun_heap_capacity"] = SunHeapCapacity,
                ["sun_fall_day_max"] = SunFallDayMax,
                ["sun_heap_collect_rate"] = SunRate,
                ["water_second"] = WaterSecond,
                ["water_day_capacity"] = WaterDayCapacity,
                ["water_drop_max"] = WaterDropMax,
                ["water_drop_capacity"] = WaterDropCapacity,
            };
        }

        static JObject Tree(long now)
        {
            var config = Config();
            var fruits = new JArray(P.Fruits.Select(f => new JObject { ["pos"] = f.Pos, ["grow_time"] = N(f.Grow) }));
            var grasses = new JArray(P.Grasses.Select(g => new JObject
            {
                ["pos"] = g.Pos,
                ["status"] = GrassShowing(g, now) ? 1 : 0,
                ["left_time"] = Math.Max(0, g.WakeAt - now),
            }));
            var root = new JObject
            {
                ["amount"] = Money(),
                ["total_gold"] = P.TotalGold,
                ["used_gold"] = P.UsedGold,
                ["beg_count"] = P.Bags,
                ["fruit_count"] = P.CaskFruit,
                ["fruit_price"] = Price(HourIndex(now)),
                ["sun_fall_day_count"] = N(P.SunFallDayCount),
                ["water_day_count"] = N(P.WaterDayCount),
                ["sun_fall_count"] = N(P.SunFallCount),
                ["water_fall_count"] = N(P.WaterFallCount),
                ["water_pool"] = N(P.Water),
                ["sun_pool"] = N(P.Sun),
                ["sun_gain_used_times"] = P.SunGainUsed,
                ["fruit_mature_used_times"] = P.MatureUsed,
                ["last_mature_time"] = P.LastMature,
                ["fruit_accelerate_used_times"] = P.AccelUsed,
                ["last_accelerate_time"] = P.LastAccel,
                ["ts"] = now,
                // Launchers wait out the rest of the current period from these.
                ["water_incr_time"] = now - (now - P.Start) % WaterSecond,
                ["sun_incr_time"] = now - (now - P.Start) % SunSecond,
                ["fruits"] = fruits,
                ["grasses"] = grasses,
            };
            return new JObject { ["config"] = config, ["root"] = root };
        }

        // ---- water drops and sunshine ----

        static JObject CollectInfo(string kind, JObject p)
        {
            double count = CollectCount(kind, p);
            int rewardType = 2, total = -1, used, rate;
            switch (kind)
            {
                case "water": used = P.WaterCollectUsed; rate = WaterRate; break;
                case "sun": used = P.SunCollectUsed; rate = SunRate; break;
                default:
                    used = P.SunGainUsed; rate = SunGainRate; total = SunGainDayTimes;
                    // The first few intercepts of the day are claimed straight away.
                    if (used < SunGainDirectTimes) rewardType = 3;
                    break;
            }
            return new JObject
            {
                ["ad"] = new JObject { ["reward_type"] = rewardType },
                ["count"] = N(count),
                ["total_times"] = total,
                ["used_times"] = used,
                ["rate"] = rate,
            };
        }

        /// <summary>The amount asked for, checked against what the slots or the falling sun can hold.</summary>
        static double CollectCount(string kind, JObject p)
        {
            double count = Math.Round(Num(p, "count"), 2);
            double cap = kind == "water" ? WaterDropCapacity * WaterDropMax
                : kind == "sun" ? SunHeapCapacity * SunHeapMax : SunGainBase * 2;
            if (kind == "gain" && P.SunGainUsed >= SunGainDayTimes) throw Fail(1, "拦截已达上限，请明日再试。");
            if (count <= 0) throw Fail(1, kind == "water" ? "暂无可领取的水滴" : "暂无可领取的阳光");
            return Math.Min(count, cap);
        }

        static JObject Collect(string kind, JObject p, long now)
        {
            double count = Math.Floor(CollectCount(kind, p));
            bool ad = Bool(p, "is_ad");
            switch (kind)
            {
                case "water":
                    P.Water += count * (ad ? WaterRate : 1);
                    P.WaterDayCount += count;
                    P.WaterFallCount += count;
                    P.WaterCollectUsed++;
                    break;
                case "sun":
                    P.Sun += count * (ad ? SunRate : 1);
                    P.SunFallDayCount += count;
                    P.SunFallCount += count;
                    P.SunCollectUsed++;
                    break;
                default:
                    P.Sun += count * (ad ? SunGainRate : 1);
                    P.SunGainUsed++;
                    break;
            }
            return Tree(now);
        }

        // ---- apples ----

        static FruitState FindFruit(JObject p)
        {
            string pos = Str(p, "pos");
            return P.Fruits.FirstOrDefault(f => f.Pos == pos) ?? throw Fail(1, "苹果不存在");
        }

        static FruitState RipeFruit(JObject p)
        {
            var f = FindFruit(p);
            if (!Ripe(f)) throw Fail(2, "苹果还没有成熟");
            return f;
        }

        static JObject FruitGainInfo(JObject p, long now)
        {
            RipeFruit(p);
            return new JObject { ["fruit_price"] = Price(HourIndex(now)), ["bag_count"] = P.Bags };
        }

        static JObject FruitGainSell(JObject p, long now)
        {
            var f = RipeFruit(p);
            int price = Price(HourIndex(now));
            P.TotalGold += price;
            f.Grow = 0;
            CountAction("fruit");
            return new JObject { ["gold"] = price, ["game"] = Tree(now) };
        }

        static JObject FruitGain(JObject p, long now)
        {
            var f = RipeFruit(p);
            if (P.Bags <= 0) throw Fail(3, "木筐已用完，请先去集市出售苹果");
            P.Bags--;
            P.CaskFruit++;
            f.Grow = 0;
            CountAction("fruit");
            return new JObject { ["fruit_count"] = P.CaskFruit, ["beg_count"] = P.Bags, ["game"] = Tree(now) };
        }

        static long LeftTime(long last, int interval, long now) => last == 0 ? 0 : Math.Max(0, last + interval - now);

        static JObject AccelerateInfo(long now) => new JObject
        {
            ["sun_pool"] = N(P.Sun),
            ["water_pool"] = N(P.Water),
            ["fruit_mature_sun_count"] = MatureSun,
            ["fruit_accelerate_sun_count"] = AccelSun,
            ["fruit_mature_used_times"] = P.MatureUsed,
            ["fruit_accelerate_used_times"] = P.AccelUsed,
            ["fruit_mature_day_times"] = MatureDayTimes,
            ["fruit_accelerate_day_times"] = AccelDayTimes,
            ["fruit_mature_day_free_times"] = MatureFreeTimes,
            ["fruit_accelerate_day_free_times"] = AccelFreeTimes,
            ["fruit_accelerate_duration"] = AccelDuration,
            ["fruit_mature_interval"] = MatureInterval,
            ["fruit_accelerate_interval"] = AccelInterval,
            ["fruit_mature_left_time"] = LeftTime(P.LastMature, MatureInterval, now),
            ["fruit_accelerate_left_time"] = LeftTime(P.LastAccel, AccelInterval, now),
            ["fruit_grow_time"] = GrowTotal,
            ["fruit_grow_water_count"] = GrowWater,
        };

        /// <summary>fruit_mature ripens every apple; fruit_accelerate adds the duration to each. Both spend sun and water.</summary>
        static JObject Accelerate(JObject p, long now)
        {
            string pos = Str(p, "pos");
            bool mature = pos == "fruit_mature";
            if (!mature && pos != "fruit_accelerate") throw Fail(1, "参数错误");
            int used = mature ? P.MatureUsed : P.AccelUsed;
            if (used >= (mature ? MatureDayTimes : AccelDayTimes)) throw Fail(2, "今日加速次数已用完，请明日再来");
            if (LeftTime(mature ? P.LastMature : P.LastAccel, mature ? MatureInterval : AccelInterval, now) > 0)
                throw Fail(3, "阳光加速冷却中，请稍后再试");
            if (P.Fruits.All(Ripe)) throw Fail(4, "苹果都已成熟，请先采摘");
            double water = NeedWater(mature ? 0 : AccelDuration);
            int sun = mature ? MatureSun : AccelSun;
            if (water > P.Water) throw Fail(5, "水滴不足,不可进行阳光加速.");
            if (sun > P.Sun) throw Fail(6, "阳光不足,不可进行阳光加速.");
            P.Water -= water;
            P.Sun -= sun;
            foreach (var f in P.Fruits)
                f.Grow = mature ? GrowTotal : Math.Min(GrowTotal, f.Grow + AccelDuration);
            if (mature) { P.MatureUsed++; P.LastMature = now; }
            else { P.AccelUsed++; P.LastAccel = now; }
            return Tree(now);
        }

        // ---- market and cask ----

        /// <summary>Twelve hourly prices: seven past hours, this hour, and four to come shown as "?" until revealed this hour.</summary>
        static JObject MarketInfo(long now)
        {
            long hour = HourIndex(now);
            var items = new JArray();
            for (long h = hour - 7; h <= hour + 4; h++)
                items.Add(new JObject
                {
                    ["price"] = h <= hour || P.RevealHour == hour ? Price(h).ToString(CultureInfo.InvariantCulture) : "?",
                    ["time"] = (int)(((h % 24) + 24) % 24),
                });
            return new JObject
            {
                ["price_title"] = "最近12小时苹果价格",
                ["gold"] = Gold,
                ["fruit_count"] = P.CaskFruit,
                ["fruit_price"] = Price(hour),
                ["price_items"] = items,
                ["ts"] = now,
            };
        }

        /// <summary>Sells the whole cask at this hour's price; the emptied baskets come back.</summary>
        static JObject MarketSell(long now)
        {
            if (P.CaskFruit <= 0) throw Fail(1, "暂无苹果出售");
            long gain = (long)P.CaskFruit * Price(HourIndex(now));
            P.TotalGold += gain;
            P.Bags += P.CaskFruit;
            P.CaskFruit = 0;
            var game = Tree(now);
            game["beg_count"] = P.Bags;
            game["total_gold"] = P.TotalGold;
            game["used_gold"] = P.UsedGold;
            return new JObject { ["gold"] = gain, ["game"] = game };
        }

        // ---- weeds ----

        static JObject GrassInfo(long now)
        {
            int showing = P.Grasses.Count(g => GrassShowing(g, now));
            return new JObject
            {
                ["grasses"] = new JArray(P.Grasses.Select(g => new JObject { ["pos"] = g.Pos, ["left_time"] = Math.Max(0, g.WakeAt - now) })),
                // Water the weeds showing drink in an hour.
                ["consumption"] = (long)(showing * GrassSpeed * 3600 / ConsumeInterval),
                ["count"] = showing,
            };
        }

        static JObject GrassClear(JObject p, long now)
        {
            string pos = Str(p, "pos");
            var g = P.Grasses.FirstOrDefault(x => x.Pos == pos) ?? throw Fail(1, "杂草不存在");
            if (!GrassShowing(g, now)) throw Fail(2, "杂草还没有长出");
            g.WakeAt = now + GrassSleep;
            return Tree(now);
        }

        // ---- helpers ----

        static Exception Fail(int code, string msg) => new ServerError(code, msg);

        static string Reply(int code, JToken data, string msg) =>
            new JObject { ["code"] = code, ["data"] = data ?? JValue.CreateNull(), ["msg"] = msg ?? "" }.ToString(Formatting.None);

        static JObject ParseParams(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new JObject();
            try { return JToken.Parse(json) as JObject ?? new JObject(); }
            catch (JsonException) { return new JObject(); }
        }

        static string Str(JObject p, string key)
        {
            JToken t = p[key];
            if (t == null || t.Type == JTokenType.Null) return "";
            return t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);
        }

        static double Num(JObject p, string key)
        {
            JToken t = p[key];
            switch (t?.Type)
            {
                case JTokenType.Integer:
                case JTokenType.Float: return (double)t;
                case JTokenType.Boolean: return (bool)t ? 1 : 0;
                case JTokenType.String:
                    return double.TryParse((string)t, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
                default: return 0;
            }
        }

        static bool Bool(JObject p, string key)
        {
            JToken t = p[key];
            if (t?.Type == JTokenType.String) return (string)t == "true" || (string)t == "1";
            return Num(p, key) != 0;
        }

        /// <summary>Whole numbers as integers (the game reads many with .i), others to two places.</summary>
        static JToken N(double x) =>
            Math.Abs(x - Math.Round(x)) < 1e-6 ? new JValue((long)Math.Round(x)) : new JValue(Math.Round(x, 2));
    }
}
