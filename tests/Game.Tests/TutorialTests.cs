using System;
using Play;
using UnityEngine;
using Voxel.Math;
using Xunit;

namespace Game.Tests
{
    // J21: the tutorial scene ("guide"): Guide's six tasks and the Tutorial's chapters and steps.
    public class TutorialTests : GameRun, IDisposable
    {
        // Lines of the player, then the task the guide is at.
        static void Task(string task, params string[] lines)
        {
            Play(lines);
            // Guide.stepName is static and names the task the guide is at.
            Assert.Equal(task, Guide.stepName);
        }

        [Fact]
        public void GuideTasksFollowThePlayersActionsAndTheEndLoadsTheGame()
        {
            Start(Scenes.Tutorial, 30);
            var world = Get<UnityWorld>();
            // The block the PlaceBlock task makes.
            var block = new Vector3i(2, 3, 0);
            // a task counts the way made, not how far the camera, player or blueprint stands from where it began
            Task("LookAround", "drag 640 360 20 0 3", "frames 30");
            Task("Move", "drag 640 360 300 0 15");
            // A short push makes too little way, so the task stays Move.
            Task("Move", "joy 0 1 15", "frames 30");
            Task("Jump", "joy 0 1 250");
            Task("PlaceBlock", "click Jump", "frames 40");
            // the marked block's top face, then a long press on the new block
            Task("RemoveBlock", "tap 640 380");
            // The tap put a block on the marked cell; the hold below takes it away.
            Assert.NotEqual(0, world.Block[block]);
            Task("FinishBuilding", "hold 640 380 30");
            Assert.Equal(0, world.Block[block]);
            Task("QuickFinish", "FINISH", "frames 30", "click FinishView/Close");
            Task("FastBuilding-Select", "frames 10", "click FastBuildTip", "click QuickFinish", "frames 65", "click FinishView/Close");
            // the quick-finish tip and its black background go with the task
            Assert.False(Shown("FastTap") || Shown("BlackBg"));
            Task("FastBuilding-Move", "click BuildingButton", "click WorkShop", "click Unlock/Button");
            // A short move of the blueprint keeps the task at Move.
            Task("FastBuilding-Move", "frames 15", "joy 1 0 5", "frames 60");
            Task("FastBuilding-Build", "joy 1 0 30");
            Play("click FastBuild", "frames 65", "click FinishPanel/Sprite", "frames 2");
            Assert.Equal("game", Application.loadedLevelName);
            Assert.Equal(1, Pref.GetInt("FinishGuide"));
        }

        // The tutorial's writes are kept in memory only (Pref.DontSave): skipping drops them and keeps that the guide was seen.
        [Fact]
        public void SkipLoadsTheGameWithoutTheTutorialsWrites()
        {
            Start("welcome", 2);
            // GEM is a console command; its gems are a tutorial write.
            Play("click Tutorial", "frames 30", "GEM 50");
            Assert.Equal(50, Get<Backpack>().Gem);
            Play("click Skip", "frames 2");
            Assert.Equal("game", Application.loadedLevelName);
            // Pref.DontSave dropped the tutorial's gems.
            Assert.Equal(0, Get<Backpack>().Gem);
            // That the guide was seen is still saved.
            Assert.Equal(1, Pref.GetInt("FinishGuide"));
            // Skipping gives the cube selector back its usual switches.
            Assert.True(CubeSelector.EnableClick && CubeSelector.EnableHold && !CubeSelector.FixedPosition);
        }

        // A task or step does not move on for another action, nor for its own before the step's tip is tapped.
        [Fact]
        public void TasksAndStepsWaitForTheirOwnAction()
        {
            Start(Scenes.Tutorial, 30);
            // The joystick is not this task's action, so LookAround stays.
            Task("LookAround", "joy 0 1 60");
            Task("Move", "drag 640 360 300 0 15", "frames 40");
            // The drag is done, but the step waits for its tip to be tapped.
            Assert.True(Shown("Step-DragCamera"));
            // The drag made before the tip was tapped does not count, so the next step has not
            // come.
            Play("click Step-DragCamera", "joy 0 1 20", "frames 40");
            Assert.False(Shown("Step-ShowJoystick"));
            // a skip while the finished step waits to hand on keeps the next step
            Play("drag 640 360 300 0 15");
            Get<Tutorial>().Skip();
            Play("frames 35");
            Assert.True(Shown("Step-ShowJoystick"));
        }

        // The building step ends once: a later look at a building keeps the limit that a later task sets.
        [Fact]
        public void TheBuildingStepEndsOnce()
        {
            Start(Scenes.Tutorial, 30);
            var fast = Get<Guide>().FastBuilding;
            var map = fast.BuildingMap.GetComponent<BuildingMap>();
            var workShop = fast.Manager.Repertory.Buildings.Find(b => b.BuildingName == "WorkShop");
            // Chapter 1, step 1 is played directly, with no tasks before it.
            Get<Tutorial>().Chapters[1].Steps[1].Play();
            Play("click Step-SelectBuilding");
            map.Show(workShop);
            // The first look at a building ends the step and clears the limit.
            Assert.Null(BuildingManager.Limit);
            BuildingManager.Limit = info => info.BuildingName == "WorkShop";
            // A second look leaves alone a limit set later.
            map.Show(workShop);
            Assert.NotNull(BuildingManager.Limit);
        }

        // The guide's switches are static: a program started again has them as they were.
        void IDisposable.Dispose()
        {
            // Without these resets the next test in the same process would start with the
            // tutorial's switches.
            Pref.DontSave = false;
            CubeSelector.EnableClick = CubeSelector.EnableHold = true;
            CubeSelector.FixedPosition = false;
            BuildingManager.Limit = null;
            BuildingBlock.EnableBuild = true;
            Dispose();
        }
    }
}
