using Tests.Support;
using Xunit;

namespace Tests.SceneHelpers
{
    public class UniLuaTests : GameTest
    {
        // The preloader scene sets i1 = 2 and i2 = 3; Lua computes a = i1 + i2 in a fresh state.
        [Fact]
        public void ThePreloaderLogsTheSumLuaComputed()
        {
            StartGame();
            Assert.True(RunUntil(() => Logged("UniLua Ret:"), 5));
            Assert.True(Logged("LUA_STATUS: LUA_OK"));
            Assert.True(Logged("UniLua Ret: 5"));
            Assert.False(Logged("Error parsing lua code"));
        }
    }
}
