/*
 * Walks the scene flow from welcome through loading into game and back, then checks the panel
 * stack: an open panel hides the main buttons, Back closes only the top panel, and a panel that
 * closes itself leaves the stack.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J24: scenes and panels.
    public class SceneTests : GameRun
    {
        [Fact]
        public void WelcomeStartsTheGameThroughLoadingAndHomeLeadsBack()
        {
            Start("welcome", 2);
            Play("click Start");
            // Start goes to the loading scene first; two frames later the game scene is up, but
            // its loading overlay stays until more frames pass.
            Assert.Equal("loading", Application.loadedLevelName);
            Play("frames 2");
            Assert.Equal("game", Application.loadedLevelName);
            Assert.True(Shown("GameLoading"));
            Play("frames 90");
            Assert.False(Shown("GameLoading"));
            Play("click Home", "frames 2");
            Assert.Equal("welcome", Application.loadedLevelName);
            // Exit on the welcome scene quits the application, which the host records in HasQuit.
            Play("click Exit");
            Assert.True(Host.HasQuit);
        }

        [Fact]
        public void OnePanelIsOpenAtATimeAndBackClosesTheTopOne()
        {
            Start();
            Play("click BagButton");
            Assert.True(Shown("BagPanel"));
            // The main buttons stay hidden while a panel is open.
            Assert.False(Shown("BagButton"));
            Play("click BagPanel/Close");
            Assert.False(Shown("BagPanel"));
            // too little gold: the gold shop opens in place of the building list
            Play("click BuildingButton", "click WorkShop", "click Unlock/Button");
            Assert.True(Shown("ShopPanel"));
            Assert.False(Shown("BuildingPanel"));
            Play("click Back");
            Assert.False(Shown("ShopPanel"));
            Assert.True(Shown("BagButton"));
            Play("click SettingsButton");
            Assert.True(Shown("Settings"));
            // a panel that closed itself is off the stack: Back closes the one below it
            Play("click BagButton", "click BagPanel/Close", "click Back");
            Assert.False(Shown("Settings"));
        }
    }
}
