using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the scenes of example/ on the engine stand-in, as a player would.</summary>
public class GameTests
{
    /// <summary>
    /// Holds everything the game prints; xUnit builds a new instance for each test, so each test
    /// searches only its own output for lines such as "[sound] FireOut".
    /// </summary>
    private readonly StringWriter console = new StringWriter();

    public GameTests()
    {
        // Redirected before the reset and the menu load, so sounds played while MainMenu loads,
        // such as its music, are already captured.
        Console.SetOut(console);
        Engine.Reset();
        // Seeding after Engine.Reset fixes the sequence of the stub Random for this test.
        Random.InitState(7);
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
    }

    [Fact]
    public void PlayLoadsTheOfficeWhereTheCrowdWanders()
    {
        // Unlike Play, this leaves AgentMastermind enabled.
        Assert.True(Program.Execute("button play"));
        Engine.Run(3);
        Vector3[] before = Agents().Select(a => a.transform.position).ToArray();
        Engine.Run(2);

        Assert.Equal("MapBuilding", SceneManager.loadedScene);
        Assert.Equal(10, before.Length);
        // Contains on the array uses Vector3's exact Equals, not the approximate ==, so any change
        // in a coordinate counts as a move.
        Assert.Contains(Agents(), a => !before.Contains(a.transform.position));
        Assert.All(Agents(), a => Assert.InRange(a.transform.position.x, -15, 15));
        Assert.All(Agents(), a => Assert.InRange(a.transform.position.z, -10, 10));
    }

    [Fact]
    public void MenuButtonsHelpTextsHoverAndQuit()
    {
        Program.Execute("button credits");
        Assert.StartsWith("Engineering", Text("HelpText"));
        Program.Execute("button controls");
        Assert.Equal("Mouse and Left-Click", Text("HelpText"));
        Program.Execute("button instructions");
        Assert.Equal("Insert text here", Text("HelpText"));

        Program.Execute("hover play");
        // Assert.Equal compares vectors with the exact Equals, so the hovered scale must be
        // exactly Vector3.one * 1.3f.
        Assert.Equal(Vector3.one * 1.3f, GameObject.Find("Canvas/play").transform.localScale);
        // The click sound must be the last line printed by the hover.
        Assert.EndsWith("[sound] MenuClick", console.ToString().Trim());
        Program.Execute("leave play");
        Assert.Equal(Vector3.one, GameObject.Find("Canvas/play").transform.localScale);

        Play();
        // The main-menu button is expected to be unreachable until Escape has opened the pause
        // panel.
        Assert.False(Program.Execute("button mainmenu"));
        // PressKey only queues the key; Input.BeginFrame is what makes it count as down, so a
        // frame must run.
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.True(Program.Execute("button mainmenu"));
        Assert.Equal("MainMenu", SceneManager.loadedScene);
        // After returning to the menu there must be exactly one active AudioManager, not a second
        // one.
        Assert.Single(Engine.ActiveObjects(), g => g.GetComponent<AudioManager>());
        Assert.NotNull(GameObject.Find("Canvas/HelpPanel"));

        Program.Execute("button quit");
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void MenuPlaysItsMusicAndTheOfficeRingsTheBellThenLoops()
    {
        // The menu music was printed during the constructor's load.
        Assert.Contains("[sound] MenuMusicFinal", console.ToString());
        Play();
        string played = console.ToString();
        // InRange requires the bell to come after the menu music and before the office loop; a
        // missing bell gives index -1 and fails the check.
        Assert.InRange(played.IndexOf("[sound] Bell"), played.IndexOf("MenuMusicFinal"), played.IndexOf("[sound] LoopFinal"));
        // Splitting gives one more piece than there are occurrences, so this asks for exactly one
        // LoopFinal: "a LoopFinal b" gives two pieces.
        Assert.Equal(1, played.Split("LoopFinal").Length - 1);
    }

    [Fact]
    public void FloorBlocksCubiclesAndTheDeskAndDrawsCrossesOnKeyG()
    {
        Play();
        Graph graph = FloorScript.Instance.Graph;
        Assert.Same(FloorScript.Instance, GameManager.Instance.floorScriptRef);
        // The Dictionary uses Vector3's exact Equals and hash, so these spots must be exact grid
        // positions.
        Assert.False(graph.Nodes[new Vector3(-10, 0, 4)].Traversable);
        Assert.False(graph.Nodes[new Vector3(8, 0, -2)].Traversable);
        Assert.False(graph.Nodes[new Vector3(0, 0, 6)].Traversable);
        Assert.True(graph.Nodes[new Vector3(-8, 0, 4)].Traversable);

        int before = Debug.linesDrawn;
        Input.PressKey(KeyCode.G);
        Engine.Frame();
        // G is expected to draw four lines for each traversable node and none for blocked ones:
        // with 100 traversable nodes the count rises by 400.
        Assert.Equal(4 * graph.Nodes.Values.Count(n => n.Traversable), Debug.linesDrawn - before);
    }

    [Fact]
    public void FireClaimsANodeSpreadsAndWaterPutsOutFiresAround()
    {
        Play();
        float calm = Meter();
        Agents()[0].IgniteNearby();
        Engine.Frame();
        // Single fails unless the ignition made exactly one root-level fire.
        Transform first = Fires().Single();
        Assert.Same(first.gameObject, Node(first.position).Fire);
        Assert.True(Meter() > calm);
        float lit = Meter();
        // A copy dropped on the same spot must be gone after one frame and leave the meter
        // unchanged.
        Object.Instantiate(first.gameObject, first.position, Quaternion.identity);
        Engine.Frame();
        Assert.Single(Fires());
        Assert.Equal(lit, Meter());

        Engine.Run(5);
        Assert.True(Fires().Length > 1);
        // Each root fire is expected to hold its own node, so the count of fires equals the count
        // of nodes holding one.
        Assert.Equal(Fires().Length, FloorScript.Instance.Graph.Nodes.Values.Count(n => n.Fire));

        float burning = Meter();
        Program.Execute("button water");
        Click(first.position);
        // first converts to false once its fire is destroyed.
        Assert.False(first);
        // Water is expected to clear every fire within 3 units of the click.
        Assert.DoesNotContain(Fires(), f => Vector3.Distance(f.position, first.position) < 3);
        Assert.Equal(Fires().Length, FloorScript.Instance.Graph.Nodes.Values.Count(n => n.Fire));
        Assert.True(Meter() < burning);
        Assert.Contains("[sound] FireOut", console.ToString());
    }

    [Fact]
    public void DeskBurnsThroughItsLevelsSmoldersAndTheHammerStopsTheRelight()
    {
        Play();
        var desk = Find<SturdyObjectScript>().GetComponent<FlammableScript>();
        float calm = Meter();
        // This spot lies next to the desk's blocked node at (0, 0, 6).
        LightFireAt(new Vector3(0, 0, 7.5f));
        Assert.True(desk.OnFire);
        // Flame lists the desk's child fires, so each step expects exactly one flame, growing
        // every 3 s.
        Assert.Equal("FireSmall(Clone)", Flame(desk));
        Engine.Run(3);
        Assert.Equal("Fire(Clone)", Flame(desk));
        Engine.Run(3);
        Assert.Equal("FireLarge(Clone)", Flame(desk));

        Program.Execute("button water");
        Click(desk.transform.position);
        Assert.False(desk.OnFire);
        Assert.True(desk.Smoke);
        // An exact float comparison: a smoldering desk keeps the meter 1 above calm until it is
        // repaired.
        Assert.Equal(calm + 1, Meter());
        Engine.Run(6.2f);
        Assert.True(desk.OnFire);

        // Water is still the chosen tool, so this click puts the relit fire out before the repair
        // tool is picked.
        Click(desk.transform.position);
        Program.Execute("button repair");
        Click(desk.transform.position);
        Assert.False(desk.Smoke);
        Assert.Equal(calm, Meter());
        Engine.Run(7);
        Assert.False(desk.OnFire);
    }

    [Fact]
    public void AgentBreaksAValveAndTheWrenchRepairsItWhileTheReticleFills()
    {
        Play();
        AgentScript agent = Agents()[0];
        Rigidbody body = agent.GetComponent<Rigidbody>();
        // Waits up to 900 frames for three frames in a row with zero velocity; == is approximate,
        // so speeds below 1e-5 count as still.
        for (int frame = 0, still = 0; frame < 900 && still < 3; frame++)
        {
            Engine.Frame();
            still = body.velocity == Vector3.zero ? still + 1 : 0;
        }
        agent.IdentifyBreakValve();
        Engine.Run(0.1f);
        Assert.NotEqual(Vector3.zero, body.velocity);
        GasValveInteraction valve = PlayUntilAValveBreaks();
        // The agent is expected to stand at the valve it broke.
        Assert.True(Vector3.Distance(agent.transform.position, valve.transform.position) < 3.1f);
        GasScript cloud = Find<GasScript>();
        float size = cloud.transform.localScale.x;
        Engine.Run(1);
        Assert.True(cloud.transform.localScale.x > size);
        Image reticle = Find<ValveRepairDisplay>().repairReticle;
        Assert.Equal(0.025f, reticle.fillAmount, 4);

        Program.Execute("button wrench");
        Click(valve.transform.position + Vector3.up);
        // After the first wrench click the fill is 1 / count, so a fill of 0.2 means 5 clicks in
        // all.
        int count = (int)Math.Round(1 / reticle.fillAmount);
        Assert.InRange(count, 3, 7);
        // Clicks 2 to count - 1 each add 1 / count: with 5 clicks the fill goes 0.4, 0.6, 0.8, and
        // the valve stays broken until the last click.
        for (int clicks = 2; clicks < count; clicks++)
        {
            Click(valve.transform.position + Vector3.up);
            Assert.Equal(clicks / (float)count, reticle.fillAmount, 4);
        }
        Assert.True(valve.IsBroken);
        Click(valve.transform.position + Vector3.up);
        Assert.False(valve.IsBroken);
        Assert.False(reticle);
        Engine.Run(15);
        Assert.False(cloud);
    }

    [Fact]
    public void FireBlowsUpTheGasKillingAgentsInTheBlast()
    {
        Play();
        AgentScript agent = Agents()[0];
        agent.IdentifyBreakValve();
        GasValveInteraction valve = PlayUntilAValveBreaks();
        GasScript cloud = Find<GasScript>();
        // Fire at the leaking valve is expected to replace the cloud with an explosion and leave
        // the valve repaired.
        LightFireAt(valve.transform.position);

        Assert.False(cloud);
        Assert.True(Find<ExplosionScript>());
        Assert.False(valve.IsBroken);
        Engine.Run(1.1f);
        Assert.True(agent.IsDead);
        // The counter shows deaths as two digits, so 3 is shown as "03".
        Assert.Equal(AgentMastermind.AgentDeathCount.ToString("00"), Text("DeathCounter"));
        Assert.Equal(Agents().Count(a => a.IsDead), AgentMastermind.AgentDeathCount);
        // Taking off 100 drops the meter to its floor, which is expected to be 10 per death: two
        // deaths leave 20.
        OSHA_Controller.ChangeCurrentViolationLevel(-100);
        Assert.Equal(10 * AgentMastermind.AgentDeathCount, Meter());
    }

    [Fact]
    public void BurningAgentBurnsUpAndTwoNewcomersArriveAtTheAnchors()
    {
        Play();
        AgentScript agent = Agents()[0];
        LightFireAt(agent.transform.position);
        Assert.True(agent.OnFire);
        int crowd = Agents().Length;

        // After 6.1 s of burning, two newcomers are expected, one within 1 unit of each
        // SpawnAnchor.
        Engine.Run(6.1f);
        Assert.Equal(crowd + 2, Agents().Length);
        foreach (GameObject anchor in GameObject.FindGameObjectsWithTag("SpawnAnchor"))
            Assert.Contains(Agents(), a => Vector3.Distance(a.transform.position, anchor.transform.position) < 1);
        Engine.Run(1.1f);
        Assert.True(agent.IsDead);
        Assert.True(agent.Ragdoll);
        Assert.True(AgentMastermind.AgentDeathCount >= 1);
    }

    [Fact]
    public void HandShakesOutFireAndSmacksAgentsAndFirstAidClearsSmoke()
    {
        Play();
        // InView keeps the agent near the screen's centre, so moving the mouse onto it does not
        // pan the camera.
        AgentScript agent = Agents().First(a => InView(a.transform.position));
        LightFireAt(agent.transform.position);
        Program.Execute("button hand");
        Vector3 grab = Camera.main.WorldToScreenPoint(agent.transform.position + Vector3.up);
        Input.MoveMouse(grab.x, grab.y);
        // The press is taken up on the next frame; after that the button reads as held until a
        // ReleaseMouse is taken up.
        Input.PressMouse();
        Engine.Frame();
        Assert.True(agent.Ragdoll);
        // Shakes the held agent by moving 100 px right and back on alternate frames, for at most
        // four frames, stopping once the fire is out.
        for (int i = 1; i <= 4 && agent.OnFire; i++)
        {
            Input.MoveMouse(grab.x + (i % 2) * 100, grab.y);
            Engine.Frame();
        }
        Assert.False(agent.OnFire);
        Assert.True(agent.Smoke);
        AgentScript passed = Agents().First(a => a != agent && InView(a.transform.position));
        Vector3 over = Camera.main.WorldToScreenPoint(passed.transform.position + Vector3.up);
        Input.MoveMouse(over.x, over.y);
        Engine.Run(0.1f);
        // Passing over another agent while holding one must not knock it down.
        Assert.False(passed.Ragdoll);
        Engine.Run(1.1f);
        Assert.True(agent.Ragdoll);
        Input.ReleaseMouse();
        // While the button was held the grabbed agent stayed a ragdoll; 1.2 s after the release it
        // is expected to be up again.
        Engine.Run(1.2f);
        Assert.False(agent.Ragdoll);

        Program.Execute("button heal");
        Click(agent.transform.position + Vector3.up);
        Assert.False(agent.Smoke);
        Assert.Contains("[sound] HealSound", console.ToString());

        Program.Execute("button hand");
        AgentScript other = Agents().First(a => a != agent && InView(a.transform.position));
        Vector3 target = Camera.main.WorldToScreenPoint(other.transform.position + Vector3.up);
        // Pressing 60 px left of the target and then sweeping onto it is expected to knock that
        // agent over.
        Input.MoveMouse(target.x - 60, target.y);
        Input.PressMouse();
        Engine.Frame();
        Input.MoveMouse(target.x, target.y);
        Engine.Run(0.1f);
        Assert.True(other.Ragdoll);
        Input.ReleaseMouse();
        Engine.Run(1);
        Assert.False(other.Ragdoll);
    }

    [Fact]
    public void MeterStaysInItsRangeAndEndsTheGameAtTheMaximum()
    {
        Play();
        OSHA_Controller.ChangeCurrentViolationLevel(-50);
        // The meter is clamped at 0 from below.
        Assert.Equal(0, Meter());
        OSHA_Controller.RaiseThresholdLevel(20);
        OSHA_Controller.ChangeCurrentViolationLevel(-50);
        // RaiseThresholdLevel lifts the floor, so the same drop now stops at 20, and the meter
        // image shows 20 / 100 = 0.2.
        Assert.Equal(20, Meter());
        Assert.Equal(0.2f, GameObject.Find("Canvas/Meter").GetComponent<Image>().fillAmount, 4);

        Engine.Run(5.77f);
        OSHA_Controller.ChangeCurrentViolationLevel(500);
        // Adding 500 is clamped at the maximum of 100, which ends the game.
        Assert.Equal(100, Meter());
        Engine.Run(1);
        Assert.Equal("FadeInGameOver", GameObject.Find("Canvas/GameOver").GetComponent<Animator>().state);
        // The score is the time played in minutes and seconds to two decimals, so any change to
        // the time run before this changes the expected text.
        Assert.Equal("Your company lasted\n00m 05.99s", Text("Canvas/GameOver/BG/Core/Score"));
        // LoseGame must play once, not on every frame after the end.
        Assert.Equal(1, console.ToString().Split("[sound] LoseGame").Length - 1);
    }

    [Fact]
    public void AlertPointersFollowFiresAndGasLeaks()
    {
        Play();
        Transform alerts = GameObject.Find("Canvas/Alerts").transform;
        var desk = Find<SturdyObjectScript>().GetComponent<FlammableScript>();
        desk.OnFire = true;
        // Skip(1) drops the Alerts object's own RectTransform, which is expected to come first,
        // leaving exactly one pointer; it appears without a frame being run.
        Assert.Equal("FireAlertPointer(Clone)", Assert.Single(alerts.GetComponentsInChildren<RectTransform>().Skip(1)).gameObject.name);
        desk.OnFire = false;
        // Destroy is queued until the end of the frame, so the pointer is gone only after a frame.
        Engine.Frame();
        Assert.Single(alerts.GetComponentsInChildren<RectTransform>());

        GasValveInteraction valve = GasValveInteraction.ActiveGasValves[0];
        valve.BreakAction();
        Assert.Equal("GasAlertPointer(Clone)", Assert.Single(alerts.GetComponentsInChildren<RectTransform>().Skip(1)).gameObject.name);
        valve.ValveFullRepair();
        Engine.Frame();
        Assert.Single(alerts.GetComponentsInChildren<RectTransform>());
    }

    [Fact]
    public void CameraPansAtTheRightEdgeWithinTheFloorButNotAtTheTopMiddle()
    {
        Play();
        Transform rig = GameObject.Find("CameraRig").transform;
        Input.MoveMouse(Screen.width - 1, Screen.height / 2f);
        Engine.Run(0.2f);
        Assert.True(rig.position.x > 1);
        Assert.Equal(0, rig.position.z, 4);
        Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
        Assert.Equal(Input.mousePosition, Find<CursorTracker>().transform.position);
        Engine.Run(3);
        // Panning stops at 30 * 0.45 = 13.5, the limit set by the floor.
        Assert.Equal(30 * 0.45f, rig.position.x, 3);

        Input.MoveMouse(Screen.width / 2f, Screen.height - 1);
        Engine.Run(0.5f);
        // At the top middle nothing pans; the exact Equals requires the rig to stay exactly where
        // it stopped.
        Assert.Equal(new Vector3(30 * 0.45f, 0, 0), rig.position);
    }

    [Fact]
    public void EscapeOpensThePausePanelAndClosesItAgain()
    {
        Play();
        // GameObject.Find returns only active objects, so a hidden panel gives null.
        Assert.Null(GameObject.Find("Canvas/PausePanel"));
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.NotNull(GameObject.Find("Canvas/PausePanel"));
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.Null(GameObject.Find("Canvas/PausePanel"));
    }

    [Fact]
    public void AgentLightsAFireInsteadWhenEveryValveIsBroken()
    {
        Play();
        // With every valve broken, the order to break one is expected to light a fire instead.
        GasValveInteraction.ActiveGasValves.ForEach(v => v.BreakAction());
        Agents()[0].IdentifyBreakValve();
        Engine.Frame();
        Assert.Single(Fires());
    }

    /// <summary>Plays until an agent sent to a valve has broken one.</summary>
    private static GasValveInteraction PlayUntilAValveBreaks()
    {
        // 900 frames bound the wait; the first broken valve is returned as soon as one exists.
        for (int frame = 0; frame < 900; frame++)
        {
            Engine.Frame();
            GasValveInteraction broken = GasValveInteraction.ActiveGasValves.FirstOrDefault(v => v.IsBroken);
            if (broken) return broken;
        }
        // Fails the test rather than returning null.
        throw new Xunit.Sdk.XunitException("no valve was broken");
    }

    /// <summary>Lights a fire at the spot, from the fire an agent started, which is put out.</summary>
    private static void LightFireAt(Vector3 spot)
    {
        // Agent 1 starts the spark, and Single requires that no other root-level fire exists
        // beforehand.
        Agents()[1].IgniteNearby();
        Engine.Frame();
        Transform spark = Fires().Single();
        // The copy on the spot is the fire that lasts; the spark is then put out, and a frame runs
        // so that only the copy still burns.
        Object.Instantiate(spark.gameObject, spot, Quaternion.identity);
        spark.GetComponent<FireScript>().Extinguish();
        Engine.Frame();
    }

    private void Play()
    {
        Program.Execute("button play");
        // Find throws if the office has no active AgentMastermind, so the scene must be loaded by
        // the time the button command returns.
        Find<AgentMastermind>().enabled = false;
        Engine.Run(0.2f);
    }

    private static void Click(Vector3 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        Input.MoveMouse(screen.x, screen.y);
        // Down in one frame and up in the next, so the game sees a full press and release.
        Input.PressMouse();
        Engine.Frame();
        Input.ReleaseMouse();
        Engine.Frame();
    }

    /// <summary>
    /// Takes one component per active object, the first of type T; Where(c =&gt; c) uses Object's
    /// bool, which drops missing and destroyed ones.
    /// </summary>
    private static T[] All<T>() where T : Component => Engine.ActiveObjects().Select(g => g.GetComponent<T>()).Where(c => c).ToArray();

    /// <summary>
    /// First throws when there is none, which fails the test.
    /// </summary>
    private static T Find<T>() where T : Component => All<T>().First();

    /// <summary>Whether the spot is on screen and away from the edges that pan the camera.</summary>
    private static bool InView(Vector3 world)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        // Within 30% of the centre on both axes: on 1280 px, x must lie between 256 and 1024.
        return Math.Abs(screen.x / Screen.width - 0.5f) < 0.3f && Math.Abs(screen.y / Screen.height - 0.5f) < 0.3f;
    }

    /// <summary>
    /// Only active objects are found; a path that is not found ends in a NullReferenceException.
    /// </summary>
    private static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    private static float Meter() => OSHA_Controller.Instance.CurrViolationLevel;

    private static Node Node(Vector3 at) => FloorScript.Instance.Graph.GetTraversableGridLocationClosestTo(at, true);

    /// <summary>
    /// Joins the names of the FireScript objects under the burning object, giving
    /// "FireSmall(Clone)" for a single small flame.
    /// </summary>
    private static string Flame(FlammableScript burning) =>
        string.Join(",", burning.transform.GetComponentsInChildren<FireScript>().Select(f => f.gameObject.name));

    private static AgentScript[] Agents() => All<AgentScript>();

    /// <summary>
    /// Only root-level fires count, so flames parented to a burning object such as the desk are
    /// left out.
    /// </summary>
    private static Transform[] Fires() =>
        Engine.ActiveObjects().Where(g => g.GetComponent<FireScript>() && g.transform.parent == null).Select(g => g.transform).ToArray();
}
