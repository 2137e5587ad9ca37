/*
 * Serializable data classes that mirror the game's state: tuning values in Config, the player's
 * counters and timestamps in Root, and lists of fruit and grass positions. Only plain fields are
 * declared, and other code reads them directly. Sunshine compares root.sun_gain_used_times with
 * config.sun_gain_day_times, and the grass code works from root.grasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameData
{

    /// <summary>
    /// A Config appears here and again inside Root; the sunshine code reads this top-level one.
    /// </summary>
    public Config config;
    public Root root;

    [Serializable]
    public class Fruit_configItem
    {
        public string flg;
        public float time;
    }

    [Serializable]
    public class Config
    {
        public float fruit_count;
        public List<Fruit_configItem> fruit_config;
        public float fruit_mature_day_times;
        public float fruit_mature_day_free_times;
        public float fruit_mature_sun_count;
        public float fruit_accelerate_day_times;
        public float fruit_accelerate_sun_count;
        public float fruit_accelerate_duration;
        public float fruit_accelerate_free_times;
        public float fruit_mature_interval;
        public float fruit_accelerate_interval;
        public float fruit_accelerate_floaterval;
        public float fruit_grow_time;
        public float fruit_grow_water_count;
        public float water_consume_interval;
        public float fruit_water_consume_speed;
        public List<float> fruit_collect_ad_rate;
        public float grass_clear_day_free_times;
        public float grass_sleep_second;
        public float grass_water_consume_speed;
        public float grass_max;
        public float water_drop_collect_rate;
        public float sun_second;
        public float sun_gain_base;
        public float sun_gain_day_times;
        public List<float> sun_gain_day_rate;
        public float sun_fall_duration;
        public float sun_heap_max;
        public float sun_heap_capacity;
        public float sun_fall_day_max;
        public float sun_heap_collect_rate;
        public float water_second;
        public float water_day_capacity;
        public float water_drop_max;
        public float water_drop_capacity;

    }

    [Serializable]
    public class FruitsItem
    {
        public string pos;
        public float grow_time;
    }

    [Serializable]
    public class GrassesItem
    {
        /// <summary>
        /// EffectsManager matches this value by string equality, and the matching entry's list
        /// index picks the grass object in GameMain's grassArray.
        /// </summary>
        public string pos;
        public int status;
        /// <summary>
        /// GrassLauncher reads this as whole seconds until the grass grows back; zero or less shows
        /// the grass at once.
        /// </summary>
        public int left_time;
    }

    [Serializable]
    public class Root
    {
        public Config config;
        public float amount;
        public long total_gold;
        public long used_gold;
        public int beg_count;
        public int fruit_count;
        public float fruit_price;
        public float sun_fall_day_count;
        public float water_day_count;
        public float sun_fall_count;
        public float water_fall_count;
        public float water_pool;
        public float sun_pool;
        /// <summary>
        /// While this stays below config.sun_gain_day_times, a tap on a sunshine may claim it and
        /// the hand hint is shown.
        /// </summary>
        public float sun_gain_used_times;
        public float fruit_mature_used_times;
        public float last_mature_time;
        public float fruit_accelerate_used_times;
        public float last_accelerate_time;
        public long ts;
        public long water_incr_time;
        public long sun_incr_time;
        public List<FruitsItem> fruits;
        public List<GrassesItem> grasses;
    }

}
