/*
 * Controls the playable character each frame: update reads keyboard, gamepad and mouse, moves by
 * the current velocity and steers the tail, parseMessages sorts and resolves the queued contacts,
 * and draw picks and plays the animation. Eating is a small state machine (NONE, EATSTART,
 * EATMODE, EATFINISH) advanced partly by input in update and partly by finished animations in
 * draw, so both must run for it to progress. The tail serves as health: enemy and projectile hits
 * shorten it, ENEMY_EATEN lengthens it, and a hit with one segment left marks the player dead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace tailcat
{
    public class Player : GameEntity
    {
        private enum INPUT
        {
            JUMP = 0,
            EAT
        }

        private enum ANIMS
        {
            STANDING = 0,
            WALKING,
            EATSTART,
            EATWALK,
            EATFINISH
        }

        /// <summary>
        /// Last frame's jump and eat button states, written at the end of update, so both actions
        /// fire only on the press and not while held.
        /// </summary>
        private bool[] keybuffer = new bool[2];

        private const float tailSegmentsDist = 10;
        
        /// <summary>
        /// Frames the mouth stays open after the eat button is released in EATMODE.
        /// </summary>
        private int MOUTHOPENLENGTH = 9;

        private PlayerEat eat;
        public enum MOVESTATE
        {
            NONE,
            EATSTART,
            EATMODE,
            EATFINISH
        }
        int framesAlive;
        /// <summary>
        /// Tail anchor offset from the collision position; facing left adds tailStumpLeftOffset as
        /// well.
        /// </summary>
        private readonly Vector2 tailStumpOffset = new Vector2(19, -125);
        private readonly Vector2 tailStumpLeftOffset = new Vector2(57, 0);

        public Tail tail;

        public int points;


        private MOVESTATE mstate;
        private System.Random rand;

        private Animation[] animations;

        public Player(int startX, int startY, int sizeX, int sizeY, string name, string fileName)
            : base(startX, startY, sizeX, sizeY, name, fileName)
        {
            rand = new System.Random();
            framesAlive = 0;
            PhysState = PhysState.GROUND;
            mstate = MOVESTATE.NONE;
            animations = new Animation[5];

            this.tail = new Tail(new Vector2(startX, startY), tailSegmentsDist, this);

            eat = new PlayerEat(this);

            // Collision box inset within the draw box: 25 units in from the left, 13 down from the
            // top, 100 by 167.
            m_collisionX = 25;
            m_collisionY = 13;
            m_collisionSizeX = 100;
            m_collisionSizeY = 167;
        }

        /// <summary>
        /// Frames of invulnerability left after a hit, counted down in update and read by
        /// isInvincible and the blink in draw.
        /// </summary>
        int invulframes;

        int DrawFrames;

        int mouthOpen;

        bool deadness;
        public bool isDead()
        {
            return deadness;
        }
        public void reset()
        {
            framesAlive = 0;
            this.PhysState = PhysState.GROUND;
            mstate = MOVESTATE.NONE;
            tail.Reset(this);
            getMessages().Clear();
            // Re-centres the eat box on the player; PlayerEat.update never reads its GameTime, so
            // null is accepted.
            eat.update(null);
            this.VelX = this.VelY = 0;
            deadness = false;
        }
        public PlayerEat getEat() { return eat; }
        public MOVESTATE getMState() { return mstate; }
        public void setMState(MOVESTATE nstate) { mstate = nstate; }

        public override void loadSprites(ImageStore img)
        {
            this.animations[(int)ANIMS.STANDING] = img.getAnimation(animID.TAILCAT_STAND);
            this.animations[(int)ANIMS.WALKING] = img.getAnimation(animID.TAILCAT_WALK);
            this.animations[(int)ANIMS.EATSTART] = img.getAnimation(animID.TAILCAT_EATSTART);
            this.animations[(int)ANIMS.EATWALK] = img.getAnimation(animID.TAILCAT_EATWALK);
            this.animations[(int)ANIMS.EATFINISH] = img.getAnimation(animID.TAILCAT_EATEND);
            tail.loadSprites(img);
        }

        public override void update(GameTime gt)
        {
            framesAlive++;

            oldx = PosX;
            oldy = PosY;
            // Falling below -500 sets the dead flag, which is read through isDead and by draw.
            if (this.PosY < -500)
                deadness = true;

            KeyboardState ks = Keyboard.GetState();
            GamePadState gs = GamePad.GetState(PlayerIndex.One);
            // Left wins when both directions are held; with no input horizontal motion stops at
            // once, with no acceleration.
            if (ks.IsKeyDown(Keys.Left) || ks.IsKeyDown(Keys.A) || gs.DPad.Left == ButtonState.Pressed)
            {
                VelX = -Speed;
                if (isFacingRight())
                    setFacingRight(false);
            }
            else if (ks.IsKeyDown(Keys.Right) || ks.IsKeyDown(Keys.D) || gs.DPad.Right == ButtonState.Pressed)
            {
                VelX = Speed;
                if (!isFacingRight())
                    setFacingRight(true);
            }
            else
            {
                VelX = 0;
            }
            // Fires on the press only; eating starts only from the ground while idle, but every
            // fresh press refills the mouth timer.
            if (!keybuffer[(int)INPUT.EAT] && (ks.IsKeyDown(Keys.Space) || gs.Buttons.X == ButtonState.Pressed || gs.Buttons.RightShoulder == ButtonState.Pressed))
            {
                if (PhysState == PhysState.GROUND && mstate == MOVESTATE.NONE)
                {
                    mstate = MOVESTATE.EATSTART;
                    
                }
                mouthOpen = MOUTHOPENLENGTH;
            }

            // While the button is up in EATMODE the mouth stays open for mouthOpen more frames,
            // then EATFINISH starts; holding the button pauses the count.
            if (!ks.IsKeyDown(Keys.Space) && gs.Buttons.RightShoulder != ButtonState.Pressed
                && gs.Buttons.X != ButtonState.Pressed)
                if (mstate == MOVESTATE.EATMODE)
                {
                    if (mouthOpen > 0)
                        mouthOpen--;
                    else
                        mstate = MOVESTATE.EATFINISH;
                }
            // The player cannot walk during the opening and closing animations, only in EATMODE.
            if (mstate == MOVESTATE.EATSTART || mstate == MOVESTATE.EATFINISH)
            {
                VelX = 0;
            }


            if (ks.IsKeyDown(Keys.W) || gs.Buttons.A == ButtonState.Pressed || gs.DPad.Up == ButtonState.Pressed)
            {
                // A jump needs a fresh press, ground contact from the last message pass and no
                // eating in progress.
                if ( !keybuffer[(int)INPUT.JUMP] && onPlatform && mstate == MOVESTATE.NONE)
                {
                    VelY = getVelJump();
                    PhysState = PhysState.JUMPING;
                    onPlatform = false;
                }
            }
            // Gravity acts only off the ground, from the jump frame on: with the defaults VelY
            // goes 47, 44, and so on, rising for 16 frames.
            if (!onPlatform)
                VelY -= getGravity();

            // Caps falling speed at 50 units per frame.
            if (VelY < -50)
                VelY = -50;

            PosX += VelX;
            PosY += VelY;


            if (invulframes > 0)
                invulframes--;
            // Stored after every check so the next frame sees this frame's buttons as the previous
            // state.
            keybuffer[(int)INPUT.JUMP] = ks.IsKeyDown(Keys.W) || gs.Buttons.A == ButtonState.Pressed || gs.DPad.Up == ButtonState.Pressed;
            keybuffer[(int)INPUT.EAT] = (gs.Buttons.X == ButtonState.Pressed || ks.IsKeyDown(Keys.Space)) || gs.Buttons.RightShoulder == ButtonState.Pressed;
            eat.update(gt);
            // The mouse is read as an offset from (512, 384) and warped back there below; moving
            // it to (532, 364) gives (20, -20), flipped and scaled to (5, 5) for the tail.
            Vector2 nx_vel = new Vector2(Mouse.GetState().X, Mouse.GetState().Y) - new Vector2(512, 384);

            if (nx_vel != Vector2.Zero)
            {
                nx_vel.Y *= -0.25f;
                nx_vel.X *= 0.25f;
                tail.Update(nx_vel);
            }
            else
            {
                // Without mouse movement the right stick steers the tail, scaled by 15; with
                // neither, the tail gets a zero input.
                if (gs.ThumbSticks.Right != Vector2.Zero)
                {
                    nx_vel = gs.ThumbSticks.Right;
                    nx_vel.X *= 15;
                    nx_vel.Y *= 15;
                    tail.Update(nx_vel);
                }
                else
                {
                    tail.Update(Vector2.Zero);
                }
            }
            Mouse.SetPosition(512, 384);
        }
        
        public void SetAnchorTails()
        {
            // Anchors the tail at the collision position plus the stump offset, shifted 57 further
            // right when facing left.
            if( isFacingRight() )
                tail.SetAnchor(new Vector2(PosX, PosY) + tailStumpOffset);
            else
                tail.SetAnchor(new Vector2(PosX, PosY) + tailStumpOffset + tailStumpLeftOffset);
        }

        public bool isInvincible()
        {
            return invulframes > 0;
        }

        /// <summary>
        /// Side contacts hurt the player; vertical contacts while falling snap it out of the enemy,
        /// and landing on top bounces it with jump speed and hurts the enemy by one. Knocked-out or
        /// eaten enemies are ignored.
        /// </summary>
        private void enemyCollisionHandle(Enemy go)
        {
            float xside = 0;
            float yside = 0;

            float dx_r = this.PosX + this.SizeX - go.PosX;
            float dx_l = this.PosX - (go.PosX + go.SizeX);
            float dy_t = this.PosY - this.SizeY - go.PosY;
            float dy_b = this.PosY - (go.PosY - go.SizeY);

            if (System.Math.Abs(dx_r) < System.Math.Abs(dx_l))
                xside = dx_r;
            else
                xside = dx_l;

            if (System.Math.Abs(dy_t) < System.Math.Abs(dy_b))
                yside = dy_t;
            else
                yside = dy_b;

            if (System.Math.Abs(xside) < System.Math.Abs(yside))
            {
                // A hit costs 10 tail units and gives 60 frames of invulnerability; with one
                // segment left it also sets the dead flag.
                if (invulframes <= 0 && go.CharState != CharState.KO && go.CharState != CharState.EATEN)
                {
                    if (this.tail.Segments == 1)
                        deadness = true;
                    this.tail.Decrease(10);
                    invulframes = 60;
                }
            }
            else
            {
                if (go.CharState != CharState.KO && go.CharState != CharState.EATEN)
                {
                    if (this.VelY < 0)
                    {
                        this.PosY -= yside;
                        this.VelY = 0;
                        if (yside < 0)
                        {
                            this.VelY = getVelJump();
                            go.hurt(1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives each environment contact a depth in message.value and sorts the queue deepest
        /// first, so the largest overlaps are resolved before shallower ones they may already fix.
        /// Other message kinds keep whatever value they arrived with and are sorted along with
        /// them.
        /// </summary>
        public void SortCollision()
        {
            List<Message> m = getMessages();
            foreach (Message message in m)
            {
                if (message == null)
                    continue;

                if (message.Id == MessageID.TOUCHING_ENEMY ||
                    message.Id == MessageID.TOUCHING_SCENERY ||
                    message.Id == MessageID.TOUCHING_PROJECTILE)
                    continue;
                if (message.Id == MessageID.TOUCHING_ENVIRONMENT)
                {
                    if (message.Sender is Platform)
                        platformCheck(message);
                    else if (message.Sender is Block)
                        blockCheck(message);
                    continue;
                }
            }

            m.Sort(delegate(Message p1, Message p2) { return p2.value.CompareTo(p1.value); });
        }
        public void parseMessages()
        {
            // Cleared first so only a landing resolved in this pass keeps the player grounded.
            onPlatform = false;
            this.SortCollision();
            // Drains the sorted queue from the front, so each message is handled once, deepest
            // contact first.
            while (getMessages().Count > 0)
            {
                Message message = getMessages()[0];
                getMessages().RemoveAt(0);
                GameObject go = message.Sender;

                if (message == null)
                    continue;

                if (message.Id == MessageID.TOUCHING_ENEMY)
                {
                    this.enemyCollisionHandle((Enemy)message.Sender);
                    continue;
                }

                if (message.Id == MessageID.TOUCHING_TEXTBOX)
                {
                    this.textBoxCollisionHandle((TextBox)message.Sender);
                    continue;
                }

                //PLATFORM COLLISION
                if (message.Id == MessageID.TOUCHING_ENVIRONMENT)
                {
                    // Rechecked because resolving earlier, deeper contacts may already have moved
                    // the player clear of this one.
                    if (Physics.Intersects(this.getRelHitBox(), go.getRelHitBox()))
                    {
                        if (message.Sender is Platform)
                        {
                            this.platformCollisionHandle(message);
                        }
                        else if (message.Sender is Block)
                        {
                            blockCollisionHandle(message);
                        }
                    }
                    continue;
                }

                if (message.Id == MessageID.ENEMY_EATEN)
                {
                    tail.Increase(10);
                    continue;
                }
                    
                //ATTACK COLLISION
                if (message.Id == MessageID.TOUCHING_PROJECTILE)
                {
                    // Projectiles with collision turned off do no damage.
                    if (message.Sender.isCollisionOn())
                    {
                        if (invulframes <= 0)
                        {
                            if (this.tail.Segments == 1)
                                deadness = true;
                            this.tail.Decrease(10);
                            invulframes = 60;
                        }
                    }
                    continue;
                }
            }

            // Ending the pass ungrounded means falling unless a jump is under way.
            if (!onPlatform)
                if (this.PhysState != PhysState.JUMPING)
                    this.PhysState = PhysState.FALLING;

            // The eat box's queue is simply emptied each pass.
            eat.parseMessages();
        }


        public override void draw(SpriteBatch sb, Camera cam, GameTime gt)
        {
            int anim = 0;
            DrawFrames++;
            // The counter runs through 21 values, 0 to 20; while invincible, body and tail are
            // hidden on 16 to 20, a 5-of-21-frame blink.
            if (DrawFrames > 20)
                DrawFrames = 0;

            bool drawChar = true;
            if (isInvincible() && DrawFrames > 15)
                drawChar = false;

            // The tail is drawn first so the body covers it, and not at all once dead.
            if( drawChar && !deadness )
                tail.Draw(sb, cam);

            if (Math.Abs(VelX) < 0.001)
            {
                anim = (int)ANIMS.STANDING;
            }
            else
            {
                anim = (int)ANIMS.WALKING;
            }

            // Draw advances the eating state: EATSTART becomes EATMODE when its animation
            // finishes, and EATFINISH returns to NONE when its own does, resetting the other eat
            // animations for next time.
            if (mstate == Player.MOVESTATE.EATSTART)
            {
                // Reset so the next close plays from its start.
                animations[(int)ANIMS.EATFINISH].Reset();
                anim = (int)ANIMS.EATSTART;
                if (animations[anim].isDone())
                {
                    mstate = Player.MOVESTATE.EATMODE;
                    mouthOpen = MOUTHOPENLENGTH;
                }
            }
            else if (mstate == Player.MOVESTATE.EATMODE)
            {
                if (Math.Abs(VelX) < 0.001)
                {
                    anim = (int)ANIMS.EATSTART;
                }
                else
                {
                    anim = (int)ANIMS.EATWALK;
                }
            }
            else if (mstate == Player.MOVESTATE.EATFINISH)
            {
                anim = (int)ANIMS.EATFINISH;
                if (animations[anim].isDone())
                {
                    animations[(int)ANIMS.EATSTART].Reset();
                    animations[(int)ANIMS.EATWALK].Reset();
                    mstate = Player.MOVESTATE.NONE;
                }
            }

            // A dead player is drawn semi-transparent regardless of the blink.
            if (deadness)
                animations[anim].Draw(sb, isFacingRight(), cam.GetCamTranslation(this.getDrawX(), this.getDrawY(),
                    this.getDrawWidth(), this.getDrawHeight()), new Color(255, 255, 255, 100));
            else if (drawChar)
                animations[anim].Draw(sb, isFacingRight(), cam.GetCamTranslation(this.getDrawX(), this.getDrawY(),
                    this.getDrawWidth(), this.getDrawHeight()));
            // The animation advances after drawing, so isDone in the next draw reflects this
            // frame's step.
            animations[anim].Update(gt);
        }
    }
}
