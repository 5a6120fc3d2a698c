/*
 * Drives the title screen, the level list and level loading with key presses on the shared game,
 * reading the selections from its private fields. It also checks the level file code rule on its
 * own. Exit requests are read and then cleared, so the same game keeps running for later tests.
 * The comment test loads its own template and map files from a temporary folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace tailcat.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Loads level 0, then presses Escape twice: the first press goes to level select, the
        /// second to the title.
        /// </summary>
        static void ToTitle()
        {
            Play.StartLevel(0);
            Play.Press(Keys.Escape);
            Play.Press(Keys.Escape);
        }

        /// <summary>
        /// Reads the framework's private exit flag, then clears it and _suppressDraw so the shared
        /// game goes on updating and drawing.
        /// </summary>
        static bool Exiting()
        {
            bool exiting = Play.Get<bool>(Play.Game, "_shouldExit");
            Play.Set(Play.Game, "_shouldExit", false);
            Play.Set(Play.Game, "_suppressDraw", false);
            return exiting;
        }

        [Fact]
        public void J1_StartsOnTheTitleScreenIn1024x768WithStartSelected()
        {
            PresentationParameters pp = Play.Restart().GraphicsDevice.PresentationParameters;
            Assert.Equal(1024, pp.BackBufferWidth);
            Assert.Equal(768, pp.BackBufferHeight);
            Assert.Equal("TITLE", Play.State);
            Assert.True(Play.Get<bool>(Play.Game, "start"));
            Assert.NotNull(Play.Get<Texture2D>(Play.Game, "texStart"));
            Assert.NotNull(Play.Get<SpriteFont>(Play.Game, "sf"));
        }

        [Fact]
        public void J2_TitleTogglesStartAndQuitAndQuitsOnSpaceOrEsc()
        {
            ToTitle();
            Assert.Equal("TITLE", Play.State);
            Assert.True(Play.Get<bool>(Play.Game, "start"));
            // Down and S select Quit, and W selects Start; Space on Quit asks the game to exit.
            Play.Press(Keys.Down);
            Assert.False(Play.Get<bool>(Play.Game, "start"));
            Play.Press(Keys.W);
            Assert.True(Play.Get<bool>(Play.Game, "start"));
            Play.Press(Keys.S);
            Play.Press(Keys.Space);
            Assert.True(Exiting());

            // Escape on the title exits even with Start selected, while Space on Start opens the
            // level list instead.
            Play.Set(Play.Game, "start", true);
            Play.Press(Keys.Escape);
            Assert.True(Exiting());
            Play.Press(Keys.Space);
            Assert.False(Exiting());
            Assert.Equal("LEVELSELECT", Play.State);
        }

        [Fact]
        public void J3_LevelSelectStaysInTheListLoadsTheChosenLevelAndEscGoesBack()
        {
            ToTitle();
            Play.Press(Keys.Space);
            List<Levelfile> files = Play.Get<List<Levelfile>>(Play.Game, "levelFiles");
            Assert.Equal(new[] { "Meadow Walk", "Critter Hills" }, files.ConvertAll(l => l.name));
            // Up at the first entry stays at 0, and one more Down than there are entries stops at
            // the last entry, index 1.
            Play.Press(Keys.Up);
            Assert.Equal(0, Play.Get<int>(Play.Game, "currentLevelId"));
            for (int i = 0; i < files.Count + 1; i++) Play.Press(Keys.Down);
            Assert.Equal(files.Count - 1, Play.Get<int>(Play.Game, "currentLevelId"));
            Play.Press(Keys.Escape);
            Assert.Equal("TITLE", Play.State);

            // Space, S, Space goes from the title to the second level, which holds a pengi.
            Play.Press(Keys.Space);
            Play.Press(Keys.S);
            Play.Press(Keys.Space);
            Assert.Equal("LEVELS", Play.State);
            Assert.NotNull(Play.Find<Enemy>(Play.Level.Enemies, e => e.Type == EnemyType.PENGI));
            Assert.InRange(Play.Cat.PosX, 100, 200);
        }

        [Fact]
        public void J3_CommentsInTheTemplateAndTheMapAreSkipped()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "template.xml"), "<template><items><!-- fruit -->"
                + "<entry name='plapple' image='items/plapple' imgwidth='60' imgheight='60' object='item'/></items></template>");
            File.WriteAllText(Path.Combine(dir, "map.xml"), "<level><tailcat X='0' Y='300'/><items><!-- fruit -->"
                + "<object name='plapple' X='700' Y='420' D='RIGHT'/></items></level>");
            // The template is loaded before the map, whose object carries the template entry's
            // name; a single Fruit shows that neither comment became an item.
            Level level = new Level(null);
            level.loadTemplate(Path.Combine(dir, "template.xml"), Play.Game.content);
            level.loadMap(Path.Combine(dir, "map.xml"), Play.Game.content, Play.Cat);
            Assert.IsType<Fruit>(Assert.Single(level.Items));
        }

        [Fact]
        public void LevelfileIsUnlockedWhenItsCodeIsTheSquareOfItsId()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<levels><level id='3' name='a' file='f' code='9'/><level id='3' name='b' file='f' code='5'/></levels>");
            Levelfile unlocked = new Levelfile(doc.DocumentElement.ChildNodes[0]);
            Levelfile locked = new Levelfile(doc.DocumentElement.ChildNodes[1]);
            // Code 9 is the square of id 3, so it comes back as is; the locked file must give a
            // value from 10 to 58 on each of twenty calls.
            Assert.Equal(9, unlocked.GenerateCode());
            for (int i = 0; i < 20; i++)
                Assert.InRange(locked.GenerateCode(), 10, 58);
        }
    }
}
