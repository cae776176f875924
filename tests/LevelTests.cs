using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the scene of example/ with its own PlayerPrefs file and drives it through the
/// host's commands.
/// </summary>
public class LevelTests
{
    PlayerController pc => PlayerController.Instance;
    PlayerInfo info => GameManager.Instance.playerInfo;

    public LevelTests()
    {
        PlayerPrefs.path = Path.GetTempFileName();
    }

    static string Run(params string[] commands)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        foreach (var command in commands)
        {
            Level.Command(command);
        }
        return output.ToString();
    }

    [Fact]
    public void Job1_StartLevel()
    {
        PlayerPrefs.SetInt("XP", 120);
        Level.Load(1, 0);
        Assert.Equal("(2, 0, -2)", pc.player.transform.position.ToString());
        Assert.Equal((100, 100, 100, 100, 1, 120), (pc.healthCurrent, pc.energyCurrent, pc.foodCurrent, pc.waterCurrent, info.PLEVEL, info.XP));
        Assert.Equal("Find and eat a rabbit", pc.TEXTMISS2.text);
        Assert.True(pc.TEXTINFO.enabled);
        Assert.True(GameObject.Find("Zone1") != null && GameObject.Find("Zone2") == null);
        Assert.False(GMHZ_Show.Instance.show_on_timer);

        Level.Load(0, 1);
        Assert.Equal(("SURVIVE", "SURVIVE", false), (pc.TEXTMISS.text, pc.TEXTMISS2.text, pc.TEXTINFO.enabled));
        Assert.True(GMHZ_Show.Instance.show_on_timer);
    }
}
