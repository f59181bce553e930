/*
 * Drives the options, audio, visual, resolution-verify and feedback windows through typed scene
 * commands, then checks engine state, window stacks and captured standard output. Printed runs a
 * list of commands inside one capture of standard output. The first test restarts the scene on the
 * same data folder, so settings saved in one session must come back in the next. The resolution
 * checks record the Screen state before applying and compare it after a revert, a countdown or a
 * keep.
 */
using System;
using System.IO;
using System.Linq;
using MiroRix.UI;
using UnityEngine;
using Xunit;

namespace AssemblyCSharp.Tests
{
    public class OptionsTests
    {
        /// <summary>What the commands print to standard output (OpenURL, Analytics, Screen).</summary>
        static string Printed(params string[] commands)
        {
            // Each command runs in order inside a single capture, so the returned text is the
            // output of all of them joined; the strings that Run returns are dropped.
            return Scene.Printed(() => { foreach (var c in commands) Scene.Run(c); });
        }

        [Fact]
        public void VolumesAreRestoredAndAResolutionIsAppliedAndReverted()
        {
            // The folder is kept for the second Start, which must read back the slider values
            // saved in this session; a new folder would start from defaults.
            var data = Scene.NewDataPath();
            Scene.Start(data);
            Scene.Run("wait 5");
            Scene.Run("click MainMenuWindow.optionsBtn");
            Assert.Contains("OptionsWindow.versionLbl: 1.0.0", Scene.Run("show"));
            Scene.Run("click OptionsWindow.audioOptionsBtn");
            Scene.Run("slide AudioSettingsWindow.volumeSld 0.5");
            Scene.Run("slide AudioSettingsWindow.musicSld 0.4");
            Scene.Run("slide AudioSettingsWindow.effectsSld 0.3");
            Scene.Run("click AudioSettingsWindow.backBtn");

            // Same data folder as the first session, so the audio values set above are expected to
            // be loaded again.
            Scene.Start(data);
            Scene.Run("wait 5");
            var audio = AudioManager.instance;
            // Music can be on either of the two sources, so the check uses whichever one is
            // playing.
            var music = audio.audioSource1.isPlaying ? audio.audioSource1 : audio.audioSource2;
            Assert.True(music.isPlaying);
            // The last argument is the precision in decimal places. Music volume is 0.4 and the
            // master volume 0.5, read from AudioListener.
            Assert.Equal(0.4f, music.volume, 3);
            Assert.Equal(0.5f, AudioListener.volume, 3);
            Scene.Run("click MainMenuWindow.optionsBtn");
            Scene.Run("click OptionsWindow.audioOptionsBtn");
            var shown = Scene.Run("show");
            Assert.Contains("volumeSld = 0.5", shown);
            Assert.Contains("musicSld = 0.4", shown);
            Assert.Contains("effectsSld = 0.3", shown);

            Scene.Run("click AudioSettingsWindow.backBtn");
            Scene.Run("click OptionsWindow.visualOptionsBtn");
            // The starting resolution and full-screen flag are kept so that the revert below can
            // be compared against them.
            var before = Screen.currentResolution;
            bool wasFull = Screen.fullScreen;
            Scene.Run("click VisualSettingsWindow.resolutionBtn");
            Assert.Contains("ResolutionRow#4.mainLbl: 1366x768", Scene.Run("show"));
            Scene.Run("click ResolutionRow#4.mainBtn");
            Assert.Contains("Resolution: 1366x768", Scene.Run("show"));
            // This toggles full screen, so after apply the flag must be the opposite of wasFull.
            Scene.Run("click VisualSettingsWindow.fullScreenBtn");
            Scene.Run("click VisualSettingsWindow.applyBtn");
            Assert.Equal(1366, Screen.currentResolution.width);
            Assert.Equal(!wasFull, Screen.fullScreen);
            // Apply opens the verify window, whose countdown starts at 9 here.
            Assert.Contains("Reverting in 9...", Scene.Run("show"));
            Scene.Run("click ResolutionVerifyWindow.revertBtn");
            Assert.Equal(before.width, Screen.currentResolution.width);
            Assert.Equal(wasFull, Screen.fullScreen);
            // After the revert, only the visual settings window is left on the stack.
            Assert.Equal("[windows] VisualSettingsWindow", Scene.Windows());
        }

        [Fact]
        public void MusicSliderInAGameLeavesTheMenuTrackStopped()
        {
            Scene.Start();
            Scene.Run("wait 5");
            Scene.Run("click MainMenuWindow.skirmishBtn");
            Scene.Run("click SkirmishMenuWindow.startGameBtn");
            Scene.Run("click GameUIManager.menuBtn");
            Scene.Run("click GamePausedWindow.optionsBtn");
            Scene.Run("click OptionsWindow.audioOptionsBtn");
            // The slider is moved during a game, not in the main menu.
            Scene.Run("slide AudioSettingsWindow.musicSld 0.7");
            var audio = AudioManager.instance;
            var playing = new[] { audio.audioSource1, audio.audioSource2 }.Where(s => s.isPlaying);
            // Exactly one source may be playing, and it must be the in-game soundtrack; the menu
            // track must not have restarted.
            Assert.Equal(new[] { "Soundtrack_Admiral" }, playing.Select(s => s.clip.name));
        }

        [Fact]
        public void CountdownRevertsUnlessTheWindowIsClosedFirst()
        {
            Scene.Start();
            Scene.Run("wait 5");
            // A known starting resolution gives the countdown a value to revert to.
            Screen.SetResolution(1920, 1080, true);
            var p = new ResolutionVerifyWindowParams { newResolution = new Resolution { width = 1280, height = 720 }, isFullScreen = true };
            WindowManager.instance.OpenWindow<ResolutionVerifyWindow>(p);
            // At 9.5 seconds the label reads 1 and the width is still 1280. By the next check the
            // width is back at 1920 and only the visual settings window remains.
            Engine.Run(9.5f);
            Assert.Equal(1280, Screen.currentResolution.width);
            Assert.Contains("Reverting in 1...", Scene.Run("show"));
            Assert.Equal(1920, Screen.currentResolution.width);
            Assert.Equal("[windows] VisualSettingsWindow", Scene.Windows());

            // Second pass: keep is clicked after 1 second, then 12 seconds run, longer than the
            // countdown. The width must stay 1280, and the keep returns to OptionsWindow.
            WindowManager.instance.OpenWindow<ResolutionVerifyWindow>(p);
            Engine.Run(1f);
            Scene.Run("click ResolutionVerifyWindow.keepBtn");
            Engine.Run(12f);
            Assert.Equal(1280, Screen.currentResolution.width);
            Assert.Equal("[windows] OptionsWindow", Scene.Windows());
        }

        [Fact]
        public void FeedbackCommunityFollowsThePlatformAndTheUpdatePopHides()
        {
            Scene.Start();
            var settings = ResourceSingleton<DoomstarSettings>.Instance;
            // Setting the flag before the menu appears makes the update button show.
            settings.isUpdateAvailable = true;
            Scene.Run("wait 5");
            // The update button opens the community link, clears the flag and hides itself.
            Assert.Contains("[OpenURL] https://studio.example/doomstar/community", Printed("click MainMenuWindow.updateBtn"));
            Assert.False(settings.isUpdateAvailable);
            Assert.DoesNotContain("updateBtn", Scene.Run("show"));

            Scene.Run("click MainMenuWindow.optionsBtn");
            Scene.Run("click OptionsWindow.feedbackBtn");
            var itch = Printed("click FeedbackWindow.communityBtn");
            settings.platformType = DoomstarSettings.PlatformType.Steam;
            var steam = Printed("click FeedbackWindow.communityBtn");
            // The platform is set back before any assert runs, so the shared settings instance
            // keeps Itch even if a check fails.
            settings.platformType = DoomstarSettings.PlatformType.Itch;
            Assert.Contains("[OpenURL] https://studio.example/doomstar/community", itch);
            Assert.Contains("Steam overlay: Community", steam);
            Assert.DoesNotContain("OpenURL", steam);
            Assert.Contains("[Analytics] Click_Community", steam);
        }
    }
}
