using System.Collections.Generic;
using System.Linq;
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
    private readonly List<string> _errors = new List<string>();
    private bool _quitting;

    /// <summary>A new run as a new process of the game: the storage singleton is made again.</summary>
    private static GameRun NewRun()
    {
        typeof(GlobalStorageController).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        return new GameRun();
    }

    /// <summary>Presses Play and runs until the garden and its location are in place.</summary>
    private void Play(GameRun run)
    {
        Application.logMessageReceived += (message, stack, type) =>
        {
            if ((type == LogType.Exception || type == LogType.Error) && !_quitting)
            {
                _errors.Add(message + "\n" + stack);
            }
        };
        Taps.Apply("SceneLoader StartGame");
        Assert.True(run.RunUntil(() => GameController.Instance != null && GameController.Instance.GameStarted
            && Object.FindObjectOfType<BuildingGameObject>() != null && !ActionManager.Instance.IsPaused));
        Player.RunFrames(5);
    }

    /// <summary>Saves, quits and starts the game again on the same save folder.</summary>
    private void Restart(GameRun run)
    {
        StorageController.Instance.SaveAll();
        Settle(run);
        // Quitting destroys every object in no set order, as Unity does; what breaks then is not the job's.
        _quitting = true;
        Player.Reset();
        _quitting = false;
        typeof(GlobalStorageController).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        Host.Setup(run.SaveFolder);
        SceneManager.LoadScene("GameStart");
        Player.Step();
        Play(run);
    }

    private static GameObject Find(string path)
    {
        return GameObject.Find(path);
    }

    /// <summary>Lets the requests in flight (saves posted to the server) land before the run ends.</summary>
    private static void Settle(GameRun run)
    {
        Assert.True(run.RunUntil(() => UnityEngine.Networking.WebRequests.Pending == 0));
    }

    private void AssertNoErrors(GameRun run)
    {
        Settle(run);
        Assert.True(_errors.Count == 0, string.Join("\n----\n", _errors));
    }

    [Fact]
    public void J24_AliceIsPlacedIdlesFromHerActionFilesWalksTheWaypointsAndIsSpawnedFromTheSave()
    {
        using (var run = NewRun())
        {
            Play(run);
            BaseCharacter alice = GameController.Instance.GetCharacterByName("Alice");
            Assert.Equal("AliceDefault", alice.GetCurrentCharacterSkin());
            Assert.Single(GameController.Instance.GetAnimationObjectByName("Butterflies"));

            // The start-game set runs once, then the chapter's default idles (AliceDefaultIdle_training).
            Assert.True(run.RunUntil(() => alice.CharacterAI.AvailableActions.ContainsKey("alice_walk_fountain")));
            // A building's action file that does not exist queues nothing.
            alice.CharacterAI.AddBuildingActionStage(new BuildingActionData { Name = "NoSuchBuilding" });
            // Sooner or later the weighted pick walks her over the waypoints to the fountain; the camera follows.
            Assert.True(run.RunUntil(() => Vector3.Distance(alice.GetPosition(), new Vector3(4, 0, 4)) < 0.2f, 20000));
            CameraController camera = Object.FindObjectOfType<CameraController>();
            Assert.True(run.RunUntil(() => Vector3.Distance(camera.GetPosition(), alice.GetPosition() + camera.targetOffset) < 0.5f));

            // A state end reported by the animator on her model shows, then hides, the prop of that animation.
            var callEvent = ScriptableObject.CreateInstance<CallEvent>();
            callEvent.AnimationName = "wave";
            Animator model = alice.transform.Find("Model").GetComponent<Animator>();
            callEvent.OnStateEnter(model, default(AnimatorStateInfo), 0);
            Assert.True(alice.transform.Find("Model/Flower").gameObject.activeSelf);
            callEvent.OnStateExit(model, default(AnimatorStateInfo), 0);
            Assert.False(alice.transform.Find("Model/Flower").gameObject.activeSelf);

            GameController.Instance.ChangeCharacterSkin("Alice", "AliceWinter");
            Vector3 position = alice.GetPosition();
            Restart(run);

            alice = GameController.Instance.GetCharacterByName("Alice");
            Assert.Equal("AliceWinter", alice.GetCurrentCharacterSkin());
            Assert.True(alice.transform.Find("AliceWinter").gameObject.activeSelf);
            Assert.True(Vector3.Distance(position, alice.GetPosition()) < 0.3f);
            Assert.True(run.RunUntil(() => alice.CharacterAI.AvailableActions.ContainsKey("alice_wave")));
            AssertNoErrors(run);
        }
    }

    [Fact]
    public void J25_TheMagicBoxWardrobePutsUnlockedSkinsOnAliceAndKeepsThemAcrossASave()
    {
        using (var run = NewRun())
        {
            Play(run);
            BaseCharacter alice = GameController.Instance.GetCharacterByName("Alice");
            var window = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
            Taps.Apply("UIRoot/GameUI OpenMagicBox");
            Assert.True(window.IsWindowVisible());
            Assert.True(alice.CharacterAI.IsPaused);
            Assert.Equal("AliceDefault", alice.GetCurrentCharacterSkin());
            Assert.Equal("AliceDefault", window.wardrobeContainer.currentCharacterSkin.Id);
            Assert.True(window.transform.Find("Wardrobe/AliceSummer/LockedSprite").gameObject.activeSelf);

            // A locked skin cannot be put on.
            Taps.Apply("UIRoot/MagicBox/Wardrobe/AliceSummer OnIconSkinClick");
            Assert.Equal("AliceDefault", alice.GetCurrentCharacterSkin());

            new DressReward("AliceSummer").ReceiveReward();
            window.wardrobeContainer.UpdateContainer();
            Assert.False(window.transform.Find("Wardrobe/AliceSummer/LockedSprite").gameObject.activeSelf);
            Taps.Apply("UIRoot/MagicBox/Wardrobe/AliceSummer OnIconSkinClick");
            Assert.Equal("AliceSummer", alice.GetCurrentCharacterSkin());
            Assert.True(window.wardrobeContainer.GetByOrigin(window.wardrobeContainer.currentCharacterSkin).IsActive);

            Taps.Apply("UIRoot/MagicBox OpenPetsTab true");
            Assert.True(Find("UIRoot/MagicBox/Tabs/PetsTab").GetComponent<UnityEngine.UI.Toggle>().isOn);
            Assert.False(Find("UIRoot/MagicBox/Tabs/WardrobeTab").GetComponent<UnityEngine.UI.Toggle>().isOn);
            Taps.Apply("UIRoot/MagicBox CloseWindow");
            Assert.False(alice.CharacterAI.IsPaused);

            Restart(run);
            alice = GameController.Instance.GetCharacterByName("Alice");
            Assert.Equal("AliceSummer", alice.GetCurrentCharacterSkin());
            Assert.True(GameController.Instance.MagicBox.GetCharacterSkinByName("AliceSummer").Unlocked);
            Assert.False(GameController.Instance.MagicBox.GetCharacterSkinByName("AliceWinter").Unlocked);
            Assert.Equal("AliceSummer", UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox").wardrobeContainer.currentCharacterSkin.Id);
            AssertNoErrors(run);
        }
    }
}
