using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace ObsaRa
{
    internal static class Program
    {
        /// <summary>
        /// Static method that will execute the class specified
        /// </summary>
        public static void Run<T>() where T : Game, new()
        {
            try
            {
                // Disposed only when Run returns: MonoGame DesktopGL deletes a disposed game's GL
                // context in the next game's loop, after SDL has restarted, and crashes there.
                T game = new T();
                game.Run();
                game.Dispose();
            }
            catch (Exception ex)
            {
                using (var game = new ExceptionGame(ex))
                    game.Run();
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Game1 game = args.Length > 0 ? new Game1(args[0]) : new Game1())
            {
                game.Run();
            }
        }
    }
}
