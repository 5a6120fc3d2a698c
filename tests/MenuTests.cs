using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tailcat.Tests
{
    public class MenuTests
    {
        [Fact]
        public void J1_StartsOnTheTitleScreenIn1024x768WithStartSelected()
        {
            PresentationParameters pp = Play.Game.GraphicsDevice.PresentationParameters;
            Assert.Equal(1024, pp.BackBufferWidth);
            Assert.Equal(768, pp.BackBufferHeight);
            Assert.Equal("TITLE", Play.State);
            Assert.True(Play.Get<bool>(Play.Game, "start"));
            Assert.NotNull(Play.Get<Texture2D>(Play.Game, "texStart"));
            Assert.NotNull(Play.Get<SpriteFont>(Play.Game, "sf"));
        }
    }
}
