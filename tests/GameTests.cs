/*
 * Runs the whole game under test. Each test starts a ZomGame after clearing its static crash flag,
 * runs single frames, and reads the screen stack through ScreenManager.Instance. The crash screen
 * and its cut text are private, so they are read by reflection. The tests cover the start-up
 * screens, handing input from the press-start screen to the menu, and what a fault thrown in
 * Update or in Draw does to the crash screen.
 */
using System;
using System.Linq;
using System.Reflection;
using Core;
using DebugUtil;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using ZomLib;

// The game runs under Xvfb; each test starts its own, one at a time.
public class GameTests
{
    /// <summary>
    /// Throws from Update, or from Draw when FailInDraw is set, so a test can drive either crash
    /// path.
    /// </summary>
    class FaultyScreen : GameScreen
    {
        public string Message;
        public bool FailInDraw;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus)
        {
            if (!FailInDraw) { throw new InvalidOperationException(Message); }
        }

        public override void Draw(GameTime gameTime)
        {
            if (FailInDraw) { throw new InvalidOperationException(Message); }
        }
    }

    static global::ZomGame.ZomGame StartGame()
    {
        // The flag is static and outlives each game, so it is cleared before every start;
        // otherwise one test's crash would carry into the next.
        global::ZomGame.ZomGame.handledException = false;
        var game = new global::ZomGame.ZomGame();
        game.RunOneFrame();
        return game;
    }

    static CrashScreen CrashScreenOf(global::ZomGame.ZomGame game)
    {
        // Reflection on the private field, so the test breaks if the field is renamed.
        return (CrashScreen)typeof(global::ZomGame.ZomGame).GetField("crashScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
    }

    static Type[] ScreenTypes()
    {
        return ScreenManager.Instance.GetScreens().Select(s => s.GetType()).ToArray();
    }

    [Fact]
    public void StartShowsLoadingThenTitleScreensInMenus()
    {
        using var game = StartGame();
        // After the first frame only the loading screen is on the stack; the next frame replaces
        // it with the three screens it was given, bottom first.
        Assert.Equal(new[] { typeof(LoadingScreen) }, ScreenTypes());
        Assert.Equal(1280, game.GraphicsDevice.PresentationParameters.BackBufferWidth);
        Assert.Equal(720, game.GraphicsDevice.PresentationParameters.BackBufferHeight);
        Assert.Equal(7, game.Components.Count);
        Assert.Equal(GamerPresenceMode.InMenus, Singleton<PresenceManager>.Instance.PresenceMode);

        game.RunOneFrame();
        Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen), typeof(PressStartScreen) }, ScreenTypes());
    }

    [Fact]
    public void StartGivesTheMenuFocusAndExitEndsTheGame()
    {
        using var game = StartGame();
        game.RunOneFrame();
        bool exiting = false;
        game.Exiting += (sender, e) => exiting = true;
        // A default KeyboardState has no keys down, so enter counts as a new press of Enter.
        // heldEnter has Enter down in both frames, so it is not a new press, and the next
        // assertion checks that it changed nothing.
        var enter = new InputState { CurrentKeyboardState = new KeyboardState(Keys.Enter) };
        var heldEnter = new InputState { CurrentKeyboardState = enter.CurrentKeyboardState, LastKeyboardState = enter.CurrentKeyboardState };

        ScreenManager.Instance.GetScreens().Last().HandleInput(heldEnter);
        Assert.Equal(3, ScreenManager.Instance.GetScreens().Length);
        ScreenManager.Instance.GetScreens().Last().HandleInput(enter);
        Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) }, ScreenTypes());

        // This frame gives MainMenuScreen the focus. The test expects Exiting to be raised only
        // once a frame has run after the menu's Exit call.
        game.RunOneFrame();
        Assert.False(exiting);
        ScreenManager.Instance.GetScreens().Last().HandleInput(enter);
        game.RunOneFrame();
        Assert.True(exiting);
    }

    [Fact]
    public void UpdateFaultShowsTheCrashScreen()
    {
        using var game = StartGame();
        CrashScreen crashScreen = CrashScreenOf(game);
        // 100 rows of 300 characters are both too many and too wide, so the crash screen has to
        // cut rows and characters alike.
        string longTrace = string.Join("\n", Enumerable.Repeat(new string('x', 300), 100));
        ScreenManager.Instance.AddScreen(new FaultyScreen { Message = longTrace }, null);

        game.RunOneFrame();
        Assert.True(global::ZomGame.ZomGame.handledException);
        Assert.True(ScreenManager.Instance.HandledException);
        Assert.StartsWith("Something Evil happened!", crashScreen.TitleMessage);
        // The test expects Callstack to hold the exception message, a newline, then a trace that
        // names the failing method.
        Assert.StartsWith(longTrace + "\n", crashScreen.Callstack);
        Assert.Contains("FaultyScreen.Update", crashScreen.Callstack);

        // The crash screen runs from now on, and cuts the trace to the screen.
        game.RunOneFrame();
        string[] visible = ((string)typeof(CrashScreen).GetField("visibleCallstack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(crashScreen)).Split('\n');
        // The ranges show that some rows were dropped and each row was shortened, without relying
        // on the font's exact sizes.
        Assert.InRange(visible.Length, 10, 99);
        Assert.InRange(visible[0].Length, 50, 299);
    }

    [Fact]
    public void DrawFaultUpdatesTheCrashTextWithoutCrashing()
    {
        using var game = StartGame();
        ScreenManager.Instance.AddScreen(new FaultyScreen { Message = "bad draw", FailInDraw = true }, null);

        game.RunOneFrame();
        // A fault in Draw is expected to fill the crash text without setting the crash flag.
        Assert.False(global::ZomGame.ZomGame.handledException);
        Assert.StartsWith("bad draw\n", CrashScreenOf(game).Callstack);
    }
}
