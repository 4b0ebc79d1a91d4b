using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Net;
using System.Text;
using System.IO;

namespace HangGliderGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont MainMenuFont;
        SpriteFont ScoreFont;
        SpriteFont GameOverFont;
        SpriteFont TutorialFont;
        SpriteFont SubmitScoreFont;
        SpriteFont HighscoresFont;
        Texture2D gliderTexture;
        Texture2D mainPageTexture;
        Texture2D titleTexture;
        Texture2D newIconTexture;
        Texture2D howToPlay1Texture;
        Texture2D howToPlay2Texture;
        Texture2D howToPlay3Texture;
        Texture2D mountainTexture1;
        Texture2D mountainTexture2;
        Texture2D h1Texture;
        Texture2D h2Texture;
        Texture2D h3Texture;
        Texture2D h4Texture;
        Texture2D h5Texture;
        Texture2D h6Texture;
        Texture2D h7Texture;
        Texture2D h8Texture;
        Texture2D h9Texture;
        Texture2D h10Texture;
        Texture2D hUpTexture;
        Texture2D hDownTexture;
        bool gamePlay = false;
        bool instructions = false;
        int instructionPageNo = 1;
        bool highscores = false;
        int highscoresLoading = 1;
        Color PlayButtonColor = new Color(255, 242, 0);
        Color HighscoresButtonColor = new Color(255, 242, 0);
        Color InstructionButtonColor = new Color(255, 242, 0);
        Color ExitButtonColor = new Color(255, 242, 0);
        Vector2 gliderPos = new Vector2(10, 5);
        Vector2 touchPoint;
        Vector2 originalGliderPos;
        Vector2 lastTouchPoint;
        Vector2 originalTouchPoint;
        bool touchDown = false;
        int gliderSpeed = 2;
        Vector2 mountain1Pos = new Vector2(0, 100);
        Vector2 mountain2Pos = new Vector2(847, 100);
        int score = 0;
        bool gliderJump = false;
        bool gliderFall = false;
        int gliderFallHeight;
        bool gameOver = false;
        int hoopStreak = 0;

        List<Hoop> hoops = new List<Hoop>();

        int lastScore = 0;
        string postData = "";
        List<String[]> highscoresList = new List<string[]>();
        string name;
        bool isError = false;
        bool loadedHighScores;
        object stateObj;
        // The high-score server; HIGHSCORES_URL points the game at another one.
        string highscoresUrl = Environment.GetEnvironmentVariable("HIGHSCORES_URL") ?? "http://highscores.example/HangGlider/submit.php";

        private static Random rand = new Random();

        public void generateHoop()
        {
            // Draws a lane index from 0 to 3, because Random.Next excludes its upper bound and 1
            // is subtracted.
            var hoopHeight = rand.Next(1, 5) - 1;
            // Maps the lane to a Y of 30, 155, 280 or 405, so hoops are 125 pixels apart. The
            // down-hoop logic in Update compares against 280, which is the third lane.
            hoopHeight = 30 + hoopHeight * 125;
            // About one hoop in three (Next(1, 4) == 1) is a zero-point up or down hoop. The rest
            // are point hoops.
            if (rand.Next(1, 4) == 1)
            {
                // Up and down hoops each come out half the time.
                if (rand.Next(1, 3) == 1)
                {
                    // New hoops always spawn at X = 800, the right edge of the 800-pixel back
                    // buffer, and scroll left from there.
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), hUpTexture, 0));
                }
                else
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), hDownTexture, 0));
                }
            }
            else
            {
                // Picks 1 to 10 with equal odds. The point value equals the index, so Hoop1 scores
                // 1 and Hoop10 scores 10.
                var hoopType = rand.Next(1, 11);
                if (hoopType == 1)
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), h1Texture, 1));
                }
                if (hoopType == 2)
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), h2Texture, 2));
                }
                if (hoopType == 3)
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), h3Texture, 3));
                }
                if (hoopType == 4)
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), h4Texture, 4));
                }
                if (hoopType == 5)
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), h5Texture, 5));
                }
                if (hoopType == 6)
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), h6Texture, 6));
                }
                if (hoopType == 7)
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), h7Texture, 7));
                }
                if (hoopType == 8)
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), h8Texture, 8));
                }
                if (hoopType == 9)
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), h9Texture, 9));
                }
                if (hoopType == 10)
                {
                    hoops.Add(new Hoop(new Vector2(800, hoopHeight), h10Texture, 10));
                }
            }

        }

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = true;
            Content.RootDirectory = "Content";

            // The fixed 800x480 landscape buffer is assumed by every hard-coded coordinate in
            // Update and Draw, including the menu hit boxes, clamps and spawn X.
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 480;
            
            // Keeps the inactive game loop ticking only once a second while the game is in the
            // background.
            InactiveSleepTime = TimeSpan.FromSeconds(1);

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            MainMenuFont = Content.Load<SpriteFont>("Fonts/MainMenuFont");
            ScoreFont = Content.Load<SpriteFont>("Fonts/ScoreFont");
            GameOverFont = Content.Load<SpriteFont>("Fonts/GameOverFont");
            TutorialFont = Content.Load<SpriteFont>("Fonts/TutorialFont");
            SubmitScoreFont = Content.Load<SpriteFont>("Fonts/SubmitScoreFont");
            HighscoresFont = Content.Load<SpriteFont>("Fonts/HighscoresFont");
            gliderTexture = Content.Load<Texture2D>("Images/HangGlider");
            mainPageTexture = Content.Load<Texture2D>("Images/Main Page");
            titleTexture = Content.Load<Texture2D>("Images/Title");
            newIconTexture = Content.Load<Texture2D>("Images/New");
            howToPlay1Texture = Content.Load<Texture2D>("Images/HowToPlay1");
            howToPlay2Texture = Content.Load<Texture2D>("Images/HowToPlay2");
            howToPlay3Texture = Content.Load<Texture2D>("Images/HowToPlay3");
            mountainTexture1 = Content.Load<Texture2D>("Images/Mountains1");
            mountainTexture2 = Content.Load<Texture2D>("Images/Mountains2");
            h1Texture = Content.Load<Texture2D>("Images/Hoop1");
            h2Texture = Content.Load<Texture2D>("Images/Hoop2");
            h3Texture = Content.Load<Texture2D>("Images/Hoop3");
            h4Texture = Content.Load<Texture2D>("Images/Hoop4");
            h5Texture = Content.Load<Texture2D>("Images/Hoop5");
            h6Texture = Content.Load<Texture2D>("Images/Hoop6");
            h7Texture = Content.Load<Texture2D>("Images/Hoop7");
            h8Texture = Content.Load<Texture2D>("Images/Hoop8");
            h9Texture = Content.Load<Texture2D>("Images/Hoop9");
            h10Texture = Content.Load<Texture2D>("Images/Hoop10");
            hUpTexture = Content.Load<Texture2D>("Images/HoopUp");
            hDownTexture = Content.Load<Texture2D>("Images/HoopDown");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Every online action POSTs the current postData field to this URL, so the field must be
        /// set before this call.
        /// </summary>
        private void SendPost(String url)
        {
            // Create Request
            HttpWebRequest theRequest = (HttpWebRequest)WebRequest.Create(url);
            theRequest.Method = "POST";
            theRequest.ContentType = "application/x-www-form-urlencoded";

            //Begin The Request asynchronously.  A callback is provided to handle the Request Stream.

            // The post data is taken now, so a later SendPost can't replace it before the callback
            // writes it.
            string data = postData;
            theRequest.BeginGetRequestStream(result => GetRequestStreamCallback(result, data), theRequest);
        }

        //This is the callback that handles the Request Stream containing the post data

        private void GetRequestStreamCallback(IAsyncResult asynchronousResult, string data)
        {
            // A failure to open the stream shows as the connection error, as in the response
            // callback, instead of ending the game on this thread.
            try
            {
                // The request object travels through AsyncState, set by SendPost and read again in the
                // response callback.
                HttpWebRequest postRequest = (HttpWebRequest)asynchronousResult.AsyncState;

                // End the stream request operation
                Stream postStream = postRequest.EndGetRequestStream(asynchronousResult);

                // Create the post data
                byte[] byteArray = Encoding.UTF8.GetBytes(data);

                // Add the post data to the web request
                postStream.Write(byteArray, 0, byteArray.Length);
                // The request stream must be closed before BeginGetResponse, or the body is not
                // finished.
                postStream.Close();

                // Start the web request
                postRequest.BeginGetResponse(new AsyncCallback(GetResponseCallback), postRequest);
            }
            catch
            {
                isError = true;
            }
        }

        /// <summary>
        /// Runs on a network thread, not the game thread. It only swaps highscoresList and sets the
        /// loadedHighScores or isError flags, which Draw polls each frame.
        /// </summary>
        private void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            // Any failure, whether network, HTTP status or parsing, shows as the connection error
            // on the high-score screen.
            try
            {
                HttpWebRequest postRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                using HttpWebResponse myResponse = (HttpWebResponse)postRequest.EndGetResponse(asynchronousResult);

                using Stream streamResponse = myResponse.GetResponseStream();
                StreamReader streamRead = new StreamReader(streamResponse);
                string serverDataTemp = streamRead.ReadToEnd();

                // Close the stream object

                streamResponse.Close();
                streamRead.Close();

                // Release the HttpWebResponse

                myResponse.Close();

                // The parser scans the reply one character at a time for anchor tags. It collects
                // text after a Name anchor and after a Score anchor until the next '<', then
                // stores the pair.
                string Name = "";
                string Score = "";
                string Check = "";
                bool isNameVariable = false;
                bool isScoreVariable = false;

                // Fills a fresh list and publishes it only when parsing ends, so Draw never walks
                // a list that is still being filled, and a second reply replaces the table.
                List<string[]> parsedList = new List<string[]>();

                foreach (char character in serverDataTemp)
                {
                    // Tag text only builds up while no value is being read. Value characters never
                    // reach Check.
                    if (!isNameVariable && !isScoreVariable)
                    {
                        Check += character;
                    }
                    if (Check == "<a name=\"Name\">")
                    {
                        Check = "";
                        isNameVariable = true;
                    }
                    if (Check == "<a name=\"Score\">")
                    {
                        Check = "";
                        isScoreVariable = true;
                    }
                    // Discards the closing tag, including its trailing space, between fields. Any
                    // other text that is not a known tag keeps growing Check and stops matching.
                    if (Check == "</a> ")
                    {
                        Check = "";
                    }
                    // The end marker stops parsing, so anything after it is ignored.
                    if (Check == "<a name=\"end\"/>")
                    {
                        break;
                    }
                    if (isNameVariable)
                    {
                        if (character == '<')
                        {
                            // The '<' that ends a value is passed into Check, so the following tag
                            // can still be recognized.
                            Check += character;
                            isNameVariable = false;
                        }
                        else if (character != '>')
                        {
                            Name += character;
                        }
                    }
                    else if (isScoreVariable)
                    {
                        if (character == '<')
                        {
                            Check += character;
                            // A row is only added when a Score value closes. A Name with no later
                            // Score is dropped, and a Score with no Name is stored with an empty
                            // name.
                            parsedList.Add(new[] { Name, Score });
                            Name = "";
                            Score = "";
                            isScoreVariable = false;
                        }
                        else if (character != '>')
                        {
                            Score += character;
                        }
                    }
                }
                highscoresList = parsedList;
                // Set even when no rows were parsed. Draw then shows the "no highscores yet"
                // message instead of the loading text.
                loadedHighScores = true;
            }
            catch
            {
                isError = true;
            }
        }

        private void RequestText(int score)
        {
            string title = "You scored " + score.ToString() + " points!";
            string description = "Please enter your name:";
            string defaultText = "";
            // The state object is never read back in GetText.
            stateObj = "GetText for Input PlayerOne";



            // The keyboard opens without blocking. GetText runs later, after gameplay has already
            // been reset by the caller.
            Guide.BeginShowKeyboardInput(
                PlayerIndex.One,
                title,
                description,
                defaultText,
                GetText,
                stateObj);
        }

        private void GetText(IAsyncResult result)
        {
            // The result is null when the player cancels the keyboard. The name ?? "" check below
            // handles that, so an empty name is still submitted.
            name = Guide.EndShowKeyboardInput(result);
            // The name is URL-escaped because the body is form-encoded. The score is read from
            // lastScore, because score is reset to 0 right after RequestText.
            postData = "Name=" + Uri.EscapeDataString(name ?? "") + "&Score=" + lastScore.ToString() + "&From=winPhone7";
            SendPost(highscoresUrl);
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            TouchCollection touchCollection = TouchPanel.GetState();

            // After 30 hoops have been passed or cleared, the scroll speed goes up by 1 and the
            // streak restarts. The check runs before gliderSpeed++, so speed stops rising at 5.
            if (hoopStreak >= 30 && gliderSpeed <= 4)
            {
                hoopStreak = 0;
                gliderSpeed++;
            }

            if (gamePlay)
            {
                // Back during play returns to the menu and resets the run to its starting state,
                // with the same values used for Submit Score below.
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                {
                    gamePlay = false;

                    gameOver = false;
                    touchDown = false;
                    mountain1Pos = new Vector2(0, 100);
                    mountain2Pos = new Vector2(847, 100);
                    score = 0;
                    gliderSpeed = 2;
                    gliderPos = new Vector2(10, 5);
                    gliderJump = false;
                    gliderFall = false;
                    hoopStreak = 0;
                    if (hoops.Count > 0)
                    {
                        // Clearing the hoops means the next run starts with generateHoop at X 800
                        // instead of with leftover hoops.
                        hoops.RemoveRange(0, hoops.Count);
                    }
                }

                //Game Over screen: Submit Score button
                if (gameOver && touchCollection.Count > 0 && touchCollection[0].State == TouchLocationState.Pressed)
                {
                    // Empties the table so the high-score screen does not show rows from an
                    // earlier load.
                    highscoresList = new List<string[]>();

                    RequestText(score);
                    // Stored after RequestText, but before score is zeroed, because GetText reads
                    // lastScore later.
                    lastScore = score;

                    gamePlay = false;

                    gameOver = false;
                    touchDown = false;
                    mountain1Pos = new Vector2(0, 100);
                    mountain2Pos = new Vector2(847, 100);
                    score = 0;
                    gliderSpeed = 2;
                    gliderPos = new Vector2(10, 5);
                    gliderJump = false;
                    gliderFall = false;
                    hoopStreak = 0;
                    if (hoops.Count > 0)
                    {
                        hoops.RemoveRange(0, hoops.Count);
                    }
                }

                //Run the glider up
                if (gliderJump)
                {
                    gliderFall = false;
                    touchDown = false;
                    // Moves up 10 pixels per frame until Y reaches the top clamp of 5. Reaching 5
                    // is the only way a jump ends unless a fall cancels it.
                    if (gliderPos.Y - 10 < 5)
                    {
                        gliderPos.Y = 5;
                    }
                    else
                    {
                        gliderPos.Y -= 10;
                    }
                    if (gliderPos.Y == 5)
                    {
                        gliderJump = false;
                    }
                }

                //Run the glider down
                if (gliderFall)
                {
                    gliderJump = false;
                    touchDown = false;
                    // Moves down 10 pixels per frame and stops exactly at gliderFallHeight. When
                    // that is 480, the glider leaves the screen after game over.
                    if (gliderPos.Y + 10 > gliderFallHeight)
                    {
                        gliderPos.Y = gliderFallHeight;
                    }
                    else
                    {
                        gliderPos.Y += 10;
                    }
                    if (gliderPos.Y == gliderFallHeight)
                    {
                        gliderFall = false;
                    }
                }

                //Hoop touch detections
                if (hoops.Count > 0)
                {
                    for (var i = 0; i < hoops.Count; i++)
                    {
                        // A hit is only checked while the hoop's left edge is inside a 5-pixel
                        // window at the glider's nose. With a speed up to 5, each hoop gets about
                        // one frame there.
                        if (hoops[i].hoopPos.X <= gliderPos.X + gliderTexture.Width && hoops[i].hoopPos.X >= gliderPos.X + gliderTexture.Width - 5)
                        {
                            // The hoop's top edge must lie inside the glider's height, minus a
                            // 14-pixel margin at top and bottom. The else branch tests the hoop's
                            // bottom edge the same way.
                            if (hoops[i].hoopPos.Y >= gliderPos.Y + 14 && hoops[i].hoopPos.Y <= gliderPos.Y + gliderTexture.Height - 14)
                            {
                                if (hoops[i].hoopTexture == hUpTexture)
                                {
                                    gliderJump = true;
                                }
                                else if (hoops[i].hoopTexture == hDownTexture)
                                {
                                    gliderFall = true;
                                    // A down hoop in lanes 30 or 155 drops the glider 125 pixels
                                    // from where it is now.
                                    if (hoops[i].hoopPos.Y < 280)
                                    {
                                        gliderFallHeight = (int)gliderPos.Y + 125;
                                    }
                                    // This if is not chained to the one above, so hoops in lanes
                                    // 30 and 155 also reach the else below and can end the game if
                                    // the drop would pass Y 475.
                                    if (hoops[i].hoopPos.Y == 280)
                                    {
                                        // A down hoop in lane 280 drops the glider to the lowest
                                        // position that stays on screen, 475 minus its height,
                                        // without ending the game.
                                        gliderFallHeight = 475 - gliderTexture.Height;
                                    }
                                    else
                                    {
                                        if ((int)gliderPos.Y + 125 > 475 - gliderTexture.Height)
                                        {
                                            // A fall target of 480 pushes the glider fully off the
                                            // bottom of the screen while the Game Over text shows.
                                            gliderFallHeight = 480;
                                            gameOver = true;
                                            touchDown = false;
                                        }
                                    }
                                }
                                score = score + hoops[i].points;
                                // Removing at i shifts the list, so the next hoop is skipped this
                                // frame. Because the hit window is 5 pixels wide, it is still
                                // caught on a later frame.
                                hoops.RemoveAt(i);


                                // Hoops flown through count toward the speed-up streak, the same
                                // as hoops that scroll off.
                                hoopStreak = hoopStreak + 1;
                            }
                            else if (hoops[i].hoopPos.Y + hoops[i].hoopTexture.Height >= gliderPos.Y + 14 && hoops[i].hoopPos.Y + hoops[i].hoopTexture.Height <= gliderPos.Y + gliderTexture.Height - 14)
                            {
                                if (hoops[i].hoopTexture == hUpTexture)
                                {
                                    gliderJump = true;
                                }
                                else if (hoops[i].hoopTexture == hDownTexture)
                                {
                                    gliderFall = true;
                                    if (hoops[i].hoopPos.Y < 280)
                                    {
                                        gliderFallHeight = (int)gliderPos.Y + 125;
                                    }
                                    if (hoops[i].hoopPos.Y == 280)
                                    {
                                        gliderFallHeight = 475 - gliderTexture.Height;
                                    }
                                    else
                                    {
                                        if ((int)gliderPos.Y + 125 > 475 - gliderTexture.Height)
                                        {
                                            gliderFallHeight = 480;
                                            gameOver = true;
                                            touchDown = false;
                                        }
                                    }
                                }
                                score = score + hoops[i].points;
                                hoops.RemoveAt(i);


                                hoopStreak = hoopStreak + 1;
                            }
                        }
                    }
                }

                //Hoops move along screen
                for (var i = 0; i < hoops.Count; i++)
                {
                    // Hoops move at the same speed as the mountains, so a higher gliderSpeed makes
                    // the whole scene scroll faster.
                    hoops[i].hoopPos.X -= gliderSpeed;
                    // Uses Hoop1's width as the width for all hoop types, both for removal here
                    // and for spacing below.
                    if (hoops[i].hoopPos.X <= 0 - h1Texture.Width)
                    {
                        hoops.RemoveAt(i);
                        i--;
                        hoopStreak = hoopStreak + 1;
                    }
                }
                if (hoops.Count > 0)
                {
                    // The next hoop spawns once the newest one has moved its own width plus 20
                    // pixels away from the right edge. At speed 2, with a hoop 60 pixels wide,
                    // that is 40 frames.
                    if (hoops[hoops.Count - 1].hoopPos.X <= 800 - h1Texture.Width - 20 && !gameOver)
                    {
                        generateHoop();
                    }
                }
                else
                {
                    // This also seeds the first hoop of a run. No hoops spawn after game over, so
                    // the screen empties.
                    if (!gameOver)
                    {
                        generateHoop();
                    }
                }

                //Loop mountains
                if (mountain1Pos.X + mountainTexture1.Width < 0)
                {
                    mountain1Pos.X = mountain2Pos.X + mountainTexture2.Width;
                }
                else if (mountain2Pos.X + mountainTexture2.Width < 0)
                {
                    mountain2Pos.X = mountain1Pos.X + mountainTexture1.Width;
                }
                else
                {
                    mountain1Pos.X -= gliderSpeed;
                    mountain2Pos.X -= gliderSpeed;
                }

                //Move glider on touch
                if (touchCollection.Count > 0 && touchCollection[0].State == TouchLocationState.Pressed)
                {
                    touchPoint = new Vector2((int)touchCollection[0].Position.X, (int)touchCollection[0].Position.Y);
                    // A drag only starts when the press lands on the glider sprite, not anywhere
                    // on the screen.
                    if (touchPoint.X > gliderPos.X && touchPoint.X < gliderPos.X + gliderTexture.Width && touchPoint.Y > gliderPos.Y && touchPoint.Y < gliderPos.Y + gliderTexture.Height)
                    {
                        touchDown = true;
                        originalTouchPoint = touchPoint;
                        // Saves the offset between the finger and the glider's top, so the glider
                        // does not jump to the finger.
                        originalGliderPos = new Vector2((int)gliderPos.X, (int)gliderPos.Y);
                        lastTouchPoint = touchCollection[0].Position;
                    }
                }
                else
                {
                    if (touchCollection.Count > 0 && touchCollection[0].State == TouchLocationState.Moved)
                    {
                        if (touchDown)
                        {
                            // Moves that are above the last touch point are ignored, so dragging
                            // only ever moves the glider down.
                            if (touchCollection[0].Position.Y >= lastTouchPoint.Y)
                            {
                                lastTouchPoint = touchCollection[0].Position;
                                // The new Y is the finger Y minus the grab offset. It is clamped
                                // between 5 and 480 minus the glider height minus 5.
                                if (touchCollection[0].Position.Y - System.Math.Abs(originalTouchPoint.Y - originalGliderPos.Y) > 5 && touchCollection[0].Position.Y - System.Math.Abs(originalTouchPoint.Y - originalGliderPos.Y) < 480 - gliderTexture.Height - 5)
                                {
                                    gliderPos.Y = touchCollection[0].Position.Y - System.Math.Abs(originalTouchPoint.Y - originalGliderPos.Y);
                                }
                                else
                                {
                                    if (touchCollection[0].Position.Y - System.Math.Abs(originalTouchPoint.Y - originalGliderPos.Y) < 5)
                                    {
                                        gliderPos.Y = 5;
                                    }
                                    else
                                    {
                                        if (touchCollection[0].Position.Y - System.Math.Abs(originalTouchPoint.Y - originalGliderPos.Y) > 480 - gliderTexture.Height - 5)
                                        {
                                            gliderPos.Y = 480 - gliderTexture.Height - 5;
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        if (touchCollection.Count > 0 && touchCollection[0].State == TouchLocationState.Released)
                        {
                            touchDown = false;
                        }
                    }
                }
            }
            else
            {
                if (instructions)
                {
                    //To return to main menu (Back on device)
                    if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                    {
                        instructions = false;
                        instructionPageNo = 1;
                    }

                    //To turn instruction pages
                    if (touchCollection.Count > 0 && touchCollection[0].State == TouchLocationState.Pressed)
                    {
                        // Each tap moves through pages 1, 2, 3, then back to 1.
                        if (instructionPageNo < 3)
                        {
                            instructionPageNo++;
                        }
                        else
                        {
                            if (instructionPageNo == 3)
                            {
                                instructionPageNo = 1;
                            }
                        }
                    }
                }
                else
                {
                    if (highscores)
                    {
                        // Either Back or any tap leaves the high-score screen. Both clear the list
                        // and flags, so the next visit shows the loading text and a fresh request.
                        if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                        {
                            highscores = false;
                            highscoresList = new List<string[]>();
                            isError = false;
                            loadedHighScores = false;
                            highscoresLoading = 1;
                        }
                        else
                        {
                            if (touchCollection.Count > 0 && touchCollection[0].State == TouchLocationState.Pressed)
                            {
                                highscores = false;
                                highscoresList = new List<string[]>();
                                isError = false;
                                loadedHighScores = false;
                                highscoresLoading = 1;
                            }
                        }
                    }
                    else
                    {
                        if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                        {
                            Exit();
                        }
                        if (touchCollection.Count > 0 && touchCollection[0].State == TouchLocationState.Pressed)
                        {
                            // These hit boxes cover the menu text drawn in Draw at about Y 260,
                            // 315, 370 and 425. If either is moved, the other must change too.
                            if (touchCollection[0].Position.X >= 295 && touchCollection[0].Position.X <= 490 && touchCollection[0].Position.Y >= 265 && touchCollection[0].Position.Y <= 305)
                            {
                                // On press, the button only turns red. The action runs on release,
                                // and only if the finger is still inside the same box.
                                touchDown = true;
                                PlayButtonColor = new Color(230, 0, 0);
                            }
                            if (touchCollection[0].Position.X >= 295 && touchCollection[0].Position.X <= 495 && touchCollection[0].Position.Y >= 320 && touchCollection[0].Position.Y <= 360)
                            {
                                touchDown = true;
                                HighscoresButtonColor = new Color(230, 0, 0);
                            }
                            if (touchCollection[0].Position.X >= 285 && touchCollection[0].Position.X <= 505 && touchCollection[0].Position.Y >= 375 && touchCollection[0].Position.Y <= 415)
                            {
                                touchDown = true;
                                InstructionButtonColor = new Color(230, 0, 0);
                            }
                            if (touchCollection[0].Position.X >= 345 && touchCollection[0].Position.X <= 420 && touchCollection[0].Position.Y >= 430 && touchCollection[0].Position.Y <= 470)
                            {
                                touchDown = true;
                                ExitButtonColor = new Color(230, 0, 0);
                            }
                        }
                        else
                        {
                            if (touchCollection.Count > 0 && touchCollection[0].State == TouchLocationState.Released && touchDown)
                            {
                                PlayButtonColor = new Color(255, 242, 0);
                                HighscoresButtonColor = new Color(255, 242, 0);
                                InstructionButtonColor = new Color(255, 242, 0);
                                ExitButtonColor = new Color(255, 242, 0);
                                if (touchCollection[0].Position.X >= 295 && touchCollection[0].Position.X <= 490 && touchCollection[0].Position.Y >= 265 && touchCollection[0].Position.Y <= 305)
                                {
                                    touchDown = false;
                                    gamePlay = true;
                                }
                                if (touchCollection[0].Position.X >= 295 && touchCollection[0].Position.X <= 495 && touchCollection[0].Position.Y >= 320 && touchCollection[0].Position.Y <= 360)
                                {
                                    touchDown = false;

                                    highscores = true;
                                    isError = false;
                                    // A post with no name or score is treated as a request for the
                                    // table. The reply goes through the same parser in
                                    // GetResponseCallback.
                                    postData = "From=winPhone7";
                                    SendPost(highscoresUrl);
                                }
                                if (touchCollection[0].Position.X >= 285 && touchCollection[0].Position.X <= 505 && touchCollection[0].Position.Y >= 375 && touchCollection[0].Position.Y <= 415)
                                {
                                    instructions = true;
                                    gamePlay = false;
                                }
                                if (touchCollection[0].Position.X >= 345 && touchCollection[0].Position.X <= 420 && touchCollection[0].Position.Y >= 430 && touchCollection[0].Position.Y <= 470)
                                {
                                    Exit();
                                }
                            }
                        }
                    }
                }
            }


            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(new Color(224, 232, 241));

            if (gamePlay)
            {
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                spriteBatch.Draw(mountainTexture1, mountain1Pos, Color.White);
                spriteBatch.Draw(mountainTexture2, mountain2Pos, Color.White);
                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                foreach (var hoop in hoops)
                {
                    spriteBatch.Draw(hoop.hoopTexture, hoop.hoopPos, Color.White);
                }
                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

                spriteBatch.Draw(gliderTexture, gliderPos, Color.White);

                // Pads the score with leading zeros to four digits, so 7 shows as "0007". Scores
                // of 10000 or more are drawn without padding.
                if (score.ToString().Length < 4)
                {
                    var zero = "";
                    for (var loop = 0; loop < 4 - score.ToString().Length; loop++)
                    {
                        zero += "0";
                    }
                    spriteBatch.DrawString(ScoreFont, "Score: " + zero + score.ToString(), new Vector2(620, 5), new Color(0, 0, 0));
                }
                else
                {
                    spriteBatch.DrawString(ScoreFont, "Score: " + score.ToString(), new Vector2(620, 5), new Color(0, 0, 0));
                }
                spriteBatch.End();
                if (gameOver)
                {
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                    spriteBatch.DrawString(GameOverFont, "Game Over!", new Vector2(245, 180), new Color(230, 0, 0));
                    spriteBatch.DrawString(SubmitScoreFont, "Submit Score", new Vector2(305, 260), new Color(255, 242, 0));
                    spriteBatch.End();
                }
            }
            else
            {
                if (instructions)
                {
                    spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

                    if (instructionPageNo == 2)
                    {
                        spriteBatch.Draw(howToPlay2Texture, new Vector2(0, 0), Color.White);
                        spriteBatch.End();

                        spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                        // The instruction pages show a fixed example score over the screenshots.
                        spriteBatch.DrawString(ScoreFont, "Score: 0013", new Vector2(620, 5), new Color(0, 0, 0));

                        spriteBatch.DrawString(TutorialFont, "Try to fly through", new Vector2(362, 120), new Color(0, 0, 0));
                        spriteBatch.DrawString(TutorialFont, "hoops with points", new Vector2(362, 150), new Color(0, 0, 0));
                        spriteBatch.DrawString(TutorialFont, "or power-ups", new Vector2(362, 180), new Color(0, 0, 0));
                    }
                    else
                    {
                        if (instructionPageNo == 3)
                        {
                            spriteBatch.Draw(howToPlay3Texture, new Vector2(0, 0), Color.White);
                            spriteBatch.End();

                            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                            spriteBatch.DrawString(ScoreFont, "Score: 0013", new Vector2(620, 5), new Color(0, 0, 0));

                            spriteBatch.DrawString(TutorialFont, "Try to avoid flying", new Vector2(405, 310), new Color(0, 0, 0));
                            spriteBatch.DrawString(TutorialFont, "through these hoops", new Vector2(405, 340), new Color(0, 0, 0));
                        }
                        else
                        {
                            spriteBatch.Draw(howToPlay1Texture, new Vector2(0, 0), Color.White);
                            spriteBatch.End();

                            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                            spriteBatch.DrawString(ScoreFont, "Score: 0013", new Vector2(620, 5), new Color(0, 0, 0));

                            spriteBatch.DrawString(TutorialFont, "Drag the glider down to", new Vector2(75, 53), new Color(0, 0, 0));
                            spriteBatch.DrawString(TutorialFont, "decrease the altitude", new Vector2(75, 83), new Color(0, 0, 0));
                        }
                    }
                    spriteBatch.End();
                }
                else
                {
                    if (highscores)
                    {
                        spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

                        // Draws the menu background at alpha 150, about 59 percent, so the score
                        // table is easier to read.
                        spriteBatch.Draw(mainPageTexture, new Vector2(0, 0), new Color(255, 255, 255, 150));

                        spriteBatch.End();

                        spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                        spriteBatch.DrawString(MainMenuFont, "Top 10 Highscores", new Vector2(225, 20), new Color(255, 242, 0));

                        bool displayFull = false;
                        if (isError)
                        {
                            spriteBatch.DrawString(HighscoresFont, "Error: Could not connect.", new Vector2(250, 255), new Color(230, 0, 0));
                            spriteBatch.DrawString(HighscoresFont, "Please try again later.", new Vector2(266, 285), new Color(230, 0, 0));
                        }
                        else
                        {
                            if (loadedHighScores && highscoresList.Count == 0)
                            {
                                displayFull = true;
                                spriteBatch.DrawString(HighscoresFont, "No Highscores have been submitted yet.", new Vector2(170, 255), new Color(230, 0, 0));
                                spriteBatch.DrawString(HighscoresFont, "Be the first to submit your score!", new Vector2(205, 285), new Color(230, 0, 0));
                            }
                            if (highscoresList.Count > 0)
                            {
                                displayFull = true;
                                // Resets the loading animation, so a later visit starts from the
                                // first frame.
                                highscoresLoading = 1;
                            }
                            if (!displayFull)
                            {
                                // The loading text is timed by frame count. It shows one dot for
                                // frames 1 to 8, two dots to 12, three to 16, four to 20 and five
                                // to 40, then starts again.
                                if (highscoresLoading <= 8)
                                {
                                    spriteBatch.DrawString(ScoreFont, "Loading.", new Vector2(330, 250), new Color(230, 0, 0));
                                    highscoresLoading++;
                                }
                                else
                                {
                                    if (highscoresLoading <= 12)
                                    {
                                        spriteBatch.DrawString(ScoreFont, "Loading..", new Vector2(330, 250), new Color(230, 0, 0));
                                        highscoresLoading++;
                                    }
                                    else
                                    {
                                        if (highscoresLoading <= 16)
                                        {
                                            spriteBatch.DrawString(ScoreFont, "Loading...", new Vector2(330, 250), new Color(230, 0, 0));
                                            highscoresLoading++;
                                        }
                                        else
                                        {
                                            if (highscoresLoading <= 20)
                                            {
                                                spriteBatch.DrawString(ScoreFont, "Loading....", new Vector2(330, 250), new Color(230, 0, 0));
                                                highscoresLoading++;
                                            }
                                            else
                                            {
                                                if (highscoresLoading <= 40)
                                                {
                                                    spriteBatch.DrawString(ScoreFont, "Loading.....", new Vector2(330, 250), new Color(230, 0, 0));
                                                    highscoresLoading++;
                                                }
                                                else
                                                {
                                                    highscoresLoading = 1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (displayFull)
                        {
                            if (highscoresList.Count > 0)
                            {
                                // Rows start at Y 140 and are 30 pixels apart. Ten rows reach Y
                                // 410, which fits on the 480-pixel screen.
                                var y = 110;
                                spriteBatch.DrawString(ScoreFont, "Name:", new Vector2(100, 100), new Color(230, 0, 0));
                                spriteBatch.DrawString(ScoreFont, "Score:", new Vector2(550, 100), new Color(230, 0, 0));
                                int loop = 1;
                                foreach (var playerDetails in highscoresList)
                                {
                                    y += 30;
                                    spriteBatch.DrawString(HighscoresFont, playerDetails[0], new Vector2(103, y), new Color(0, 0, 0));
                                    spriteBatch.DrawString(HighscoresFont, playerDetails[1], new Vector2(550, y), new Color(0, 0, 0));
                                    spriteBatch.DrawString(HighscoresFont, loop.ToString() + ".", new Vector2(50, y), new Color(230, 0, 0));
                                    loop++;
                                }
                            }
                        }
                        spriteBatch.End();
                    }
                    else
                    {
                        spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

                        spriteBatch.Draw(mainPageTexture, new Vector2(0, 0), Color.White);

                        spriteBatch.End();

                        spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                        // Color takes bytes, so the 1000 alpha is clamped to fully opaque.
                        spriteBatch.Draw(titleTexture, new Vector2(220, 30), new Color(255, 255, 255, 1000));
                        spriteBatch.DrawString(MainMenuFont, "Play Game", new Vector2(300, 260), PlayButtonColor);
                        spriteBatch.Draw(newIconTexture, new Vector2(230, 315), Color.White);
                        spriteBatch.DrawString(MainMenuFont, "Highscores", new Vector2(300, 315), HighscoresButtonColor);
                        spriteBatch.DrawString(MainMenuFont, "Instructions", new Vector2(290, 370), InstructionButtonColor);
                        spriteBatch.DrawString(MainMenuFont, "Exit", new Vector2(350, 425), ExitButtonColor);
                        spriteBatch.End();
                    }
                }
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Hoop is a mutable class. Update changes hoopPos.X on the object stored in the list,
        /// which would not work if Hoop were a struct.
        /// </summary>
        public class Hoop
        {
            public Vector2 hoopPos;
            public Texture2D hoopTexture;

            /// <summary>
            /// Up and down hoops are worth 0, so passing through them only changes the glider's
            /// height.
            /// </summary>
            public int points;

            public Hoop(Vector2 pos, Texture2D texture, int value)
            {
                hoopPos = pos;
                hoopTexture = texture;
                points = value;
            }
        }
    }
}
