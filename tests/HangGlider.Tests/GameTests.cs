/*
 * Drives Game1 through Driver and checks each screen by the private fields it sets: the menu
 * buttons, play with scrolling scenery, hoops and a dragged glider, the high-score table fetched
 * from and posted to a local server, the instruction pages, and exit. The tests tap fixed screen
 * points, such as 390,285 for Play, 390,340 for high scores and 390,395 for instructions. Each
 * test starts its own game or process. The high-score tests set HIGHSCORES_URL to their server
 * before the game is created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using HangGliderGame;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace HangGlider.Tests
{
    public class GameTests
    {
        /// <summary>
        /// The pressed and normal colours of a menu button, compared exactly with the game's field.
        /// </summary>
        static readonly Color Red = new Color(230, 0, 0);
        static readonly Color Yellow = new Color(255, 242, 0);

        [Fact]
        public void MenuButtonTurnsRedOnPressAndActsOnlyOnReleaseInsideItsBox()
        {
            using var game = Driver.Start();

            // Pressing inside turns the button red; moving off before the release turns it yellow
            // again and does not start play.
            Driver.Press(game, 390, 285);
            Assert.Equal(Red, Driver.Get<Color>(game, "PlayButtonColor"));
            Driver.Move(game, 390, 100);
            Driver.Release(game);
            Assert.Equal(Yellow, Driver.Get<Color>(game, "PlayButtonColor"));
            Assert.False(Driver.Get<bool>(game, "gamePlay"));

            Driver.Tap(game, 390, 285);
            Assert.True(Driver.Get<bool>(game, "gamePlay"));
        }

        [Fact]
        public void PlayScrollsTheSceneDragsTheGliderDownAndBackReturnsToTheMenu()
        {
            using var game = Driver.Start();
            Driver.Tap(game, 390, 285);
            // Sixty frames are enough for the scenery and the first hoop to move left.
            Driver.Frames(game, 60);

            Assert.True(Driver.Get<Vector2>(game, "mountain1Pos").X < 0);
            var hoop = Driver.Get<List<Game1.Hoop>>(game, "hoops")[0];
            Assert.True(hoop.hoopPos.X < 800);
            // Hoops start in one of four lanes, 125 px apart.
            Assert.Contains(hoop.hoopPos.Y, new[] { 30f, 155f, 280f, 405f });

            // Grabbed 30 px below its top, the glider follows the finger down, not up, and stays
            // on screen.
            Driver.Press(game, 50, 35);
            // 135 minus the 30 px grab offset gives 105.
            Driver.Move(game, 50, 135);
            Assert.Equal(105, Driver.Get<Vector2>(game, "gliderPos").Y);
            // Moving up to 100 would give 70, but the glider keeps 105.
            Driver.Move(game, 50, 100);
            Assert.Equal(105, Driver.Get<Vector2>(game, "gliderPos").Y);
            // 479 - 30 = 449 lies past the bottom limit of 415, so the glider stops there.
            Driver.Move(game, 50, 479);
            Assert.Equal(480 - 60 - 5, Driver.Get<Vector2>(game, "gliderPos").Y);
            Driver.Release(game);

            // A fall under way and the streak at top speed do not carry into the next run.
            Driver.Set(game, "gliderFall", true);
            Driver.Set(game, "gliderFallHeight", 480);
            Driver.Set(game, "gliderSpeed", 5);
            Driver.Set(game, "hoopStreak", 30);
            // Back resets the speed to 2, puts every hoop back at x 800 and the glider at (10, 5).
            Driver.Back(game);
            Assert.False(Driver.Get<bool>(game, "gamePlay"));
            Assert.Equal(2, Driver.Get<int>(game, "gliderSpeed"));
            Assert.All(Driver.Get<List<Game1.Hoop>>(game, "hoops"), left => Assert.Equal(800, left.hoopPos.X));
            Assert.Equal(new Vector2(10, 5), Driver.Get<Vector2>(game, "gliderPos"));
        }

        /// <summary>
        /// Rows: a five-point hoop scores 5 and leaves the glider at 250; an up hoop lifts it to 5;
        /// a down hoop moves it 125 px lower, from 130 to 255, but no lower than 415; from 370 in
        /// the lowest lane it goes to 480 and the run ends.
        /// </summary>
        [Theory]
        [InlineData("h5Texture", 5, 280, 250, 250, false)]
        [InlineData("hUpTexture", 0, 280, 250, 5, false)]
        [InlineData("hDownTexture", 0, 155, 130, 255, false)]
        [InlineData("hDownTexture", 0, 280, 250, 415, false)]
        [InlineData("hDownTexture", 0, 405, 370, 480, true)]
        public void HoopFlownThroughScoresLiftsDropsOrEndsTheRun(string texture, int points, int lane, int gliderY, int endY, bool gameOver)
        {
            using var game = Driver.Start();
            // Play is switched on through the field alone, so no tap moves the glider; forty
            // frames take the hoop, added at x 108, through its effect.
            Driver.Set(game, "gamePlay", true);
            Driver.Set(game, "gliderPos", new Vector2(10, gliderY));
            var hoops = Driver.Get<List<Game1.Hoop>>(game, "hoops");
            var hoop = new Game1.Hoop(new Vector2(108, lane), Driver.Get<Texture2D>(game, texture), points);
            hoops.Add(hoop);

            Driver.Frames(game, 40);

            // Whatever its kind, the hoop is removed and starts a streak of one.
            Assert.DoesNotContain(hoop, hoops);
            Assert.Equal(points, Driver.Get<int>(game, "score"));
            Assert.Equal(1, Driver.Get<int>(game, "hoopStreak"));
            Assert.Equal(endY, Driver.Get<Vector2>(game, "gliderPos").Y);
            Assert.Equal(gameOver, Driver.Get<bool>(game, "gameOver"));
        }

        [Fact]
        public void SpeedRisesAfterThirtyHoopsUpToFive()
        {
            using var game = Driver.Start();
            Driver.Set(game, "gamePlay", true);
            Driver.Set(game, "hoopStreak", 29);
            // This hoop at x -58 becomes the thirtieth of the streak within two frames: the speed
            // goes from 2 to 3 and the streak restarts at 0.
            Driver.Get<List<Game1.Hoop>>(game, "hoops").Add(new Game1.Hoop(new Vector2(-58, 30), Driver.Get<Texture2D>(game, "h1Texture"), 1));

            Driver.Frames(game, 2);
            Assert.Equal(3, Driver.Get<int>(game, "gliderSpeed"));
            Assert.Equal(0, Driver.Get<int>(game, "hoopStreak"));

            // At speed 5 a full streak leaves the speed unchanged.
            Driver.Set(game, "gliderSpeed", 5);
            Driver.Set(game, "hoopStreak", 30);
            Driver.Frames(game, 1);
            Assert.Equal(5, Driver.Get<int>(game, "gliderSpeed"));
        }

        [Fact]
        public void SubmitScoreAsksForANameAndPostsItWithTheScore()
        {
            using var server = new HighscoreServer();
            Environment.SetEnvironmentVariable("HIGHSCORES_URL", server.Url);
            using var game = Driver.Start();
            Driver.Tap(game, 390, 285);
            Driver.Set(game, "score", 42);
            Driver.Set(game, "gameOver", true);
            Driver.Set(game, "gliderFall", true);
            Driver.Set(game, "gliderFallHeight", 480);
            Driver.Set(game, "gliderSpeed", 5);
            Driver.Set(game, "hoopStreak", 30);
            Console.SetIn(new StringReader("Ann\n"));

            // Tapped while the glider still falls: the next run starts at the top and speed 2.
            Driver.Tap(game, 400, 270);

            // The submit tap resets the run at once, while the post finishes in the background, so
            // the test waits for loadedHighScores.
            Assert.False(Driver.Get<bool>(game, "gamePlay"));
            Assert.Equal(new Vector2(10, 5), Driver.Get<Vector2>(game, "gliderPos"));
            Assert.Equal(2, Driver.Get<int>(game, "gliderSpeed"));
            Assert.True(Driver.RunUntil(game, () => Driver.Get<bool>(game, "loadedHighScores")));
            // A post with only From=test returns the server's table, where the submitted row must
            // appear.
            Assert.Contains("<a name=\"Name\">Ann</a> <a name=\"Score\">42</a> ", server.Post("From=test"));
        }

        [Fact]
        public void HighscoresShowsTheServersTableBestFirstAndATapLeaves()
        {
            using var server = new HighscoreServer();
            // The lower score is posted first, so the expected order checks that the table comes
            // back best first.
            server.Post("Name=Ann&Score=12&From=test");
            server.Post("Name=Bob&Score=40&From=test");
            Environment.SetEnvironmentVariable("HIGHSCORES_URL", server.Url);
            using var game = Driver.Start();

            Driver.Tap(game, 390, 340);

            Assert.True(Driver.RunUntil(game, () => Driver.Get<bool>(game, "loadedHighScores")));
            Assert.Equal(new[] { new[] { "Bob", "40" }, new[] { "Ann", "12" } }, Driver.Get<List<string[]>>(game, "highscoresList"));
            // A tap in the middle of the screen leaves the table.
            Driver.Tap(game, 400, 240);
            Assert.False(Driver.Get<bool>(game, "highscores"));
        }

        [Fact]
        public void HighscoresShowsAnEmptyTableOrTheConnectionError()
        {
            using (var server = new HighscoreServer())
            {
                Environment.SetEnvironmentVariable("HIGHSCORES_URL", server.Url);
                using var game = Driver.Start();
                Driver.Tap(game, 390, 340);
                Assert.True(Driver.RunUntil(game, () => Driver.Get<bool>(game, "loadedHighScores")));
                Assert.Empty(Driver.Get<List<string[]>>(game, "highscoresList"));
                Assert.False(Driver.Get<bool>(game, "isError"));
            }

            // A free port with no server behind it, so the request fails and the game sets
            // isError.
            Environment.SetEnvironmentVariable("HIGHSCORES_URL", $"http://127.0.0.1:{Driver.FreePort()}/HangGlider/submit.php");
            using (var game = Driver.Start())
            {
                Driver.Tap(game, 390, 340);
                Assert.True(Driver.RunUntil(game, () => Driver.Get<bool>(game, "isError")));
                // Back leaves the error screen.
                Driver.Back(game);
                Assert.False(Driver.Get<bool>(game, "highscores"));
            }
        }

        [Fact]
        public void InstructionsTurnThreePagesByTapsAndBackLeaves()
        {
            using var game = Driver.Start();
            Driver.Tap(game, 390, 395);
            Assert.True(Driver.Get<bool>(game, "instructions"));

            foreach (var page in new[] { 2, 3, 1 })
            {
                // Each tap turns a page, and the tap after page 3 wraps to page 1.
                Driver.Tap(game, 400, 240);
                Assert.Equal(page, Driver.Get<int>(game, "instructionPageNo"));
            }

            Driver.Back(game);
            Assert.False(Driver.Get<bool>(game, "instructions"));
        }

        [Theory]
        [InlineData("mousemove 380 450 mousedown 1 sleep 0.3 mouseup 1")]
        [InlineData("mousedown 3 sleep 0.3 mouseup 3")]
        public void ExitButtonOrBackOnTheMenuEndsTheProgram(string press)
        {
            // The built program runs here with its own loop, not stepped by Driver.
            using var program = Process.Start(Path.Combine(AppContext.BaseDirectory, "HangGlider"));
            try
            {
                // Waits until the game's window is visible, then one second more so the menu is up
                // before the click.
                Driver.Mouse("search --sync --onlyvisible --name HangGlider sleep 1");
                // Each press holds the button 0.3 s so that the running game's frames see it down;
                // the left click at (380, 450) is the Exit button, and the right click is Back.
                Driver.Mouse(press);
                Assert.True(program.WaitForExit(10000));
            }
            finally
            {
                if (!program.HasExited)
                {
                    // Kills a game that did not exit, so a failed test leaves no process behind.
                    program.Kill();
                }
            }
        }
    }
}
