// Stand-in for the game's server (part 2): tasks, sign-in, reward claims, the lucky wheel, cash and the
// red packet. See GameServer.cs for the clock and the farm.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs.Server
{
    public static partial class GameServer
    {
        class TaskDef
        {
            public string Pos, Name, ActionType, Action;
            public int Target, Cycles;
            /// <summary>reward_type, how ReceiveUI claims it: 1 ad then single, 2 doubled after an ad or free, 3 direct.</summary>
            public int RewardType = 2;
            public bool ShowCycle, Daily = true;
            public JObject Reward;
        }

        /// <summary>status 0 = not done, 1 = done and not claimed, 2 = claimed.</summary>
        class TaskState { public int Count, Status, CyclesLeft; }

        /// <summary>One task for each path TaskJumpController knows, plus the hidden ad-authorize task.</summary>
        static readonly TaskDef[] TaskDefs =
        {
            new TaskDef { Pos = "task_fruit", Name = "收获3个苹果", ActionType = "game", Action = "fruit", Target = 3, Cycles = 1,
                Reward = new JObject { ["gold"] = 300 } },
            new TaskDef { Pos = "task_watch_ad", Name = "观看1次视频", ActionType = "game", Action = "watch_ad", Target = 1, Cycles = 5,
                ShowCycle = true, Reward = new JObject { ["water"] = 100 } },
            new TaskDef { Pos = "task_special", Name = "体验推荐应用", ActionType = "app", Action = "special", Target = 1, Cycles = 3,
                ShowCycle = true, RewardType = 3, Reward = new JObject { ["sun"] = 20, ["pay_sign"] = 1 } },
            new TaskDef { Pos = "task_share", Name = "分享给好友", ActionType = "app", Action = "share", Target = 1, Cycles = 1,
                RewardType = 1, Reward = new JObject { ["bag"] = 5 } },
            new TaskDef { Pos = "task_ad_authorize", Name = "开启广告授权", ActionType = "app_one_time", Action = "ad_authorize", Target = 1,
                Cycles = 1, Daily = false, RewardType = 3, Reward = new JObject { ["fruit"] = 2 } },
        };

        static readonly JObject[] SignDays =
        {
            new JObject { ["water"] = 50 }, new JObject { ["sun"] = 10 }, new JObject { ["gold"] = 200 },
            new JObject { ["bag"] = 3 }, new JObject { ["water"] = 100 }, new JObject { ["sun"] = 20 },
            new JObject { ["fruit"] = 3 },
        };

        const int GoldPerYuan = 10000;
        const int WheelDayTimes = 10, WheelFreeTimes = 1, WheelRate = 2;
        const string WheelPos = "wheel_lottery";

        // ---- tasks and sign-in ----

        static int SignStatus(int i) =>
            i < P.SignedDays ? 2 : i == P.SignedDays && !P.SignedToday ? 1 : 0;

        static JObject TaskList()
        {
            var signs = new JArray();
            for (int i = 0; i < SignDays.Length; i++)
                signs.Add(new JObject
                {
                    ["name"] = "第" + (i + 1) + "天",
                    ["pos"] = "sign_" + (i + 1),
                    ["status"] = SignStatus(i),
                    ["reward"] = SignDays[i].DeepClone(),
                });
            var tasks = new JArray();
            foreach (var t in TaskDefs)
            {
                var s = P.Tasks[t.Pos];
                tasks.Add(new JObject
                {
                    ["name"] = t.Name,
                    ["pos"] = t.Pos,
                    ["count"] = s.Count,
                    ["status"] = s.Status,
                    ["show_cycle_count"] = t.ShowCycle ? 1 : 0,
                    ["cycle_count"] = s.CyclesLeft,
                    // The special task's tips tell why no app offer could be added (STUB_NO_OFFER=1).
                    ["tips"] = t.Action == "special" && Environment.GetEnvironmentVariable("STUB_NO_OFFER") == "1"
                        ? "暂无可体验的应用，请稍后再试" : "",
                    ["reward"] = t.Reward.DeepClone(),
                    ["config"] = new JObject { ["count"] = t.Target, ["action_type"] = t.ActionType, ["action"] = t.Action },
                });
            }
            return new JObject
            {
                ["gold"] = Gold,
                ["water"] = (long)P.Water,
                ["sign_finish"] = P.SignedToday,
                ["sign_list"] = signs,
                ["task_list"] = tasks,
            };
        }

        static void CountTask(TaskDef t)
        {
            var s = P.Tasks[t.Pos];
            if (s.Status != 0) return;
            s.Count = Math.Min(t.Target, s.Count + 1);
            if (s.Count >= t.Target) s.Status = 1;
        }

        static void CountAction(string action)
        {
            foreach (var t in TaskDefs.Where(t => t.Action == action)) CountTask(t);
        }

        /// <summary>Counts towards the task at pos (ads watched there, native tasks done, ad permission set).</summary>
        static JObject ConditionUpdate(string type, string pos)
        {
            var t = TaskDefs.FirstOrDefault(d => d.Pos == pos);
            if (t == null) return new JObject { ["type"] = type, ["pos"] = pos, ["counted"] = false };
            CountTask(t);
            var s = P.Tasks[t.Pos];
            return new JObject { ["type"] = type, ["pos"] = pos, ["counted"] = true, ["count"] = s.Count, ["status"] = s.Status };
        }

        static int SignIndex(string pos) =>
            pos.StartsWith("sign_") && int.TryParse(pos.Substring(5), out int n) && n >= 1 && n <= SignDays.Length ? n - 1 : -1;

        /// <summary>The reward at pos and how it may be claimed: {reward, ad:{reward_type}, rate, pos}.</summary>
        static JObject RewardConfig(string pos)
        {
            if (pos == WheelPos && P.WheelPending != null) return (JObject)P.WheelPending.DeepClone();
            JObject reward = ClaimableReward(pos, out int rewardType);
            return new JObject
            {
                ["reward"] = reward.DeepClone(),
                ["ad"] = new JObject { ["reward_type"] = rewardType },
                ["rate"] = TaskRate,
                ["pos"] = pos,
            };
        }

        static JObject ClaimableReward(string pos, out int rewardType)
        {
            rewardType = 2;
            int sign = SignIndex(pos);
            if (sign >= 0)
            {
                int st = SignStatus(sign);
                if (st == 2) throw Fail(1, "该天已签到");
                if (st == 0) throw Fail(1, P.SignedToday ? "今日已签到，请明日再来" : "还不能签到");
                return SignDays[sign];
            }
            var t = TaskDefs.FirstOrDefault(d => d.Pos == pos) ?? throw Fail(1, "奖励不存在");
            int status = P.Tasks[t.Pos].Status;
            if (status == 0) throw Fail(1, "任务未完成");
            if (status == 2) throw Fail(1, "奖励已领取");
            rewardType = t.RewardType;
            return t.Reward;
        }

        /// <summary>reward (doubled, after an ad) and rewardad (single) pay the reward at pos and mark it claimed.</summary>
        static JObject Claim(string pos, bool doubled)
        {
            int rate = doubled ? TaskRate : 1;
            if (pos == WheelPos)
            {
                var pending = P.WheelPending ?? throw Fail(1, "奖励已领取");
                P.WheelPending = null;
                // The draw itself paid the prize once; a doubled claim adds the rest.
                rate = doubled && (int)pending["ad"]["reward_type"] == 1 ? (int)pending["rate"] : 1;
                if (rate > 1) PayWheel((JObject)pending["reward"], rate - 1);
                return new JObject { ["pos"] = pos, ["reward"] = pending["reward"].DeepClone(), ["rate"] = rate };
            }
            JObject reward = ClaimableReward(pos, out int rewardType);
            if (rewardType != 2) rate = 1;
            Pay(reward, rate);
            int sign = SignIndex(pos);
            if (sign >= 0)
            {
                P.SignedDays++;
                P.SignedToday = true;
            }
            else
            {
                var s = P.Tasks[pos];
                s.CyclesLeft--;
                if (s.CyclesLeft > 0) { s.Count = 0; s.Status = 0; }
                else s.Status = 2;
            }
            return new JObject { ["pos"] = pos, ["reward"] = reward.DeepClone(), ["rate"] = rate };
        }

        static void Pay(JObject reward, int rate)
        {
            foreach (var kv in reward)
            {
                long n = (long)kv.Value;
                switch (kv.Key)
                {
                    case "sun": P.Sun += n * rate; break;
                    case "water": P.Water += n * rate; break;
                    case "fruit": P.CaskFruit += (int)(n * rate); break;
                    case "gold": P.TotalGold += n * rate; break;
                    case "bag": P.Bags += (int)(n * rate); break;
                    case "pay_sign": P.PaySign += (int)n; break;
                }
            }
        }

        // ---- lucky wheel ----

        class SpinItem
        {
            public int Id, Weight, Count;
            public string Name, Image, Key, Title;
        }

        /// <summary>The plate's eight slots with the names and images TurntableUI maps. The phone
        /// charges pay a fragment under the keys TurntableCompleteUI reads for them (fruit, bag).</summary>
        static readonly SpinItem[] SpinItems =
        {
            new SpinItem { Id = 1, Name = "gold_b.png", Image = "gold.png", Count = 2000, Weight = 6, Key = "gold", Title = "金币" },
            new SpinItem { Id = 2, Name = "water_s.png", Image = "water.png", Count = 20, Weight = 20, Key = "water", Title = "水滴" },
            new SpinItem { Id = 3, Name = "sun_b.png", Image = "sun.png", Count = 50, Weight = 8, Key = "sun", Title = "阳光" },
            new SpinItem { Id = 4, Name = "telephone_charge5.png", Image = "telephone_charge5.png", Count = 1, Weight = 10, Key = "fruit", Title = "5元话费碎片" },
            new SpinItem { Id = 5, Name = "gold_s.png", Image = "gold.png", Count = 200, Weight = 25, Key = "gold", Title = "金币" },
            new SpinItem { Id = 6, Name = "water_b.png", Image = "water.png", Count = 200, Weight = 8, Key = "water", Title = "水滴" },
            new SpinItem { Id = 7, Name = "sun_s.png", Image = "sun.png", Count = 10, Weight = 22, Key = "sun", Title = "阳光" },
            new SpinItem { Id = 8, Name = "telephone_charge100.png", Image = "telephone_charge100.png", Count = 1, Weight = 1, Key = "bag", Title = "100元话费碎片" },
        };

        static readonly (string Name, string Image, int Total)[] Goods =
        {
            ("5元话费", "telephone_charge5.png", 10),
            ("100元话费", "telephone_charge100.png", 100),
        };

        static void NewWheelCycle(long now)
        {
            P.WheelCycleStart = DayStart(now);
            P.Fragments = new int[Goods.Length];
            P.Luck = 0;
        }

        static JObject WheelInfo(long now)
        {
            var goods = new JArray();
            for (int i = 0; i < Goods.Length; i++)
                goods.Add(new JObject
                {
                    ["id"] = i + 1,
                    ["name"] = Goods[i].Name,
                    ["image"] = Goods[i].Image,
                    ["my_fragment"] = P.Fragments[i],
                    ["total_fragment"] = Goods[i].Total,
                });
            return new JObject
            {
                ["packet"] = new JObject { ["gold"] = Gold, ["water"] = (long)P.Water, ["sun"] = (long)P.Sun },
                ["is_ad"] = P.WheelUsed >= WheelFreeTimes,
                ["used_times"] = P.WheelUsed,
                ["total_times"] = WheelDayTimes,
                ["luck"] = P.Luck,
                ["pos"] = WheelPos,
                ["spin_items"] = new JArray(SpinItems.Select(s => new JObject
                {
                    ["id"] = s.Id, ["name"] = s.Name, ["image"] = s.Image, ["count"] = s.Count,
                })),
                ["physical_goods"] = goods,
                ["time_cycles"] = new JArray("00:00"),
                ["day_cycles"] = new JArray(P.WheelCycleStart, P.WheelCycleStart + 6 * 86400),
                // A new cycle may start only on a day with no draw yet.
                ["is_reset_cycle"] = P.WheelUsed == 0,
            };
        }

        static void PayWheel(JObject reward, int times)
        {
            foreach (var kv in reward)
            {
                long n = (long)kv.Value * times;
                switch (kv.Key)
                {
                    case "gold": P.TotalGold += n; break;
                    case "water": P.Water += n; break;
                    case "sun": P.Sun += n; break;
                    case "fruit": P.Fragments[0] += (int)n; break;
                    case "bag": P.Fragments[1] += (int)n; break;
                }
            }
        }

        /// <summary>Draws a slot by weight with the (seedable) Random and pays it at once; a doubled claim adds the rest.</summary>
        static JObject WheelLottery(long now)
        {
            if (P.WheelUsed >= WheelDayTimes) throw Fail(1, "抽奖次数不足");
            int roll = WheelRandom.Next(SpinItems.Sum(s => s.Weight));
            SpinItem item = SpinItems.Last();
            foreach (var s in SpinItems)
            {
                if (roll < s.Weight) { item = s; break; }
                roll -= s.Weight;
            }
            var reward = new JObject { [item.Key] = item.Count };
            PayWheel(reward, 1);
            P.WheelUsed++;
            P.Luck++;
            P.WheelHistory.Insert(0, new JObject { ["create_time"] = now, ["name"] = item.Title, ["count"] = item.Count });
            bool fragment = item.Key == "fruit" || item.Key == "bag";
            var reply = new JObject
            {
                ["spin_id"] = item.Id,
                ["reward"] = reward,
                ["ad"] = new JObject { ["reward_type"] = fragment ? 0 : 1 },
                ["rate"] = fragment ? 1 : WheelRate,
                ["pos"] = WheelPos,
            };
            P.WheelPending = (JObject)reply.DeepClone();
            return reply;
        }

        static JObject WheelReset(long now)
        {
            if (P.WheelUsed > 0) throw Fail(1, "今日已进行抽奖，无法重置，请明日再试！");
            NewWheelCycle(now);
            return WheelInfo(now);
        }

        // ---- cash and red packet ----

        static double Money() => Math.Floor(Gold * 100.0 / GoldPerYuan) / 100;

        static double Withdrawn() => Math.Round(P.CashRecords.Where(r => (int)r["status"] == 3).Sum(r => (double)r["amount"]), 2);

        static JObject PayInfo()
        {
            double money = Money();
            var list = new JArray();
            (double amount, string mode, int days, string desc)[] options =
            {
                (0.3, "open", 0, "新人专享"), (1, "order", 3, "打卡3天可提现"), (5, "order", 7, "打卡7天可提现"), (20, "order_open", 15, "打卡15天可提现"),
            };
            for (int i = 0; i < options.Length; i++)
                list.Add(new JObject
                {
                    ["id"] = i + 1,
                    ["cash_mode"] = options[i].mode,
                    ["money"] = options[i].amount,
                    ["clock_indays"] = options[i].days,
                    ["weigh"] = i + 1,
                    ["cash_desc"] = options[i].desc,
                    ["disabled"] = options[i].amount > money || options[i].days > P.PaySign,
                });
            return new JObject
            {
                ["money"] = money,
                ["rate"] = GoldPerYuan,
                ["gold"] = Gold,
                ["withdrawn"] = Withdrawn(),
                ["clock_in_days"] = P.PaySign,
                ["cash_list"] = list,
            };
        }

        /// <summary>Cash records, newest first, ten a page from page 1; an empty array past the last page.</summary>
        static JArray PayHistory(int page)
        {
            if (page < 1) page = 1;
            return new JArray(P.CashRecords.AsEnumerable().Reverse().Skip((page - 1) * 10).Take(10).Select(r => r.DeepClone()));
        }

        /// <summary>
        /// type 1: the new-player packet, cashed out at once (a record on the withdraw tab); type 2: an
        /// ad packet of gold, at most one every four hours; type 0: nothing.
        /// </summary>
        static JObject RedPacket(long now)
        {
            int type = 0, diamond = 0;
            if (!P.NewPacketGiven)
            {
                type = 1;
                diamond = 3000;
                P.NewPacketGiven = true;
                P.CashRecords.Add(new JObject
                {
                    ["time"] = now, ["amount"] = (double)diamond / GoldPerYuan, ["desc"] = "新人红包提现成功", ["status"] = 3,
                });
            }
            else if (P.LastAdPacket == 0 || now - P.LastAdPacket >= 4 * 3600)
            {
                type = 2;
                diamond = 500;
                P.LastAdPacket = now;
                P.TotalGold += diamond;
            }
            return new JObject
            {
                ["type"] = type,
                ["my"] = new JObject { ["amount"] = Withdrawn() },
                ["reward"] = new JObject { ["diamond"] = diamond },
            };
        }
    }
}
