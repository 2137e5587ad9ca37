/*
 * Calls game helper code directly in the test process: number, time, water and color formatting,
 * the frame-driven countdown, two listener registries and the AES helpers. The Collection
 * attribute puts the class in the in-process collection, so xUnit does not run it in parallel with
 * tests of that collection that share the engine's statics.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Rules the jobs rest on, called in process. The engine's statics are shared, so these run one at a time.
[Collection("in-process")]
public class RuleTests
{
    [Fact]
    public void ConvertToKMG_picks_the_unit_by_powers_of_a_thousand()
    {
        Assert.Equal("943.09", Constant.ConvertToKMG(943.09m));
        Assert.Equal("1.5K", Constant.ConvertToKMG(1500m));
        Assert.Equal("2.35M", Constant.ConvertToKMG(2345678m));
        Assert.Equal("-3G", Constant.ConvertToKMG(-3000000000m));
        // 2345678 gives 2.345678 millions and shows as 2.35, two decimals rounded; trailing zeros
        // are dropped, as 1.5K and -3G show.
        Assert.Equal("1T", Constant.ConvertToKMG(1000000000000m));
    }

    [Fact]
    public void FormatTime_shows_hours_only_when_there_are_some_and_nothing_below_zero()
    {
        Assert.Equal("01:01:05", Constant.FormatTime(3665));
        Assert.Equal("02:05", Constant.FormatTime(125));
        // 9.7 s shows 00:09, so fractions are dropped rather than rounded.
        Assert.Equal("00:09", Constant.FormatTime(9.7f));
        Assert.Equal("", Constant.FormatTime(-1));
    }

    [Fact]
    public void Water_amounts_and_fixed_decimals_are_formatted_without_rounding_up()
    {
        Assert.Equal("999mg", Constant.WaterNumFormat(999));
        Assert.Equal("1.5g", Constant.WaterNumFormat(1460));
        // 3.129 floored to two decimals is 3.12, not 3.13.
        Assert.Equal("3.12", Constant.ToFixedFloor(3.129f, 2));
    }

    [Fact]
    public void HexToColor_reads_rgb_and_optional_alpha()
    {
        // Hex 80 is 128, so green and alpha are 128/255; with only six digits, alpha defaults to
        // 1.
        Color c = Constant.HexToColor("#FF800080");
        Assert.Equal(1f, c.r, 3);
        Assert.Equal(128 / 255f, c.g, 3);
        Assert.Equal(0f, c.b, 3);
        Assert.Equal(128 / 255f, c.a, 3);
        Assert.Equal(1f, Constant.HexToColor("0x000000").a);
    }

    [Fact]
    public void CountDownTimer_counts_down_once_a_second_on_the_frame_loop_and_stops_at_zero()
    {
        var seen = new List<float>();
        var go = new GameObject("timer");
        Constant.CountDownTimer(go, 3.4f, t => seen.Add(t));
        // 180 steps of 1/30 s give six seconds of frames, more than the 3.4 s needed; the timer
        // reports whole seconds left, 3, 2, 1, 0, and nothing after zero.
        for (int i = 0; i < 30 * 6; i++) EngineLoop.Step(1f / 30);
        Assert.Equal(new List<float> { 3, 2, 1, 0 }, seen);
        Object.DestroyImmediate(go);
    }

    [Fact]
    public void EventBus_delivers_to_each_listener_until_removed()
    {
        var got = new List<object>();
        System.Action<object> listener = d => got.Add(d);
        // Only the first emit is delivered: the second comes after RemoveListener, and the third
        // after RemoveAllListener clears the re-added listener.
        EventBus.GetInstance().AddListener("rule-test", listener);
        EventBus.GetInstance().Emit("rule-test", 1);
        EventBus.GetInstance().RemoveListener("rule-test", listener);
        EventBus.GetInstance().Emit("rule-test", 2);
        EventBus.GetInstance().AddListener("rule-test", listener);
        EventBus.GetInstance().RemoveAllListener("rule-test");
        EventBus.GetInstance().Emit("rule-test", 3);
        Assert.Equal(new List<object> { 1 }, got);
    }

    [Fact]
    public void Handlers_fire_once_when_removed_and_again_when_kept()
    {
        var got = new List<string>();
        GameCtrl.Handlers.AddStaticListener("rule-key", d => got.Add(d), null, new JSONObject("{\"type\":\"ad\"}"));
        Assert.Equal("ad", GameCtrl.eventDictionary["rule-key"].type);
        // The type from the JSONObject is stored on the entry, and registering the same key a
        // second time throws.
        Assert.Throws<System.ArgumentException>(() => GameCtrl.Handlers.AddStaticListener("rule-key", null, null));
        GameCtrl.Handlers.InvokeKey("rule-key", "a");
        GameCtrl.Handlers.InvokeKeyAndRemove("rule-key", "b");
        // InvokeKeyAndRemove fires the handler and drops it, so the call with "c" finds nothing.
        GameCtrl.Handlers.InvokeKeyAndRemove("rule-key", "c");
        Assert.Equal(new List<string> { "a", "b" }, got);
    }

    [Fact]
    public void AES_round_trips_text_including_non_ascii()
    {
        string secret = AESEncryption.AESEncrypt("果园 orchard 123");
        Assert.NotEqual("果园 orchard 123", secret);
        // The encrypted text differs from the input, and decrypting restores it exactly, Chinese
        // characters included.
        Assert.Equal("果园 orchard 123", AESEncryption.AESDecrypt(secret));
    }
}
