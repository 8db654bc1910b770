using System.Linq;
using Example;
using LostInBardo;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : Play
    {
        [Fact]
        public void Start_BootSceneLoadsFirstLevelWithPlayerAndInventory()
        {
            Start();

            Assert.Equal(World.MainScene, EngineHost.ActiveScene);
            Assert.True(Find("PlayerBody").activeSelf);
            Assert.Equal("01_Kit_DemoNote", Cells[0]);
            Assert.Equal(1f, Find("InventoryPanel").GetComponent<CanvasGroup>().alpha);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
