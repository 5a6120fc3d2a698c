/*
 * Runs the game's screen flow: a title menu, a level list read from levels.xml, the level being
 * played and two short cutscenes, all chosen by the gamestate field. Update polls the keyboard and
 * the first gamepad, but a game step only runs once 17 milliseconds or more have built up, and
 * each step branches on gamestate. Draw branches on the same field. Key handling compares each
 * press with a flag saved in the previous step, so holding a key acts only once. During play each
 * step runs the level, the player, the Physics checks, message parsing and the camera in a fixed
 * order. A finished level or a dead player starts a cutscene that returns to the level list.
 */
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace tailcat
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class GameTailCat : Game
    {

#region Members

        /// <summary>
        /// These values index directionPressed. END is not a key but the array length, 3.
        /// </summary>
        enum DIRECTION {
            UP = 0,
            DOWN,
            ESC,
            END
        }

        enum GAMESTATE {
            TITLE=0,
            LEVELSELECT,
            LEVELS,
            CUTSCENE
        }

        /// <summary>
        /// Picks which cutscene CutScene and Draw play while gamestate is CUTSCENE. LevelUpdate
        /// sets it together with gamestate.
        /// </summary>
        enum CUTSCENE
        {
            LEVELEND = 0,
            PLAYERDIE = 1
        }
        private GraphicsDeviceManager graphics;

        private ImageStore imgStore;
        public ContentManager content;
        private SpriteBatch sb;
        private Camera camera;
        private Level level;
        private List<Levelfile> levelFiles;
        public Player cat;

        /// <summary>
        /// millisecondsSinceUpdate collects frame time toward the 17 ms step. currentLevelId is the
        /// highlighted row of the level list and is matched against Levelfile.id.
        /// </summary>
        private int millisecondsSinceUpdate, currentLevelId;
        /// <summary>
        /// spacePressed and pausePressed hold the previous state of the confirm and pause keys so a
        /// press can be detected. paused stops the step timer from collecting time.
        /// </summary>
        private bool spacePressed, pausePressed, paused;
        private bool[] directionPressed;
        /// <summary>
        /// On the title screen, true means Start is highlighted and false means Quit.
        /// </summary>
        private bool start = true;
        Texture2D texStart, texQuit, levelScreen, bg;
        private SpriteFont sf;
        private GAMESTATE gamestate;
        private CUTSCENE scene;
#endregion members

        public GameTailCat() {

            gamestate = GAMESTATE.TITLE;
            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(Services);
            level = new Level("blah");
            directionPressed = new bool[(int)DIRECTION.END]; //up arrow, down arrow, esc
            cat = new Player(0, 0, 150, 180, "tailcat", "art\\tailcat_stand");

            // The 1024 by 768 back buffer also sizes the camera and the full-screen images, and
            // the level list centres names on 512, half of 1024.
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;

            //Determines the screen size
            camera = new Camera(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
            millisecondsSinceUpdate = 0;
            loadLevels();

        }


        private void loadLevels() {
            levelFiles = new List<Levelfile>();
            XmlDocument doc = new XmlDocument();
            // With no resolver, external references in levels.xml are not fetched. Each level
            // element becomes one Levelfile, in document order.
            doc.XmlResolver = null;
            doc.Load("levels.xml");
            XmlNodeList levels = doc.GetElementsByTagName("level");
            foreach (XmlNode node in levels) {
                levelFiles.Add(new Levelfile(node));
            }
        }


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize() {

            sf = content.Load<SpriteFont>("Courier New");
            
            base.Initialize();
        }


        /// <summary>
        /// LoadGraphicsContent is called once you create/recreate your graphics device.
        /// The graphics device can be unavailable for a variety of reasons (e.g. Xbox
        /// requires storage device).  If that is the case, your game will be notified
        /// when it’s available again and you can use this notification to reload
        /// graphics device-dependent resources.
        /// </summary>
        protected void LoadGraphicsContent(bool loadAllContent) {
            // Everything is created only when the flag is true, which LoadContent passes. The
            // player sprites, the tail meter and the static screens all come from the one
            // ImageStore built here.
            if (loadAllContent) {
                //set up sprite batch for drawings
                sb = new SpriteBatch(graphics.GraphicsDevice);
                sf = content.Load<SpriteFont>("Courier New");

                imgStore = new ImageStore(content);                 
                cat.loadSprites(imgStore);
                TailMeter.LoadSprites(imgStore);
                
                texStart = imgStore.LoadStaticImage("art//startscreen_start");
                texQuit = imgStore.LoadStaticImage("art//startscreen_quit");
                levelScreen = imgStore.LoadStaticImage("art//levelscreen");
                bg = imgStore.LoadStaticImage("backgrounds//meadows");
                // The object template is read here, before any map can be loaded from the level
                // list.
                level.loadTemplate("template.xml", content);
            }
        }


        protected override void LoadContent() {
            LoadGraphicsContent(true);
        }


        protected override void UnloadContent() {
            UnloadGraphicsContent(true);
        }


        /// <summary>
        /// UnloadGraphicsContent is called when the game is exiting.
        /// </summary>
        protected void UnloadGraphicsContent(bool unloadAllContent) {

            if (unloadAllContent) {
                content.Unload();
            }
        }


        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>

        protected override void Update(GameTime gameTime) {
            // escPressed is read on every Update, but its saved copy in directionPressed only
            // changes inside a step.
            bool buttonPressed = false, escPressed=false;

            GamePadState gps = GamePad.GetState(PlayerIndex.One);
            GamePadButtons buttons = gps.Buttons;
            escPressed = (buttons.Back == ButtonState.Pressed || (Keyboard.GetState().IsKeyDown(Keys.Escape)));


            KeyboardState kbstate = Keyboard.GetState();
            // Pause toggles only on the frame P goes down. pausePressed is then refreshed, so
            // holding P does not flip the state again.
            if (kbstate.IsKeyDown(Keys.P) && !pausePressed) {
                if (paused) {
                    paused = false;
                } else {
                    paused = true;
                }
            }
            pausePressed = Keyboard.GetState().IsKeyDown(Keys.P);


            // Step gate: once 17 ms or more have built up, the counter is zeroed and one step
            // runs, and this frame's time is dropped. With 16 ms frames the counter reads 16, then
            // 32, and the step runs on the third frame. While paused the counter stops growing, so
            // no more steps run.
            if (millisecondsSinceUpdate >= 17) {
                millisecondsSinceUpdate = 0;
                KeyboardState state = Keyboard.GetState();

                GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
                
                switch (gamestate) {
                    case GAMESTATE.TITLE:
                        // Escape quits only if it was not held in the previous step. Escape held
                        // over from leaving the level list therefore does not also quit.
                        if (escPressed && !directionPressed[(int)DIRECTION.ESC])
                            Exit();

                        buttonPressed = state.IsKeyDown(Keys.Space) || gamePadState.Buttons.Start == ButtonState.Pressed;
                        // Confirm acts when the key goes down. Start opens the level list with the
                        // first row selected, and Quit exits.
                        if (buttonPressed && !spacePressed) {
                            if (start) {
                                gamestate = GAMESTATE.LEVELSELECT;
                                currentLevelId = 0;
                            } else {
                                Exit();
                            }

                        }
                        spacePressed = buttonPressed;
                        // Up and down share the UP slot here, so each press of either one toggles
                        // between Start and Quit.
                        buttonPressed = state.IsKeyDown(Keys.Up) || state.IsKeyDown(Keys.Down) || state.IsKeyDown(Keys.W) || state.IsKeyDown(Keys.S) || gamePadState.DPad.Up == ButtonState.Pressed || gamePadState.DPad.Down == ButtonState.Pressed;
                        if (!directionPressed[(int)DIRECTION.UP]) {
                            if (buttonPressed) {
                                start = !start;
                            }
                        }
                        directionPressed[(int)DIRECTION.UP] = buttonPressed;
                        break;

                    case GAMESTATE.LEVELSELECT:
                        if (escPressed && !directionPressed[(int)DIRECTION.ESC])
                            gamestate = GAMESTATE.TITLE;

                        buttonPressed = state.IsKeyDown(Keys.Space) || gamePadState.Buttons.Start == ButtonState.Pressed;
                        if (buttonPressed && !spacePressed) {
                            // Loads the level whose id matches the highlighted row, then places
                            // the camera and resets the player. The state changes to LEVELS even
                            // if no id matches.
                            foreach (Levelfile l in levelFiles) {
                                if (l.id == currentLevelId) {
                                    level.loadMap(l.file, content, cat);
                                    level.loadSprites(imgStore);
                                    camera.SetInitialPos(cat);
                                    cat.reset();
                                }
                            }
                            gamestate = GAMESTATE.LEVELS;
                        }
                        spacePressed = buttonPressed;
                        // Up and down keep separate slots, so each press moves the highlight one
                        // row, kept within 0 and levelFiles.Count - 1.
                        buttonPressed = state.IsKeyDown(Keys.Up) || state.IsKeyDown(Keys.W) || gamePadState.DPad.Up == ButtonState.Pressed;
                        if (!directionPressed[(int)DIRECTION.UP]) {
                            if (buttonPressed  && currentLevelId > 0 ) {
                                currentLevelId--;
                            }
                        }
                        directionPressed[(int)DIRECTION.UP] = buttonPressed;
                        buttonPressed = state.IsKeyDown(Keys.Down) || state.IsKeyDown(Keys.S) || gamePadState.DPad.Down == ButtonState.Pressed;
                        if (!directionPressed[(int)DIRECTION.DOWN]) {
                            if (buttonPressed && currentLevelId < levelFiles.Count-1) {
                                currentLevelId++;
                            }
                        }
                        directionPressed[(int)DIRECTION.DOWN] = buttonPressed;
                        break;

                    case GAMESTATE.LEVELS:
                        if (escPressed && !directionPressed[(int)DIRECTION.ESC])
                            gamestate = GAMESTATE.LEVELSELECT;

                        // LevelUpdate runs twice per step, so play moves two updates for each
                        // step.
                        LevelUpdate(gameTime);
                        LevelUpdate(gameTime);
                        
                        break;

                    case GAMESTATE.CUTSCENE:
                        CutScene(gameTime);
                        break;
                }
                // Saving Escape after the switch lets every branch compare against the previous
                // step's value.
                directionPressed[(int)DIRECTION.ESC] = escPressed;
            } else if (!paused) {
                millisecondsSinceUpdate += gameTime.ElapsedGameTime.Milliseconds;
            }

            base.Update(gameTime);
        }


        public void LevelUpdate(GameTime gameTime) {
            // A true result means the level is finished. The death check at the end runs later, so
            // if both happen in one step the death cutscene wins.
            if (level.updateLevel(camera, gameTime) == true) {
                //playWinGame
                gamestate = GAMESTATE.CUTSCENE;
                scene = CUTSCENE.LEVELEND;
            }
            
            //Parallel Phase of Checking Collisions, in which we only wake enemies        

            //enemies will wake up if they're off screen
            level.checkEnemyCollisions(camera);
                 
            //items will wake up if they're off screen
            level.checkItemCollisions(camera);

            // The player moves before the Physics checks, so collisions are tested at its new
            // position. The parseMessages calls follow those checks in the same step.
            cat.update(gameTime);

            //check for collisions with enemy/landscape
            Physics.checkCollisionsWithEnemy(cat, camera, level);
            Physics.checkEnvironmentCollisions(cat, camera, level);
            Physics.checkItemCollisions(cat, camera, level);
            Physics.checkProjectileCollisions(cat, camera, level);

            cat.parseMessages();
            cat.tail.parseMessages(cat);
            level.parseMessages(camera);
            // The camera follows last, so it tracks where the player ends up after this step's
            // collision handling.
            camera.updatePos(cat);
            if (cat.isDead() == true) {
                gamestate = GAMESTATE.CUTSCENE;
                scene = CUTSCENE.PLAYERDIE;
            }
        }


        public void CutScene(GameTime gameTime) {
            switch (scene) {
                case CUTSCENE.LEVELEND:
                    level.updateLevel(camera, gameTime); //to animate backgrounds
                    // Moves the player right 12 units per step. The camera is not updated here, so
                    // the player crosses the screen until its left edge passes 1024, and then the
                    // level list returns.
                    cat.PosX += 12;
                    cat.VelX = 12;
                    cat.parseMessages();
                    cat.tail.parseMessages(cat);
                    if (camera.GetCamTranslation(cat).X > graphics.PreferredBackBufferWidth) {
                        gamestate = GAMESTATE.LEVELSELECT;
                    }
                    break;
                case CUTSCENE.PLAYERDIE:
                    level.updateLevel(camera, gameTime); //to animate backgrounds
                    // Raises the player 25 units per step, since the camera transform draws larger
                    // Y higher up. This goes on until the bottom of its screen rectangle is above
                    // the top edge.
                    cat.PosY += 25;
                    cat.VelX = 0;
                    cat.parseMessages();
                    cat.tail.parseMessages(cat);
                    if (camera.GetCamTranslation(cat).Y + cat.getDrawHeight() < 0) {
                        gamestate = GAMESTATE.LEVELSELECT;
                    }
                    break;
            }
        }


        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime) {

            graphics.GraphicsDevice.Clear(Color.Black);
            // NonPremultiplied blending draws textures with straight alpha. Every branch below
            // draws inside this one Begin and End pair.
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            switch (gamestate) {
                case GAMESTATE.TITLE:
                    if (start)
                        sb.Draw(texStart, new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), Color.White);
                    else
                        sb.Draw(texQuit, new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), Color.White);
                    break;
                case GAMESTATE.LEVELSELECT:
                    sb.Draw(levelScreen, new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), Color.White);

                    // Level names start at y 100 in rows 100 pixels apart, each centred on x 512
                    // by subtracting half its measured width. The selected row is light purple and
                    // the others are brown.
                    int height = 100;
                    Color c;
                    //draw a thing of colored words with current selection saliantly different
                    foreach(Levelfile l in levelFiles){
                        if(currentLevelId == l.id)
                            c = new Color(222, 178, 237);
                        else
                            c = Color.Brown;
                        
                        sb.DrawString(sf, l.name, new Vector2(512 - sf.MeasureString(l.name).X / 2, height), c);
                        height += 100;
                        
                    }
                    break;
                case GAMESTATE.LEVELS:
                    // The background fills the screen first, so the level, the player and the tail
                    // meter draw over it in that order.
                    sb.Draw(bg, new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight), Color.White);

                    //draw the level, everything inserted in it
                    level.drawLevel(sb, camera, gameTime);
                    cat.draw(sb, camera, gameTime);
                    TailMeter.Draw(cat, sb, gameTime);
                    break;
                case GAMESTATE.CUTSCENE:
                    // Cutscenes draw only the player on black. CutScene still updates the level,
                    // but it is not drawn.
                    switch (scene) {
                        case CUTSCENE.LEVELEND:                            
                            cat.draw(sb, camera, gameTime);
                            break;
                        case CUTSCENE.PLAYERDIE:
                            cat.draw(sb, camera, gameTime);
                            break;
                    }
                    break;
            }
            sb.End();
            base.Draw(gameTime);
        }




    }
}
