/*
 * Defines the enemy state enums and the Enemy entity, which moves, animates, can be knocked out
 * and can be eaten by the player. parseMessages copies incoming messages for the AI and then
 * applies tail hits, suck range and collisions. update applies the explosion push, gravity and
 * velocity, runs every attached AI against the player and, once the enemy is knocked out, drives
 * the eat sequence in handleKo. The static locked field is shared by all enemies, so only one
 * knocked-out enemy at a time is pulled toward the player. draw chooses the animation from the
 * resulting state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace tailcat {
    /// <summary>
    /// ALIVE enemies act normally. KO enemies stop moving sideways and can be eaten. EATEN enemies
    /// are no longer drawn, and isDead returns true for them.
    /// </summary>
    public enum CharState { ALIVE, KO, EATEN }
    /// <summary>
    /// END only counts the states before it and sizes the animation array; it is not a drawable
    /// state.
    /// </summary>
    public enum AnimState { MOVING, STANDING, SUCKING, KO, END }
    
    /// <summary>
    /// Only FALLING and JUMPING are read or set in this file; parseMessages switches to FALLING
    /// when no platform was touched and the enemy is not jumping.
    /// </summary>
    public enum PhysState { FALLING, GROUND, JUMPING, FLYING }

    public enum EnemyType { MONSTER, MURNNY, BUBBLE_FISH, SAD_FISH, BAYGULL, BLANKY, BLUEBLANK, ESKIMYU, PENGI, QOING, TICTAC, TUNA }

    public class Enemy : GameEntity {
        /// <summary>
        /// Starting horizontal speed, added to PosX on every update while the enemy is not knocked
        /// out.
        /// </summary>
        public const float DEFAULT_VEL = 3.0f;
        private CharState m_charState;
        private Player m_player;
        /// <summary>
        /// Filled by loadSprites; each behaviour is updated once per update call with the player.
        /// </summary>
        private List<AI> m_ai;
        /// <summary>
        /// Snapshot of one batch of messages, taken before parseMessages empties the list and
        /// exposed through AiMessages.
        /// </summary>
        private Queue<Message> m_aiMessages;
        private EnemyType m_type;
        /// <summary>
        /// Indexed by (int)AnimState. Slots stay null until loadSprites runs, and doAnimation skips
        /// null slots.
        /// </summary>
        private Animation[] animations;
        /// <summary>
        /// Non-null while this enemy is being pulled toward the player; it also selects the sucking
        /// animation in draw.
        /// </summary>
        private MovePath m_eatPath;
        private Camera camera;
        /// <summary>
        /// Shared by all enemies: the one knocked-out enemy currently allowed to be eaten, or null.
        /// It is taken in handleKo and released when the holder leaves suck range or is eaten.
        /// </summary>
        private static Enemy locked;
        /// <summary>
        /// Reset to false by parseMessages and set true by an IN_SUCK_RANGE message, so it reflects
        /// only the latest batch of messages.
        /// </summary>
        private Boolean inSuckRange;

        public Enemy(EnemyType type, Player player, Int32 startX, Int32 startY, Int32 sizeX, Int32 sizeY, String name, String fileName) : base(startX, startY, sizeX, sizeY, name, fileName) {
            this.m_type = type;
            this.m_charState = CharState.ALIVE;
            this.m_player = player;
            this.animations = new Animation[(int)AnimState.END];
            this.VelX = DEFAULT_VEL;
            this.m_ai = new List<AI>();
            // Creating any enemy clears the shared lock, whichever enemy held it.
            locked = null;
        }

        /// <summary>
        /// Attaches AI behaviours and picks the four state animations for each enemy type; most
        /// types reuse one animation for every state. Behaviours are appended, so each further call
        /// adds another set.
        /// </summary>
        public override void loadSprites(ImageStore store) {
            Animation standingAnim = null, movingAnim = null, koAnim = null, suckingAnim = null;
            switch (m_type){
                case EnemyType.MONSTER:
                    AI.Add(new Walker(this));
                    this.setFacingRight(false);
                    standingAnim = suckingAnim = store.getAnimation(animID.MONSTER_STANDING);
                    movingAnim = koAnim = store.getAnimation(animID.MONSTER_WALKING);
                    break;
                case EnemyType.BAYGULL: {
                        AI.Add(new AirSwooper(this));
                        this.setFacingRight(false);
                        suckingAnim = koAnim = movingAnim = standingAnim = store.getAnimation(animID.BAYGULL_FLYING);
                        break;
                    }
                case EnemyType.BLANKY:
                    AI.Add(new Walker(this));
                    AI.Add(new Jumper(this));
                    suckingAnim = koAnim = movingAnim = standingAnim = store.getAnimation(animID.BLANK);
                    break;
                case EnemyType.BLUEBLANK:
                    AI.Add(new Walker(this));
                    suckingAnim = koAnim = movingAnim = standingAnim = store.getAnimation(animID.BLUEBANK);
                    break;
                case EnemyType.BUBBLE_FISH:
                    // Swimming and floating types turn gravity off, which in update also stops
                    // VelY from being added to PosY.
                    this.setGravityOn(false);
                    AI.Add(new Walker(this));
                    AI.Add(new Jumper(this));
                    suckingAnim = koAnim = movingAnim = standingAnim = store.getAnimation(animID.BUBBLE_FISH_SWIMMING);
                    break;
                case EnemyType.ESKIMYU:
                    AI.Add(new Walker(this));                
                    standingAnim = store.getAnimation(animID.ESKIMYU_STAND);
                    movingAnim = store.getAnimation(animID.ESKIMYU_WALK);
                    suckingAnim = koAnim = store.getAnimation(animID.ESKIMYU_KO);
                    break;
                case EnemyType.MURNNY:
                    AI.Add(new Walker(this));
                    AI.Add(new Jumper(this));
                    suckingAnim = koAnim = movingAnim = standingAnim = store.getAnimation(animID.MURNNY_STANDING);
                    break;
                case EnemyType.PENGI:
                    this.setFacingRight(false);
                    AI.Add(new Walker(this));
                    AI.Add(new Shooter(this));
                    standingAnim = store.getAnimation(animID.PENGI_STAND);
                    movingAnim = store.getAnimation(animID.PENGI_WALK);
                    suckingAnim = koAnim = store.getAnimation(animID.PENGI_KO);
                    break;
                case EnemyType.QOING:
                    AI.Add(new Jumper(this));
                    suckingAnim = koAnim = movingAnim = standingAnim = store.getAnimation(animID.QUOING);
                    break;
                case EnemyType.SAD_FISH:
                    this.setGravityOn(false);
                    AI.Add(new Jumper(this));
                    AI.Add(new Walker(this));
                    suckingAnim = koAnim = movingAnim = standingAnim = store.getAnimation(animID.SAD_FISH_SWIMMING);
                    break;
                case EnemyType.TICTAC:
                    this.setGravityOn(false);
                    AI.Add(new Walker(this));
                    suckingAnim = koAnim = movingAnim = standingAnim = store.getAnimation(animID.TIC_TACK);
                    break;
                case EnemyType.TUNA:
                    AI.Add(new Walker(this));
                    suckingAnim = koAnim = movingAnim = standingAnim = store.getAnimation(animID.TUNA);
                    break;

            }
            this.addAnimations(standingAnim, movingAnim, koAnim, suckingAnim);
        }
        
        /// <summary>
        /// Reads inSuckRange and onPlatform as left by the most recent parseMessages call.
        /// </summary>
        public override void update(GameTime gt) {
            //check to see if enemy still has momentum from an explosion
            if (frameForce != Vector2.Zero)
            {
                // Example: a push of 8 on X moves the enemy 8, 4, 2, 1, 0.5, 0.25 and 0.125 over
                // seven updates, about 15.9 in total. The remaining 0.0625 is then below 0.1 and
                // snaps to zero.
                PosX += frameForce.X;
                PosY += frameForce.Y;

                //slowly bring frame force to 0
                frameForce.X /= 2;
                frameForce.Y /= 2;

                //last bits of frame force bring to 0
                if (Math.Abs(frameForce.X) < .1f)
                {
                    frameForce.X = 0;
                }
                if (Math.Abs(frameForce.Y) < .1f)
                {
                    frameForce.Y = 0;
                }
            }

            // Releases the shared lock as soon as the holder is out of suck range, even when it is
            // not knocked out.
            if(!inSuckRange)
            {
                if(locked == this)
                {
                    locked = null;
                }
            }
            // Gravity lowers VelY, and adding VelY to PosY then moves the enemy down, so in this
            // coordinate use a smaller PosY is lower.
            if (!onPlatform && this.isGravityOn())
            {
                VelY -= this.getGravity();
            }
            // Knocked-out enemies keep falling but no longer move sideways.
            if (this.CharState != CharState.KO)
            {
                PosX += VelX;
            }
            if (this.isGravityOn())
            {
                PosY += VelY;
            }

            // AI runs after this update's movement, so any velocity it sets takes effect on the
            // next update.
            foreach(AI ai in m_ai)
            {
                ai.update(m_player);
           }

            if (this.m_charState == CharState.KO)
            {
                handleKo(gt);
            }
        }

        /// <summary>
        /// Takes the shared lock when this enemy is in range and no other enemy holds it. Only
        /// while this enemy holds the lock and the player is in EATMODE does it create a MovePath
        /// and advance it one step per call. When the path reports done, the enemy becomes EATEN,
        /// the player switches to EATFINISH, the lock is released and ENEMY_EATEN is sent to the
        /// player. Leaving EATMODE pauses the path but keeps it.
        /// </summary>
        public void handleKo(GameTime gt)
        {
            if(!inSuckRange) {
                if(locked == this)
                {
                    locked = null;
                }
            } else if(inSuckRange)
            {
                if(locked == null)
                {
                    locked = this;
                }
            }

            if(locked == this)
            {
                if(m_eatPath != null || inSuckRange)
                {
                    if (m_player.getMState() == Player.MOVESTATE.EATMODE)
                    {
                        if (m_eatPath == null)
                        {
                            m_eatPath = new MovePath(m_player, this);
                        }
                        if (m_eatPath.isDone())
                        {
                            m_charState = CharState.EATEN;
                            m_player.setMState(Player.MOVESTATE.EATFINISH);
                            m_eatPath = null;
                            locked = null;
                            Message.sendMessage(MessageID.ENEMY_EATEN, null, this, m_player);
                        }
                        else
                        {
                            m_eatPath.update();
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// The order of checks sets priority: an eaten or hidden enemy draws nothing, then KO, then
        /// sucking while an eat path exists, then standing when VelX is zero, else moving. Because
        /// KO comes first, a knocked-out enemy being pulled still shows its KO animation, flipped
        /// vertically by Animation.Draw.
        /// </summary>
        public override void draw(SpriteBatch sb, Camera cam, GameTime gt) {
            if (this.camera == null)
                camera = cam;

            if (m_charState == CharState.EATEN || !this.isVisible())
                return;
            else if (m_charState == CharState.KO)
                doAnimation(sb, gt, cam, AnimState.KO, true);
            else if (m_eatPath != null)
                doAnimation(sb, gt, cam, AnimState.SUCKING, true);
            else if (VelX == 0)
                doAnimation(sb, gt, cam, AnimState.STANDING, true);
            else
                doAnimation(sb, gt, cam, AnimState.MOVING, true);
        }

        public Boolean isDead()
        {
            return m_charState == CharState.EATEN;
        }

        /// <summary>
        /// Hit points never go below zero. With 2 hits left, hurt(3) gives -1, which is clamped to
        /// 0 and knocks the enemy out, and further hits keep it at KO.
        /// </summary>
        public void hurt(int numhits) {
            this.hits -= numhits;
            if (this.hits <= 0) {
                hits = 0;
                m_charState = CharState.KO;
            }
        }

        /// <summary>
        /// Same as hurt(int), but it also replaces any remaining push with force, which update then
        /// applies and halves on each update.
        /// </summary>
        public void hurt(int numhits, Vector2 force) {
            this.hits -= numhits;
            frameForce = force;
            if (this.hits <= 0) {
                hits = 0;
                m_charState = CharState.KO;
            }
        }

        public void addAnimation(AnimState animState, Animation animation) {
            this.animations[(int)animState] = animation;
        }

        public void addAnimations(Animation standing, Animation moving, Animation ko, Animation sucking) {
            this.addAnimation(AnimState.STANDING, standing);
            this.addAnimation(AnimState.MOVING, moving);
            this.addAnimation(AnimState.KO, ko);
            this.addAnimation(AnimState.SUCKING, sucking);
        }

        /// <summary>
        /// Passes the KO flag so knocked-out enemies are drawn flipped vertically. A null slot
        /// draws nothing, and update false draws the current frame without advancing it.
        /// </summary>
        public void doAnimation(SpriteBatch sb, GameTime gt, Camera cam, AnimState id, Boolean update) {
            if (this.animations[(int) id] != null) {
                animations[(int)id].Draw(sb, this.isFacingRight(), this.m_charState == CharState.KO, cam.GetCamTranslation(this));
                if (update)
                    animations[(int)id].Update(gt);
            }
        }

        public void parseMessages() {
            onPlatform = false;
            // The copy is made before the loop empties the shared list, so the AI can still see
            // this batch.
            m_aiMessages = new Queue<Message>(getMessages());
            inSuckRange = false;
            while (getMessages().Count > 0) {
                Message m = getMessages()[0];
                getMessages().RemoveAt(0);
                GameObject sender = m.Sender;
                if (m != null) {
                    switch (m.Id) {
                        // Data holds a bool and only true counts as a whip. The sender is cast to
                        // Player to read its tail's whip force, so it must be a Player.
                        case MessageID.TOUCHING_TAIL:
                            if ((Boolean) m.Data) {
                                Player p = (Player) sender;
                                this.hurt(1, p.tail.whipForce);
                            }
                            break;
                        case MessageID.IN_SUCK_RANGE:
                            inSuckRange = true;
                            break;
                        case MessageID.TOUCHING_ENVIRONMENT:
                            // Only Platform and Block senders are handled, and only while
                            // collision is on; other environment senders are ignored.
                            if (sender is Platform) {
                                if (this.isCollisionOn()) {
                                    this.platformCollisionHandle(m);
                                }
                            } else if (sender is Block) {
                               if(this.isCollisionOn()) { 
                                    this.blockCollisionHandle(m);
                               }
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
            // With no platform contact in this batch and no jump in progress, the enemy is put
            // into FALLING.
            if (!onPlatform && this.PhysState != PhysState.JUMPING && this.isCollisionOn())
                    this.PhysState = PhysState.FALLING;

            oldx = PosX;
            oldy = PosY;
        }

        public CharState CharState {
            get {
                return m_charState;
            }

            set {
                this.m_charState = value;
            }
        }

        public Boolean OnPlatform {
            get {
                return onPlatform;
            }

            set {
                onPlatform = value;
            }
        }

        /// <summary>
        /// Null until the first parseMessages call.
        /// </summary>
        public Queue<Message> AiMessages {
            get {
                return m_aiMessages;
            }
        }

        public List<AI> AI {
            get {
                return m_ai;
            }

            set {
                this.m_ai = value;
            }
        }

       public EnemyType Type {
            get {
                return m_type;
            }
        }
    }
}
