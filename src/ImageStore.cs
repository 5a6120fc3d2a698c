/*
 * Loads and caches the game's textures through a ContentManager and builds Animation objects from
 * them. The constructor reads an index file that lists each animation's frames, in order, into a
 * jagged array indexed by animID. Static images are loaded on demand and cached by file name.
 * getAnimation supplies the frame count, looping and rate for each id, and each Animation fetches
 * its frames from the store through getTextures on every draw while advancing its own frame by
 * elapsed game time.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace tailcat
{

    public class ImageStore
    {
        /// <summary>
        /// One frame array per animation, in file order. getTextures indexes it with (int)animID,
        /// so the file's blocks must follow the enum's order.
        /// </summary>
        private Texture2D[][] animations;
        /// <summary>
        /// Parallel to imgMapping: the texture at index i was loaded from the name at index i.
        /// </summary>
        private List<Texture2D> staticImages;
        private List<String> imgMapping; //Lists the static image files in order, needed for loading
        private ContentManager content;
        /// <summary>
        /// Next free slot in animations, advanced by each LoadAnimImages call.
        /// </summary>
        private int animationsLoaded;

        public ImageStore(ContentManager contentManager)
        {
            content = contentManager;
            imgMapping = new List<String>();
            staticImages = new List<Texture2D>();

            // The path is relative to the process working directory; a missing file makes the
            // FileStream constructor throw.
            FileStream fs = new FileStream("gameimages.txt", FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);

            // The first line gives the number of animation blocks; a block beyond this count
            // throws IndexOutOfRangeException in LoadAnimImages.
            int numAnimations = int.Parse(sr.ReadLine());
            animations = new Texture2D[numAnimations][];
            String image;

            /*Read in all the animation images*/
            while ((image = sr.ReadLine()) != null)
            {
                // A header starting with # ends in one digit that gives the frame count, so a
                // block holds at most 9 frames. For example, a header ending in 4 makes
                // LoadAnimImages read the next four lines as asset names. Lines outside a block
                // without # are skipped.
                if (image.StartsWith("#"))
                    LoadAnimImages(sr, Convert.ToInt32(image[(image.Length - 1)] + ""));
            }

            sr.Close();
            fs.Close();
        }

        /// <summary>
        /// Consumes exactly amount lines from the reader, so the outer loop resumes at the line
        /// after the block.
        /// </summary>
        public void LoadAnimImages(StreamReader sr, int amount)
        {
            animations[animationsLoaded] = new Texture2D[amount];
            for (int i = 0; i < amount; i++)
                animations[animationsLoaded][i] = content.Load<Texture2D>(sr.ReadLine());
            animationsLoaded++;
        }

        /// <summary>
        /// Searches the cache linearly by exact name. A miss loads the asset and appends it to both
        /// lists, so each name is loaded only once through this store.
        /// </summary>
        public Texture2D LoadStaticImage(String filename)
        {
            for (int i = 0; i < imgMapping.Count; i++)
            {
                if (imgMapping[i].Equals(filename))
                {
                    return staticImages[i];
                }
            }
            Texture2D img = content.Load<Texture2D>(filename);
            imgMapping.Add(filename);
            staticImages.Add(img);
            return img;
        }

        /// <summary>
        /// Same lookup and load as LoadStaticImage.
        /// </summary>
        public Texture2D getStaticImage(String filename)
        {
            for (int i = 0; i < imgMapping.Count; i++)
            {
                if (imgMapping[i].Equals(filename))
                {
                    return staticImages[i];
                }
            }
            Texture2D img = content.Load<Texture2D>(filename);
            imgMapping.Add(filename);
            staticImages.Add(img);
            return img;
        }

        /* Helper function to load images into animations */
        public Animation getAnimation(animID id)
        {
            // Ids without a case get zero frames, no looping and 1 frame per second.
            int maxframes = 0, fps = 1;
            bool loop = false;

            switch(id)
            {
                case animID.TAILCAT_STAND:
                    maxframes = 1;
                    loop = false;
                    break;
                case animID.TAILCAT_WALK:
                    maxframes = 4;
                    loop = true;
                    fps = 10;
                    break;
                case animID.TAILCAT_EATSTART:
                    maxframes = 4;
                    loop = false;
                    fps = 30;
                    break;
                case animID.TAILCAT_EATWALK:
                    maxframes = 4;
                    loop = true;
                    fps = 20;
                    break;
                case animID.TAILCAT_EATEND:
                    maxframes = 4;
                    loop = false;
                    fps = 30;
                    break;
                case animID.MONSTER_STANDING:
                    maxframes = 1;
                    loop = false;
                    break;
                case animID.MONSTER_WALKING:
                    loop = true;
                    fps = 10;
                    maxframes = 4;
                    break;
                case animID.MURNNY_STANDING:
                    loop = true;
                    fps = 10;
                    maxframes = 7;
                    break;
                case animID.BUBBLE_FISH_SWIMMING:
                    loop = true;
                    fps = 10;
                    maxframes = 2;
                    break;
                case animID.SAD_FISH_SWIMMING:
                    loop = true;
                    fps = 10;
                    maxframes = 4;
                    break;
                case animID.BAYGULL_FLYING:
                    loop = true;
                    fps = 10;
                    maxframes = 4;
                    break;
                case animID.BLANK:
                    loop = true;
                    fps = 10;
                    maxframes = 8;
                    break;
                case animID.BLUEBANK:
                    loop = true;
                    fps = 10;
                    maxframes = 3;
                    break;
                case animID.ESKIMYU_STAND:
                    maxframes = 1;
                    loop = false;
                    break;
                case animID.ESKIMYU_WALK:
                    loop = true;
                    fps = 10;
                    maxframes = 2;
                    break;
                case animID.ESKIMYU_KO:
                    maxframes = 1;
                    loop = false;
                    break;
                case animID.PENGI_STAND:
                    maxframes = 1;
                    loop = false;
                    break;
                case animID.PENGI_SHOOT:
                    loop = true;
                    fps = 10;
                    maxframes = 2;
                    break;
                case animID.PENGI_WALK:
                    loop = true;
                    fps = 10;
                    maxframes = 3;
                    break;
                case animID.PENGI_KO:
                    maxframes = 1;
                    loop = false;
                    break;
                case animID.QUOING:
                    loop = true;
                    fps = 10;
                    maxframes = 8;
                    break;
                case animID.TUNA:
                    loop = true;
                    fps = 10;
                    maxframes = 4;
                    break;
                case animID.TIC_TACK:
                    loop = true;
                    fps = 10;
                    maxframes = 4;
                    break;
                case animID.PLANANA:
                    loop = true;
                    fps = 10;
                    maxframes = 1;
                    break;
                case animID.PLAPPLE:
                    loop = true;
                    fps = 10;
                    maxframes = 1;
                    break;
                case animID.PLEACH:
                    loop = true;
                    fps = 10;
                    maxframes = 1;
                    break;
                case animID.PLUEBERRY:
                    loop = true;
                    fps = 10;
                    maxframes = 1;
                    break;
            }
            // The Animation keeps this store and the id rather than the textures, so it reads its
            // frames from getTextures on each draw.
            return new Animation(maxframes, loop, id, fps, this);
        }

        public Texture2D[] getTextures(animID id)
        {
            // Returns the stored array itself, not a copy.
            return animations[(int)id];
        }

    }

    // Structure to hold texture information imported from a sprite sheet file

    public struct ObjectInfo {
        public String name;
        public String src;
        public String type;
        public String subtype;

        public int imgwidth;
        public int imgheight;

        public int height;
        public int width;

        public int collX;
        public int collY;

        public Texture2D tex;
    }

    /// <summary>
    /// Tracks the current frame of one animation by elapsed time and draws it with the textures
    /// held in the ImageStore.
    /// </summary>
    public class Animation
    {
        private int currentFrame;
        private int maxFrames;
        private int framesPerSecond;
        private String name;

        /* Number of milliseconds since the last frame change */
        private int milliseconds; 
        private animID id;
        private bool isLooping;
        private ImageStore imgstore;

        public Animation(int max, bool loops, animID an, int fps, ImageStore imgs)
        {
            currentFrame = 0;
            this.maxFrames = max;
            this.framesPerSecond = fps;
            this.isLooping = loops;
            this.milliseconds = 0;
            this.id = an;
            this.imgstore = imgs;
        }

        public void SetFramerate(int fps)
        {
            framesPerSecond = fps;
        }

        public void Update(GameTime gameTime)
        {
            // The threshold uses integer division, so 10 fps gives 100 ms and 30 fps gives 33. The
            // update that crosses the threshold only advances and resets, without adding its own
            // time. At 16 ms per update, a 10 fps animation reaches 16, 32 … 112 over seven
            // updates and steps on the eighth, about every 128 ms.
            if (this.milliseconds >= (1000 / framesPerSecond))
            {
                milliseconds = 0;
                if (this.isLooping)
                {
                    // A looping animation wraps to frame 0 after its last frame; a non-looping one
                    // stays on its last frame.
                    currentFrame = (currentFrame + 1) % maxFrames;
                }
                else if(currentFrame < maxFrames - 1)
                     currentFrame++;
            }
            else
            {
                milliseconds += gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        /// <summary>
        /// True only for a non-looping animation on its last frame. Reset sets the frame back to 0
        /// but leaves the timer as it is.
        /// </summary>
        public Boolean isDone()
        {
            return !isLooping && currentFrame == maxFrames - 1;
        }

        public void Reset()
        {
            currentFrame = 0;
        }

        public void Draw(SpriteBatch sb, bool facingRight, bool koed, Rectangle rect)
        {
            Texture2D[] frames = imgstore.getTextures(id);
            // The KO flag takes priority, so the frame is flipped vertically whatever the facing.
            if (koed) {
                sb.Draw(frames[currentFrame], rect, null, Color.White, 0, new Vector2(0, 0), SpriteEffects.FlipVertically, 0);
            }
            else if (facingRight)
                sb.Draw(frames[currentFrame], rect, Color.White);
            else if (!facingRight)
                sb.Draw(frames[currentFrame], rect, null, Color.White, 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0);
        }

        public void Draw(SpriteBatch sb, bool facingRight, Rectangle rect)
        {
            Draw(sb, facingRight, false, rect);
        }

        /// <summary>
        /// Tinted variant, without the KO flip.
        /// </summary>
        public void Draw(SpriteBatch sb, bool facingRight, Rectangle rect, Color color)
        {
            Texture2D[] frames = imgstore.getTextures(id);
            if (facingRight)
                sb.Draw(frames[currentFrame], rect, color);
            else if (!facingRight)
                sb.Draw(frames[currentFrame], rect, null, color, 0, new Vector2(0, 0), SpriteEffects.FlipHorizontally, 0);
        }
    }
}
