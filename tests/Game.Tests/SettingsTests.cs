/*
 * Drives the running game through GameRun's Start, Play and Restart scripts, then checks what the
 * settings, quality and phone-bridge code leave behind: label texts, audio volume, prefs, shader
 * LOD and the Java calls recorded in AndroidJavaObject.Calls. Each test clears that call list just
 * before the step it watches, so an assertion only sees calls made from that point on. Restart is
 * used to show that a value outlives a new run of the program.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J22 settings and quality, J25 ads and analytics.
    public class SettingsTests : GameRun
    {
        /// <summary>
        /// Class path that prefixes the bridge method names the ad test looks for, as in Bridge +
        /// "mediaLoopBanner".
        /// </summary>
        const string Bridge = "org.roid.sharp.ILBridge.";

        [Fact]
        public void SettingsAreSavedAndApplied()
        {
            Start();
            // Chunk count at the default view distance, kept so the count after the shorter saved
            // distance can be compared with it.
            var chunks = Get<ChunkManager>().Index.Count;
            // Cleared after Start so the setNotification check below counts only calls made by the
            // settings clicks.
            AndroidJavaObject.Calls.Clear();
            Play("click SettingsButton", "click SoundOn", "click NotiOn", "frames 1");
            var settings = Get<Settings>();
            Assert.Equal("128m", settings.ViewDistLabel.text);
            Assert.Equal("100%", settings.SensitivityLabel.text);
            Assert.Equal(0, AudioListener.volume);
            Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith(".setNotification"));
            Assert.True(settings.NotiOff.gameObject.activeSelf);
            Assert.True(settings.SoundOff.gameObject.activeSelf);
            Assert.False(settings.SoundOn.gameObject.activeSelf);
            // the player presses a slider at a quarter of its width, then drags the sliders to their ends
            Play("press Sensitivity0/Bar -25 0 0 0");
            Assert.Equal("75%", settings.SensitivityLabel.text);
            Play("press ViewDist0/Bar 0 0 -60 0", "press Sensitivity0/Bar 0 0 60 0");
            Assert.Equal("96m", settings.ViewDistLabel.text);
            Assert.Equal("150%", settings.SensitivityLabel.text);

            // Volume is set back to 1 first, so a 0 after the restart must come from the saved
            // sound setting and not from the value left here.
            AudioListener.volume = 1;
            Restart();
            Assert.Equal(0, AudioListener.volume);
            Assert.Equal(1, Get<PersonCamera>().sensitivity);
            // 6 chunks around the player instead of 8, and the fog for 6
            Assert.InRange(Get<ChunkManager>().Index.Count, 1, chunks - 1);
            Assert.Equal(0.00013f, RenderSettings.fogDensity);
        }

        [Fact]
        public void ComputeLevelRatesTheDevice()
        {
            try
            {
                // a screen under 200 dpi (the default 96) rates low whatever the rest
                Start("welcome", 5);
                Assert.Equal(3, RenderManager.ComputeLevel);
                Assert.Equal(3, Pref.GetInt("QualityLevel"));
                Assert.StartsWith("3:", Get<GpuTest>().Text.text);
                Play("click Start", "frames 10");
                Assert.NotNull(Get<RenderManager>());
                Assert.Equal(3, RenderManager.QualityLevel);
                // the quality level's shader LOD (200) gives way to the view distance's once the player starts
                Assert.Equal(1000, Shader.globalMaximumLOD);

                // a phone's screen: frames of 1/30 s rate 1, four cores 2
                Environment.SetEnvironmentVariable("SCREEN_DPI", "400");
                Restart("welcome");
                // The expected rating follows the host's core count, so the test holds on machines
                // with any number of cores.
                Assert.Equal(Environment.ProcessorCount == 4 ? 2 : 1, RenderManager.ComputeLevel);
            }
            finally
            {
                // Reset in finally, even when an assertion fails, so later tests start at the
                // default dpi.
                Environment.SetEnvironmentVariable("SCREEN_DPI", null);
            }
        }

        [Fact]
        public void AdsAndAnalyticsReachThePhone()
        {
            var calls = AndroidJavaObject.Calls;
            calls.Clear();
            Start();
            Assert.Contains(Bridge + "mediaLoopBanner", calls);
            Play("click BuildingButton", "click Well", "click Unlock/Button", "click Build", "frames 1", "FINISH", "frames 1");
            var view = Get<BuildingFinishView>();
            // Cleared once the building is done, so mediaLoadNative counts only if the frames and
            // the Close click cause it.
            calls.Clear();
            Play("frames 40", "click Close");
            Assert.False(view.gameObject.activeSelf);
            Assert.Contains(Bridge + "mediaLoadNative", calls);
            Play("click SettingsButton");
            Assert.True(Get<Settings>().gameObject.activeInHierarchy);
        }

        [Fact]
        public void AnalyticsEventsAreSentOnce()
        {
            var calls = AndroidJavaObject.Calls;
            calls.Clear();
            Start(global::Play.Scenes.Tutorial, 5);
            Assert.Single(calls, c => c.EndsWith(".logEvent"));
            // The list is not cleared before the restart, so a second Single shows the new run
            // logs no further event.
            Restart(global::Play.Scenes.Tutorial);
            Assert.Single(calls, c => c.EndsWith(".logEvent"));
        }
    }
}
