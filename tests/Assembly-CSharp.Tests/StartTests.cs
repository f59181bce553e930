/*
 * Drives the game scene through text commands ("wait", "show", "click") and checks the list of
 * open windows, which Scene.Windows returns as a single string. The tests cover menu navigation
 * after the splash, a move relayed through the network manager, and the window manager's overlay
 * and replace rules. Each test calls Scene.Start before it touches the scene.
 */
using System.Collections.Generic;
using MiroRix.UI;
using UnityEngine;
using Xunit;

namespace AssemblyCSharp.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainMenuOpensAfterSplashAndNavigates()
        {
            Scene.Start();
            // Waiting five units lets the splash give way, so only MainMenuWindow should remain
            // open.
            Scene.Run("wait 5");
            Assert.Equal("[windows] MainMenuWindow", Scene.Windows());
            var shown = Scene.Run("show");
            foreach (var b in new[] { "singlePlayerBtn", "skirmishBtn", "multiplayerBtn", "optionsBtn", "quitGameBtn" })
                Assert.Contains("MainMenuWindow." + b, shown);
            Scene.Run("click MainMenuWindow.skirmishBtn");
            Assert.Equal("[windows] SkirmishMenuWindow", Scene.Windows());
            Scene.Run("click SkirmishMenuWindow.backBtn");
            Assert.Equal("[windows] MainMenuWindow", Scene.Windows());
            // An unknown widget name yields a message containing "has no widget" rather than an
            // exception.
            Assert.Contains("has no widget", Scene.Run("click MainMenuWindow.noSuchBtn"));
            Scene.Run("click MainMenuWindow.quitGameBtn");
            Assert.True(Engine.quitRequested);
        }

        [Fact]
        public void MoveIsRelayedByTheHost()
        {
            Scene.Start();
            var network = SceneManager.instance.networkManager;
            var received = new List<FullTurn>();
            // The handler is attached before SetupGame and the send, so the relayed move lands in
            // the list.
            network.OnReceiveMove += received.Add;
            network.SetupGame();
            var turn = new FullTurn { playerId = 1 };
            network.TrySendMove(turn);
            Engine.Run(0.1f);
            Assert.Single(received);
            Assert.Equal(1, received[0].playerId);
            // The received turn carries the same playerId but is a different object from the one
            // sent.
            Assert.NotSame(turn, received[0]);
        }

        [Fact]
        public void WindowRules()
        {
            Scene.Start();
            Scene.Run("wait 5");
            var manager = WindowManager.instance;
            manager.OpenWindowOverlay<AlertWindow>(new AlertWindowParams { title = "t" });
            Engine.Run(1f);
            // An overlay keeps the main menu open beneath it: main menu plus alert makes 2.
            Assert.Equal(2, manager.GetCurrentWindows().Count);

            int countAtCallback = -1;
            manager.OpenWindowOverlay<AlertWindow>(new AlertWindowParams { title = "t", closeFunc = () => countAtCallback = manager.GetCurrentWindows().Count });
            Engine.Run(1f);
            // "#2" picks the second open AlertWindow. With three windows open, the callback sees
            // 2, so the closing window has already left the list when closeFunc runs.
            Scene.Run("click AlertWindow#2.closeBtn");
            Assert.Equal(2, countAtCallback);

            manager.OpenWindow<SkirmishMenuWindow>();
            Engine.Run(1f);
            // OpenWindow, unlike the overlay call, leaves only the new window open.
            Assert.IsType<SkirmishMenuWindow>(Assert.Single(manager.GetCurrentWindows()));
        }
    }
}
