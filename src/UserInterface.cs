/*
 * Provides a user-interface draw hook taking the sprite batch and player; its Draw method draws
 * nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace tailcat
{
    class UserInterface
    {
        public void Draw(SpriteBatch sb, Player player)
        {
        }
    }
}
