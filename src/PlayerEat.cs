/*
 * Keeps an invisible 150 by 140 object beside the player: update puts its left edge 55 units right
 * of the player's collision position when facing right, or its right edge there when facing left,
 * and its top 20 units lower. It draws nothing and its messages are discarded each pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace tailcat
{
    public class PlayerEat : GameObject
    {
        Player cat;
        static int back = 55;
        public PlayerEat(Player p)
            : base((int)p.PosX + back, (int)p.PosY - 20, 150, 140, "Eating", null)
        {
            cat = p;
            setVisible(false);
        }
        
        public override void draw(SpriteBatch sb, Camera camera, GameTime gt) { }
        public override void loadSprites(ImageStore store) { }

        public override void update(GameTime gt)
        {
            if( cat.isFacingRight() )
                PosX = cat.PosX + back;
            else
                PosX = cat.PosX + back - SizeX;
            PosY = cat.PosY - 20;
        }

        public void parseMessages()
        {
            getMessages().Clear();
        }
    }
}
