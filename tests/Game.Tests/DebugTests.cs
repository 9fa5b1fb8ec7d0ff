/*
 * Drives the debug console through Play, which runs each line and then one engine frame, and
 * checks its cheat commands, the log window's per-type lists and tabs, the on-screen log and FPS
 * labels, and that malformed commands leave the backpack unchanged.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J23 the debug console and log.
    public class DebugTests : GameRun
    {
        [Fact]
        public void ConsoleCommandsActAndLogsAreListedByType()
        {
            Start();
            var backpack = Get<Backpack>();
            var gems = backpack.Gem;
            // BLOCK takes a block id and a count; the assertion below expects the count to be set
            // to 7, not added.
            Play("GEM 50", "BLOCK 3 7");
            Assert.Equal(gems + 50, backpack.Gem);
            Assert.Equal(7, backpack.BlockCounts[3]);
            // This is logged before LOG opens the window, so the warning list must already be
            // collecting; the error below is logged after it opens.
            Debug.LogWarning("before the box");
            Play("LOG");
            var log = Get<DebugLogDisplayer>();
            Debug.LogError("in the box");
            // The settings click adds an info line, and the Warning tab should leave only the
            // warning panel active.
            Play("click SettingsButton", "click Tabs/Warning", "frames 1");
            Assert.Contains("before the box\n", log.WarningList.paragraphs);
            Assert.Contains("in the box\n", log.ErrorList.paragraphs);
            Assert.Contains("设置页面\n", log.InfoList.paragraphs);
            Assert.DoesNotContain("in the box\n", log.InfoList.paragraphs);
            Assert.True(log.WarningPanel.activeSelf);
            Assert.False(log.InfoPanel.activeSelf || log.ErrorPanel.activeSelf);

            // After the Debug toggle, the newest log line shows on the on-screen label.
            Play("click Debug", "frames 20");
            Debug.LogError("on the console");
            Assert.StartsWith("on the console", Get<LogText>().GetComponent<UILabel>().text);
            Assert.Contains("FPS: 30", Get<FPSDisplay>().GetComponent<UILabel>().text);
            // FINISH acts on the building near the player, so one is built first.
            Play("click BuildingButton", "click Well", "click Unlock/Button", "click Build", "frames 1");
            var building = Get<BuildingManager>().NearBuilding;
            Play("FINISH");
            Assert.Equal(0, building.RestBlocks);
        }

        [Fact]
        public void BadCommandsChangeNothing()
        {
            Start();
            var backpack = Get<Backpack>();
            var gems = backpack.Gem;
            var blocks = backpack.BlockCounts[3];
            // These are non-numeric arguments, missing arguments and an unknown verb; GEM 5
            // afterwards shows the console still works.
            Play("GEM x", "GEM", "BLOCK 3", "BLOCK 3 x", "HELLO 1");
            Assert.Equal(gems, backpack.Gem);
            Assert.Equal(blocks, backpack.BlockCounts[3]);
            Play("GEM 5");
            Assert.Equal(gems + 5, backpack.Gem);
        }
    }
}
