using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests : World
{
    [Fact]
    public void TitleStartSpawnsThePlayerAndLocksInput()
    {
        Assert.NotNull(title.player);
        Assert.Equal(title.PlayerSpawnPoint, title.player.transform.parent);
        Assert.True(InputManager.instance.GetIsRock());
    }
}
