using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the scenes of example/ on the engine stand-in, as a player would.</summary>
public class GameTests
{
    public GameTests()
    {
        Engine.Reset();
        Random.InitState(7);
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
    }

    [Fact]
    public void PlayLoadsTheOfficeWhereTheCrowdWanders()
    {
        Assert.True(Program.Execute("button play"));
        Engine.Run(3);
        Vector3[] before = Agents().Select(a => a.transform.position).ToArray();
        Engine.Run(2);

        Assert.Equal("MapBuilding", SceneManager.loadedScene);
        Assert.Equal(10, before.Length);
        Assert.Contains(Agents(), a => !before.Contains(a.transform.position));
        Assert.All(Agents(), a => Assert.InRange(a.transform.position.x, -15, 15));
        Assert.All(Agents(), a => Assert.InRange(a.transform.position.z, -10, 10));
    }

    private static AgentScript[] Agents() =>
        Engine.ActiveObjects().Select(g => g.GetComponent<AgentScript>()).Where(a => a).ToArray();
}
