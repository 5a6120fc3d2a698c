using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using tailcat;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tailcat.Tests
{
    /// <summary>
    /// Runs the one GameTailCat of the test run in its window and plays it: keys go in through
    /// MonoGame's own keyboard state, frames through the game's own Update and Draw.
    /// </summary>
    static class Play
    {
        /// <summary>
        /// Reaches the game's private and protected members. Update and Draw are protected on
        /// MonoGame's Game.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        static GameTailCat game;

        public static GameTailCat Game
        {
            get
            {
                // One game serves the whole run, which is why test parallelization is disabled.
                if (game == null)
                {
                    game = new GameTailCat();
                    // Running one frame on creation gives tests a started game, with its state and
                    // fields set, on first access.
                    game.RunOneFrame();
                }
                return game;
            }
        }

        /// <summary>Closes the game and starts a new one, as a new start of the program.</summary>
        public static GameTailCat Restart()
        {
            // Disposes the old game first, so the next access to Game builds a new one.
            if (game != null) game.Dispose();
            game = null;
            return Game;
        }

        public static void Keys(params Keys[] keys)
        {
            // MonoGame's non-public Keyboard.SetKeys replaces the held keys. Keys() with no
            // arguments releases them all.
            typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new List<Keys>(keys) });
        }

        /// <summary>One logic tick of the game: two 20 ms updates (it acts every 17 ms), then a draw.</summary>
        public static void Frames(int count = 1)
        {
            // Tests rely on this rate: a walking cat moves 2 × Speed per tick, so 10 ticks move it
            // 20 × Speed.
            GameTime gt = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(20));
            for (int i = 0; i < count; i++)
            {
                Call("Update", gt);
                Call("Update", gt);
                // The draw runs every tick, so back-buffer reads reflect the latest state.
                Call("Draw", gt);
            }
        }

        /// <summary>Holds the keys for one tick, then lets go of them for one.</summary>
        public static void Press(params Keys[] keys)
        {
            Keys(keys);
            // The release tick puts a gap between presses, so repeated presses of one key, such as
            // the Downs in StartLevel, are separate.
            Frames();
            Keys();
            Frames();
        }

        public static void Call(string method, params object[] args)
        {
            typeof(GameTailCat).GetMethod(method, Any).Invoke(Game, args);
        }

        public static T Get<T>(object owner, string field)
        {
            return (T)Field(owner, field).GetValue(owner);
        }

        public static void Set(object owner, string field, object value)
        {
            Field(owner, field).SetValue(owner, value);
        }

        static FieldInfo Field(object owner, string field)
        {
            // GetField does not return private fields declared on base classes, so each base type
            // is searched in turn.
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Any);
                if (f != null) return f;
            }
            // A renamed field fails loudly here instead of reading as null.
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        /// <summary>
        /// The enum is read as an object and compared by name, so tests need no reference to its
        /// type.
        /// </summary>
        public static string State { get { return Get<object>(Game, "gamestate").ToString(); } }
        public static Level Level { get { return Get<Level>(Game, "level"); } }
        public static Camera Camera { get { return Get<Camera>(Game, "camera"); } }
        public static Player Cat { get { return Game.cat; } }

        public const int GroundTop = 100;

        /// <summary>Puts the cat at x on the ground of the shipped levels, facing right, with the camera on it.</summary>
        public static void PutCat(float x)
        {
            Cat.PosX = x;
            Cat.PosY = GroundTop + Cat.SizeY;
            Cat.setFacingRight(true);
            // Cleared so an earlier hit's invulnerability does not carry into the next check.
            Set(Cat, "invulframes", 0);
            Camera.SetInitialPos(Cat);
            // Two ticks let collision and the camera take the new position.
            Frames(2);
        }

        /// <summary>From wherever the game is, back to the title, then into the level with that id.</summary>
        public static void StartLevel(int id)
        {
            // The enum's TITLE value is taken from the runtime type of `gamestate`, and Start is
            // selected, so the Space press below always enters level select.
            Set(Game, "gamestate", Get<object>(Game, "gamestate").GetType().GetField("TITLE").GetValue(null));
            Set(Game, "start", true);
            // Releases keys left held by a test before the first press.
            Keys();
            Frames();
            Press(Microsoft.Xna.Framework.Input.Keys.Space);
            for (int i = 0; i < id; i++) Press(Microsoft.Xna.Framework.Input.Keys.Down);
            Press(Microsoft.Xna.Framework.Input.Keys.Space);
        }

        public static T Find<T>(IEnumerable<GameObject> list, Func<T, bool> match = null) where T : GameObject
        {
            foreach (GameObject go in list)
                if (go is T && (match == null || match((T)go))) return (T)go;
            // Returns the first match in list order, or null if none matches.
            return null;
        }
    }
}
