/*
 * Tests TweakMan against the nested Settings class. They cover finding attributed static fields
 * and properties, private ones included, each named as the reflected type name plus the member.
 * They also cover float steps of a thousandth of the range that are clamped and written back to
 * the member, bool switching, and the listing format. Settings values are static and shared by all
 * tests, so the float checks are made relative to the value at the start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Tweaker;
using Xunit;

public class TweakerTests
{
    static class Settings
    {
        /// <summary>
        /// Private members are found too; SpeedValue and ZombiesValue below let the tests read
        /// them.
        /// </summary>
        [TweakFloat(0.0f, 10.0f)]
        static float Speed = 5.0f;

        [TweakBool]
        static bool Zombies { get; set; } = true;

        [TweakBool]
        public static bool Alarm = false;

        public static float SpeedValue => Speed;
        public static bool ZombiesValue => Zombies;
    }

    static TweakMan Discover(out Tweakable speed, out Tweakable zombies)
    {
        var tweakMan = new TweakMan();
        tweakMan.Initialize(null, new List<string>());
        // A nested type's name takes a '+' before the nested class, as Type.FullName writes it.
        speed = tweakMan.Tweakables.Single(t => t.Name == "TweakerTests+Settings.Speed");
        zombies = tweakMan.Tweakables.Single(t => t.Name == "TweakerTests+Settings.Zombies");
        return tweakMan;
    }

    [Fact]
    public void InitializeFindsFieldsAndPropertiesSortedByName()
    {
        // The test expects the shared singleton to list only these three members, sorted by name.
        Singleton<TweakMan>.Instance.Initialize(null, new List<string> { "MapGeneration" });
        Assert.Equal(new[] { "TweakerTests+Settings.Alarm", "TweakerTests+Settings.Speed", "TweakerTests+Settings.Zombies" },
                     Singleton<TweakMan>.Instance.Tweakables.Select(t => t.Name));
    }

    [Fact]
    public void FloatStepsAThousandthOfItsRangeClampedAndWrittenBack()
    {
        TweakMan tweakMan = Discover(out Tweakable speed, out _);
        float start = Settings.SpeedValue;
        tweakMan.Increment(speed);
        // A range of 0 to 10 gives steps of 0.01, so 5.0 goes to 5.01, and two steps down then
        // give 4.99. The comparison is to four decimal places.
        Assert.Equal(start + 0.01f, Settings.SpeedValue, 4);
        tweakMan.Decrement(speed);
        tweakMan.Decrement(speed);
        Assert.Equal(start - 0.01f, Settings.SpeedValue, 4);

        // 1100 steps of 0.01 add 11, which is more than the range, so the value stops at the 10
        // maximum from any start. The default stays the value found when Discover ran.
        for (int i = 0; i < 1100; i++) { tweakMan.Increment(speed); }
        Assert.Equal(10.0f, Settings.SpeedValue);
        Assert.Equal(10.0f, speed.GetValue());
        Assert.Equal(start, speed.GetDefaultValue());
    }

    [Fact]
    public void FlagSwitchesOnAndOffAndUnknownTweakableIsLeftAlone()
    {
        TweakMan tweakMan = Discover(out _, out Tweakable zombies);
        tweakMan.Decrement(zombies);
        Assert.False(Settings.ZombiesValue);
        tweakMan.Increment(zombies);
        tweakMan.Increment(zombies);
        Assert.True(Settings.ZombiesValue);

        // A tweakable from another TweakMan is not one of this manager's, so Decrement leaves the
        // member set to true.
        Discover(out _, out Tweakable otherZombies);
        tweakMan.Decrement(otherZombies);
        Assert.True(Settings.ZombiesValue);
        Assert.Equal(true, otherZombies.GetValue());
    }

    [Fact]
    public void ListAllPrintsValueDefaultMinAndMax()
    {
        TweakMan tweakMan = Discover(out _, out _);
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { tweakMan.Debug_ListAll(); }
        finally { Console.SetOut(console); }
        // A bool lists False and True as its minimum and maximum.
        Assert.Contains("TweakerTests+Settings.Alarm: False [default: False, min: False, max: True]", output.ToString());
    }
}
