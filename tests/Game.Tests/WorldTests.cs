/*
 * Drives the whole game from the start screen inside xunit facts, one GameRun per fact. Each fact
 * checks characters, the magic box wardrobe, pets or buildings, then often restarts on the same
 * save to see what was kept. Play hooks the Unity log so errors and exceptions are collected,
 * presses Play and waits for a playable world. Restart saves, waits for pending web requests,
 * tears the player down with `_quitting` set so teardown errors are not recorded, then plays
 * again. Most facts end with AssertNoErrors, which first lets requests land and then fails with
 * every recorded message.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using CharacterSystem;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Characters, magic box, pets, buildings and locations (jobs J24-J27), from Play in the start screen.</summary>
public class WorldTests
{
    /// <summary>
    /// Message and stack of each error or exception logged while `_quitting` is false;
    /// AssertNoErrors fails if anything is here.
    /// </summary>
    private readonly List<string> _errors = new List<string>();
    /// <summary>
    /// True only across Player.Reset in Restart, so errors from objects destroyed during quitting
    /// are not recorded.
    /// </summary>
    private bool _quitting;

    /// <summary>Presses Play and runs until the garden and its location are in place.</summary>
    private void Play(GameRun run)
    {
        // A new handler is subscribed on every Play call, including the one inside Restart, so
        // later errors may be recorded more than once; AssertNoErrors only checks that the list is
        // empty, so copies do not change its result.
        Application.logMessageReceived += (message, stack, type) =>
        {
            // Only Error and Exception entries count; warnings, plain logs and LogType.Assert
            // entries are ignored.
            if ((type == LogType.Exception || type == LogType.Error) && !_quitting)
            {
                _errors.Add(message + "\n" + stack);
            }
        };
        Taps.Apply("SceneLoader StartGame");
        // The world counts as ready only when all three hold: the game has started, at least one
        // building object exists in the scene, and the action manager is not paused.
        Assert.True(run.RunUntil(() => GameController.Instance != null && GameController.Instance.GameStarted
            && Object.FindObjectOfType<BuildingGameObject>() != null && !ActionManager.Instance.IsPaused));
        // A few more frames pass after readiness before the fact starts looking at the world.
        Player.RunFrames(5);
    }

    /// <summary>Saves, quits and starts the game again on the same save folder.</summary>
    private void Restart(GameRun run)
    {
        // Saves before Settle, so the saves posted to the server have landed before the player is
        // torn down.
        StorageController.Instance.SaveAll();
        Settle(run);
        // Quitting destroys every object in no set order, as Unity does; what breaks then is not the job's.
        _quitting = true;
        Player.Reset();
        _quitting = false;
        // The run restarts on the same save folder, and Play then waits for the world again, so
        // the facts can compare state before and after.
        run.Restart();
        Play(run);
    }

    /// <summary>
    /// GameObject.Find returns only active objects and gives null when nothing matches. Assert.Null
    /// on this result therefore passes for an object that is hidden as well as for one that is
    /// gone.
    /// </summary>
    private static GameObject Find(string path)
    {
        return GameObject.Find(path);
    }

    /// <summary>Lets the requests in flight (saves posted to the server) land before the run ends.</summary>
    private static void Settle(GameRun run)
    {
        // Fails the fact if requests are still pending when RunUntil gives up.
        Assert.True(run.RunUntil(() => UnityEngine.Networking.WebRequests.Pending == 0));
    }

    private void AssertNoErrors(GameRun run)
    {
        Settle(run);
        // On failure, all recorded errors are joined with a separator line into the assertion
        // message.
        Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));
    }

    [Fact]
    public void J24_AliceIsPlacedIdlesFromHerActionFilesWalksTheWaypointsAndIsSpawnedFromTheSave()
    {
        using (var run = new GameRun())
        {
            Play(run);
            BaseCharacter alice = GameController.Instance.GetCharacterByName("Alice");
            Assert.Equal("AliceDefault", alice.GetCurrentCharacterSkin());
            // Exactly one Butterflies animation object must be present after the start.
            Assert.Single(GameController.Instance.GetAnimationObjectByName("Butterflies"));

            // The start-game set runs once, then the chapter's default idles (AliceDefaultIdle_training).
            Assert.True(run.RunUntil(() => alice.CharacterAI.AvailableActions.ContainsKey("alice_walk_fountain")));
            // A building's action file that does not exist queues nothing.
            alice.CharacterAI.AddBuildingActionStage(new BuildingActionData { Name = "NoSuchBuilding" });
            // Sooner or later the weighted pick walks her over the waypoints to the fountain; the camera follows.
            Assert.True(run.RunUntil(() => Vector3.Distance(alice.GetPosition(), new Vector3(4, 0, 4)) < 0.2f, 20000));
            // The camera is checked after she reaches the fountain, so its follow target is where
            // she has stopped.
            CameraController camera = Object.FindObjectOfType<CameraController>();
            // The expected camera position is her position plus the camera's targetOffset, within
            // 0.5 units.
            Assert.True(run.RunUntil(() => Vector3.Distance(camera.GetPosition(), alice.GetPosition() + camera.targetOffset) < 0.5f));

            // A state end reported by her animator shows, then hides, the prop of that animation.
            var callEvent = ScriptableObject.CreateInstance<CallEvent>();
            // The animation name selects the prop; for "wave" the fact expects the Model/Flower
            // child.
            callEvent.AnimationName = "wave";
            Animator animator = alice.GetComponent<Animator>();
            // The state callbacks are called by hand with a default state info and layer 0 instead
            // of playing an animation, so enter and exit can be checked in one frame each.
            callEvent.OnStateEnter(animator, default(AnimatorStateInfo), 0);
            Assert.True(alice.transform.Find("Model/Flower").gameObject.activeSelf);
            callEvent.OnStateExit(animator, default(AnimatorStateInfo), 0);
            Assert.False(alice.transform.Find("Model/Flower").gameObject.activeSelf);

            // The skin and the position are both taken before Restart, so the checks below measure
            // what the save brought back.
            GameController.Instance.ChangeCharacterSkin("Alice", "AliceWinter");
            Vector3 position = alice.GetPosition();
            Restart(run);

            alice = GameController.Instance.GetCharacterByName("Alice");
            Assert.Equal("AliceWinter", alice.GetCurrentCharacterSkin());
            // The child named after the skin must be the active one, not just the skin id that is
            // reported.
            Assert.True(alice.transform.Find("AliceWinter").gameObject.activeSelf);
            // She is respawned within 0.3 units of where she stood when the game was saved.
            Assert.True(Vector3.Distance(position, alice.GetPosition()) < 0.3f);
            // After the restart her AI must again pick up actions from her action files, here
            // alice_wave.
            Assert.True(run.RunUntil(() => alice.CharacterAI.AvailableActions.ContainsKey("alice_wave")));
            AssertNoErrors(run);
        }
    }

    [Fact]
    public void AStateEndReportedByAnAnimatorOnAlicesModelReachesHerPropsAndController()
    {
        using (var run = new GameRun())
        {
            Play(run);
            BaseCharacter alice = GameController.Instance.GetCharacterByName("Alice");
            // A rig carries its animator on the model under the character.
            Animator model = alice.transform.Find("Model").gameObject.AddComponent<Animator>();
            var callEvent = ScriptableObject.CreateInstance<CallEvent>();
            callEvent.AnimationName = "wave";
            callEvent.OnStateEnter(model, default(AnimatorStateInfo), 0);
            Assert.True(alice.transform.Find("Model/Flower").gameObject.activeSelf);
            callEvent.OnStateExit(model, default(AnimatorStateInfo), 0);
            Assert.False(alice.transform.Find("Model/Flower").gameObject.activeSelf);
            AssertNoErrors(run);
        }
    }

    [Fact]
    public void AliceStoppedMidWalkStaysWhereSheStoppedAndTurnsToHerFinalFacing()
    {
        using (var run = new GameRun())
        {
            Play(run);
            BaseCharacter alice = GameController.Instance.GetCharacterByName("Alice");
            // Her AI is paused so it cannot issue moves of its own during the fact.
            alice.CharacterAI.Pause(true);
            MovementController walk = alice.MovementController;
            walk.MoveToTarget(new Vector3(0, 0, 9), 2f, 2);
            // Waits until a path has been built, so Stop below interrupts a walk that is under
            // way.
            Assert.True(run.RunUntil(() => walk.Path.Count > 0));
            // Five frames let her leave the start point before she is stopped.
            Player.RunFrames(5);
            walk.Stop();
            Vector3 stopped = alice.GetPosition();
            // Two hundred frames give any leftover motion time to show.
            Player.RunFrames(200);
            Assert.False(walk.IsMoving);
            // Vector3 equality is exact per component here, so she must not drift at all after
            // Stop.
            Assert.Equal(stopped, alice.GetPosition());
            // Only the yaw matters here: she must end within one degree of facing 270 degrees
            // around Y.
            Assert.True(Quaternion.Angle(alice.transform.rotation, Quaternion.Euler(0, 270, 0)) < 1f);
            AssertNoErrors(run);
        }
    }

    [Fact]
    public void J25_TheMagicBoxWardrobePutsUnlockedSkinsOnAliceAndKeepsThemAcrossASave()
    {
        using (var run = new GameRun())
        {
            Play(run);
            BaseCharacter alice = GameController.Instance.GetCharacterByName("Alice");
            var window = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
            // Opening the magic box pauses Alice's AI; closing it below unpauses it.
            Taps.Apply("UIRoot/GameUI OpenMagicBox");
            Assert.True(window.IsWindowVisible());
            Assert.True(alice.CharacterAI.IsPaused);
            Assert.Equal("AliceDefault", alice.GetCurrentCharacterSkin());
            Assert.Equal("AliceDefault", window.wardrobeContainer.currentCharacterSkin.Id);
            // AliceSummer starts locked, so its LockedSprite is shown.
            Assert.True(window.transform.Find("Wardrobe/AliceSummer/LockedSprite").gameObject.activeSelf);

            // A locked skin cannot be put on.
            Taps.Apply("UIRoot/MagicBox/Wardrobe/AliceSummer OnIconSkinClick");
            Assert.Equal("AliceDefault", alice.GetCurrentCharacterSkin());

            // The reward unlocks the skin outside the window, so UpdateContainer is called before
            // the tile is checked again.
            new DressReward("AliceSummer").ReceiveReward();
            window.wardrobeContainer.UpdateContainer();
            Assert.False(window.transform.Find("Wardrobe/AliceSummer/LockedSprite").gameObject.activeSelf);
            // An unlocked tile shows the skin's display name.
            Assert.Equal("Summer dress", window.transform.Find("Wardrobe/AliceSummer").GetComponent<UILockedObject>().textElement.text);
            Taps.Apply("UIRoot/MagicBox/Wardrobe/AliceSummer OnIconSkinClick");
            Assert.Equal("AliceSummer", alice.GetCurrentCharacterSkin());
            // The tile for the worn skin is marked active.
            Assert.True(window.wardrobeContainer.GetByOrigin(window.wardrobeContainer.currentCharacterSkin).IsActive);

            // Switching to pets turns the pets toggle on and the wardrobe toggle off.
            Taps.Apply("UIRoot/MagicBox OpenPetsTab true");
            Assert.True(Find("UIRoot/MagicBox/Tabs/PetsTab").GetComponent<UnityEngine.UI.Toggle>().isOn);
            Assert.False(Find("UIRoot/MagicBox/Tabs/WardrobeTab").GetComponent<UnityEngine.UI.Toggle>().isOn);
            Taps.Apply("UIRoot/MagicBox CloseWindow");
            Assert.False(alice.CharacterAI.IsPaused);

            Restart(run);
            alice = GameController.Instance.GetCharacterByName("Alice");
            Assert.Equal("AliceSummer", alice.GetCurrentCharacterSkin());
            // After the restart only AliceSummer is unlocked; AliceWinter stays locked, and the
            // wardrobe still points at the worn skin.
            Assert.True(GameController.Instance.MagicBox.GetCharacterSkinByName("AliceSummer").Unlocked);
            Assert.False(GameController.Instance.MagicBox.GetCharacterSkinByName("AliceWinter").Unlocked);
            Assert.Equal("AliceSummer", UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox").wardrobeContainer.currentCharacterSkin.Id);
            AssertNoErrors(run);
        }
    }

    [Fact]
    public void J26_AnAnimalRewardBringsThePetWhichIsFedFromItsIconAndTileAndGivesItsRewardThroughThePopup()
    {
        // A server folder whose ads.json holds one ad, "cat", that always rewards the Cat animal.
        string data = AnalyticsSocialTests.ServerFolder("ads.json", "[{\"id\":\"cat\",\"always\":{\"reward\":{\"type\":\"animal\",\"animal\":\"Cat\"}}}]");
        // The default server bundles are linked into the new folder, so asset bundles still load
        // from it.
        System.IO.Directory.CreateSymbolicLink(data + "/bundles", Host.DefaultServerDataPath() + "/bundles");
        using (var run = new GameRun(serverData: data))
        {
            Play(run);
            // The pets' tiles are made before the cat is won from a video.
            Taps.Apply("UIRoot/GameUI OpenMagicBox");
            Taps.Apply("UIRoot/MagicBox CloseWindow");
            Taps.Apply("UIRoot/GameUI OnAdsButtonClick");
            Taps.Apply("UIRoot/RewardedVideo OnYesButtonClick");
            // The cat must appear within 50 iterations of the run after the video is accepted.
            Assert.True(run.RunUntil(() => GameController.Instance.GetCharacterByName("Cat") != null, 50));
            var cat = (PetCharacter)GameController.Instance.GetCharacterByName("Cat");
            PetAnimal pet = cat.AnimalPet;
            Assert.Equal(PetAnimal.EatState.NeedEat, pet.CurrentEatState);
            var window = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
            // Winning the pet opens the magic box on the pets tab, with the cat's feed button
            // shown and the dog still locked.
            Assert.True(window.IsWindowVisible());
            Assert.True(Find("UIRoot/MagicBox/Tabs/PetsTab").GetComponent<UnityEngine.UI.Toggle>().isOn);
            Assert.True(Find("UIRoot/MagicBox/Pets/cat/FeedPetButton").activeSelf);
            Assert.True(window.transform.Find("Pets/dog/LockedSprite").gameObject.activeSelf);

            // Fed from its tile, the cat waits; its icon goes, and a tap where no icon is does nothing.
            Taps.Apply("UIRoot/MagicBox/Pets/cat/FeedPetButton click");
            // The first meal puts the cat between meals and removes the feed button.
            Assert.Equal(1, pet.CurrentEatingCount);
            Assert.Equal(PetAnimal.EatState.BetweenEating, pet.CurrentEatState);
            Assert.Null(Find("UIRoot/MagicBox/Pets/cat/FeedPetButton"));
            Taps.Apply("UIRoot/MagicBox CloseWindow");
            Assert.Null(Find("UIRoot/GameUI/characterIconsContainer/Cat"));
            // With no icon present, this tap must leave the meal count at 1.
            Taps.Apply("UIRoot/GameUI/characterIconsContainer OnIconClick Cat");
            Assert.Equal(1, pet.CurrentEatingCount);

            // Each wait over, the icon comes back and a tap on it feeds the cat; the third meal earns a reward.
            for (int meal = 2; meal <= 3; meal++)
            {
                // Moving LastEatTime back by one full TimeBetweenEating makes the wait count as
                // over; UpdatePetInfo then re-evaluates the state. For meal 2 the count goes 1 to
                // 2, for meal 3 it goes 2 to 3.
                pet.LastEatTime -= pet.TimeBetweenEating;
                cat.UpdatePetInfo();
                Assert.True(run.RunUntil(() => pet.CurrentEatState == PetAnimal.EatState.NeedEat));
                Assert.NotNull(Find("UIRoot/GameUI/characterIconsContainer/Cat"));
                Taps.Apply("UIRoot/GameUI/characterIconsContainer OnIconClick Cat");
                Assert.Equal(meal, pet.CurrentEatingCount);
            }
            // After the third meal the cat waits to give its reward, and its icon stays up for
            // that.
            Assert.Equal(PetAnimal.EatState.GetReward, pet.CurrentEatState);
            Assert.NotNull(Find("UIRoot/GameUI/characterIconsContainer/Cat"));

            int coins = GameController.Instance.GetCoins();
            int hammers = GameController.Instance.GetBoosterCount(BoosterType.Hammer);
            // The language is Russian only while the icon is tapped; the popup keeps the name it
            // was opened with after English is restored.
            Language.SwitchLanguage("Russian");
            Taps.Apply("UIRoot/GameUI/characterIconsContainer OnIconClick Cat");
            Language.SwitchLanguage("English");
            var popup = UIMainController.Instance.GetWindow<UIPetRewardPopup>("PetRewardPopup");
            Assert.True(popup.IsWindowVisible());
            Assert.Equal("Кот", popup.petNameText.text);
            // Tapping for the reward resets the meal count to 0.
            Assert.Equal(0, pet.CurrentEatingCount);
            Taps.Apply("UIRoot/PetRewardPopup OnClaimButtonClick");
            // The reward is either 50 coins or one hammer, so the fact accepts either one.
            Assert.True(GameController.Instance.GetCoins() == coins + 50 || GameController.Instance.GetBoosterCount(BoosterType.Hammer) == hammers + 1);
            Assert.Equal(PetAnimal.EatState.BetweenEating, pet.CurrentEatState);

            Restart(run);
            cat = (PetCharacter)GameController.Instance.GetCharacterByName("Cat");
            Assert.NotNull(cat);
            // After the restart the spawned cat holds the same PetAnimal instance as the magic
            // box.
            Assert.Same(GameController.Instance.MagicBox.GetPetAnimalByName("Cat"), cat.AnimalPet);
            Assert.True(cat.AnimalPet.Unlocked);
            Assert.Equal(PetAnimal.EatState.BetweenEating, cat.AnimalPet.CurrentEatState);
            Assert.False(GameController.Instance.MagicBox.GetPetAnimalByName("Dog").Unlocked);
            // The locked dog is not spawned.
            Assert.Null(GameController.Instance.GetCharacterByName("Dog"));
            Taps.Apply("UIRoot/GameUI OpenMagicBox");
            // The saved between-meals state shows on the cat's tile.
            Assert.True(Find("UIRoot/MagicBox/Pets/cat/BetweenEatIcon").activeSelf);
            // Errors are checked here; the step below changes scene, so it ends with Settle only.
            AssertNoErrors(run);

            // The pets tab's play button plays for pets only for an unlocked pet.
            Taps.Apply("UIRoot/MagicBox/Pets/dog OnIconSkinClick");
            // With the locked dog selected, play sets no unlock type and the scene stays.
            Taps.Apply("UIRoot/MagicBox/Pets OpenStartMarch3Window");
            Assert.Equal(MagicBoxController.UnlockItemsType.None, GameController.Instance.MagicBox.CurrentUnlockType);
            Taps.Apply("UIRoot/MagicBox/Pets/cat OnIconSkinClick");
            Taps.Apply("UIRoot/MagicBox/Pets OpenStartMarch3Window");
            // With the unlocked cat selected, play sets PetsUnlock and the Match3 scene loads.
            Assert.Equal(MagicBoxController.UnlockItemsType.PetsUnlock, GameController.Instance.MagicBox.CurrentUnlockType);
            Assert.True(run.RunUntil(() => SceneManager.GetActiveScene().name == "Match3Scene"));
            Settle(run);
        }
    }

    [Fact]
    public void J27_BuildingsStepAndAreCustomizedForCoinsOrFreeOnTheLocationFromItsBundle()
    {
        using (var run = new GameRun())
        {
            Play(run);
            LocationController locations = GameController.Instance.Locations;
            // Assert.Equal compares the keys in order, so the buildings must be listed fountain,
            // flowerbed, bench, gazebo.
            Assert.Equal(new[] { "fountain", "flowerbed", "bench", "gazebo" }, locations.GetBuildings().Keys);
            // Neither loading screen is left visible once the location has come from its bundle.
            Assert.False(UIMainController.Instance.GetWindow("SceneLoadingScreen").IsWindowVisible());
            Assert.False(UIMainController.Instance.GetWindow("BundlesLoadingScreen").IsWindowVisible());
            Assert.NotNull(Find("location_1/Fountain/fountain_broken"));

            // One progress step puts the gazebo in progress, and its frame model replaces the
            // ruins.
            locations.ProgressBuilding("gazebo", null);
            Assert.Equal(Building.State.InProgress, locations.GetBuildingByName("gazebo").CurrentState);
            Assert.NotNull(Find("location_1/Gazebo/gazebo_frame"));
            Assert.Null(Find("location_1/Gazebo/gazebo_ruins"));
            // The bench becomes customizable: its icon comes, and a tap on it opens the window.
            Assert.Null(Find("UIRoot/GameUI/iconsContainer/bench"));
            // One progress step makes the bench customizable, and after the restart it reads as
            // Built.
            locations.ProgressBuilding("bench", null);
            Building bench = locations.GetBuildingByName("bench");
            // One frame lets the bench's icon appear before it is tapped.
            Player.RunFrames(1);
            // Blue costs 300 coins and the player has none: the bank opens and the bench keeps its skin.
            Taps.Apply("UIRoot/GameUI/iconsContainer/bench click");
            // The customize window lists three skins for the bench.
            Assert.Equal(3, Find("UIRoot/CustomizeBuilding").GetComponentsInChildren<UICustomizeBuildingElement>().Length);
            Taps.Apply("UIRoot/CustomizeBuilding/Elements/bench_blue click");
            // Selecting blue only previews it: the hint shows its 300 price and bench_blue is
            // shown, but CurrentSkin is unchanged.
            Assert.Equal("300", Find("UIRoot/CustomizeBuilding/Hint").GetComponent<UICustomizeBuildingHint>().hintText.text);
            Assert.NotNull(Find("location_1/Bench/bench_blue"));
            Assert.Equal("bench_default", bench.CurrentSkin);
            Taps.Apply("UIRoot/CustomizeBuilding OnAcceptButtonClick");
            // With no coins, accepting opens the bank, and the default skin and model stay.
            Assert.True(UIMainController.Instance.GetWindow("BankPopup").IsWindowVisible());
            Assert.Equal("bench_default", bench.CurrentSkin);
            Assert.NotNull(Find("location_1/Bench/bench_default"));
            Taps.Apply("UIRoot/BankPopup CloseWindow");

            // Starting from no coins, 200 are granted; with 50 left afterwards, the red skin cost
            // 150.
            GameController.Instance.AddRewardCoins(200);
            Taps.Apply("UIRoot/GameUI/iconsContainer/bench click");
            Taps.Apply("UIRoot/CustomizeBuilding SelectBuildingSkin 1");
            Taps.Apply("UIRoot/CustomizeBuilding OnAcceptButtonClick");
            Assert.Equal(50, GameController.Instance.GetCoins());
            Assert.Equal("bench_red", bench.CurrentSkin);

            // A preview declined puts the red bench back.
            Taps.Apply("UIRoot/GameUI/iconsContainer/bench click");
            // Skin 2 is previewed and then declined, so the red bench comes back and the window
            // closes.
            Taps.Apply("UIRoot/CustomizeBuilding SelectBuildingSkin 2");
            Taps.Apply("UIRoot/CustomizeBuilding OnDeclineButtonClick");
            Assert.NotNull(Find("location_1/Bench/bench_red"));
            Assert.False(UIMainController.Instance.GetWindow("CustomizeBuilding").IsWindowVisible());

            Restart(run);
            locations = GameController.Instance.Locations;
            bench = locations.GetBuildingByName("bench");
            // After the restart the bench is Built and wears red; red is purchased and blue is
            // not.
            Assert.Equal(Building.State.Built, bench.CurrentState);
            Assert.Equal("bench_red", bench.CurrentSkin);
            Assert.True(bench.SkinOptions["bench_red"].Purchased && !bench.SkinOptions["bench_blue"].Purchased);
            Assert.NotNull(Find("location_1/Bench/bench_red"));
            // The customize icon is there again after the restart.
            Assert.NotNull(Find("UIRoot/GameUI/iconsContainer/bench"));
            Assert.Equal(Building.State.InProgress, locations.GetBuildingByName("gazebo").CurrentState);
            Assert.NotNull(Find("location_1/Gazebo/gazebo_frame"));
            // The fountain, never progressed, is still in its default state.
            Assert.True(locations.GetBuildingByName("fountain").IsDefaultState());
            AssertNoErrors(run);
        }
    }
}
