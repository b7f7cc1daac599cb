using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ObsaRa;

namespace ObsaRa.Tests
{
    /// <summary>
    /// Runs Game1 as Program.Main does, with a virtual SDL game controller. The test's script runs
    /// on its own thread in lockstep with the game: each Frames(n) lets n frames update and draw.
    /// </summary>
    public class GameDriver : DrawableGameComponent
    {
        public enum Button { A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LeftShoulder = 9, RightShoulder = 10, DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14 }
        public enum Axis { LeftX = 0, LeftY = 1, RightX = 2, RightY = 3, LeftTrigger = 4, RightTrigger = 5 }

        private const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] private static extern int SDL_JoystickAttachVirtual(int iType, int iAxes, int iButtons, int iHats);
        [DllImport(SDL)] private static extern int SDL_JoystickDetachVirtual(int iDeviceIndex);
        [DllImport(SDL)] private static extern IntPtr SDL_JoystickOpen(int iDeviceIndex);
        [DllImport(SDL)] private static extern int SDL_JoystickSetVirtualButton(IntPtr xJoystick, int iButton, byte uValue);
        [DllImport(SDL)] private static extern int SDL_JoystickSetVirtualAxis(IntPtr xJoystick, int iAxis, short iValue);

        private static System.Collections.Generic.List<Game1> s_axFinishedGames = new System.Collections.Generic.List<Game1>();

        public Game1 m_xGame;
        private Action<GameDriver> m_xScript;
        private Thread m_xThread;
        private Exception m_xFailure;
        private SemaphoreSlim m_xGo = new SemaphoreSlim(0);
        private SemaphoreSlim m_xFrameDone = new SemaphoreSlim(0);
        private volatile bool m_bScriptDone;
        private volatile bool m_bGameEnded;
        private bool m_bCapture;
        private int m_iDeviceIndex;
        private IntPtr m_xJoystick;

        public Color[] m_axScreen;

        private GameDriver(Game1 xGame, Action<GameDriver> xScript) : base(xGame)
        {
            m_xGame = xGame;
            m_xScript = xScript;
        }

        /// <summary>
        /// Saves land in a folder of the test's own, so each run starts without progress unless
        /// the test writes one.
        /// </summary>
        public static string SaveFolder
        {
            get { return Path.Combine(Path.GetTempPath(), "ObsaRaTests", "Exhaust"); }
        }

        public static void ClearSaves()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "ObsaRaTests"));
            if (Directory.Exists(SaveFolder))
            {
                Directory.Delete(SaveFolder, true);
            }
        }

        /// <summary>
        /// Starts the game in the given state (null: the main menu, as with no argument) and runs
        /// the script; returns when the game has ended, throwing what the script threw.
        /// </summary>
        public static void Play(string sStartState, Action<GameDriver> xScript, Action<Game1> xBeforeRun = null)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "ObsaRaTests"));
            Game1 xGame = sStartState == null ? new Game1() : new Game1(sStartState);
            GameDriver xDriver = new GameDriver(xGame, xScript);
            xDriver.m_iDeviceIndex = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            xDriver.m_xJoystick = SDL_JoystickOpen(xDriver.m_iDeviceIndex);
            xGame.Components.Add(xDriver);
            if (xBeforeRun != null)
            {
                xBeforeRun(xGame);
            }
            try
            {
                xGame.Run();
            }
            finally
            {
                xDriver.m_bGameEnded = true;
                xDriver.m_xFrameDone.Release();
                if (xDriver.m_xThread != null)
                {
                    xDriver.m_xThread.Join(10000);
                }
                SDL_JoystickDetachVirtual(xDriver.m_iDeviceIndex);
                // MonoGame's sound and GL contexts can't be stopped and started again in one
                // process, so a finished game is kept, undisposed, till the process ends.
                s_axFinishedGames.Add(xGame);
            }
            if (xDriver.m_xFailure != null)
            {
                throw new Exception("Script failed: " + xDriver.m_xFailure.Message, xDriver.m_xFailure);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (m_bCapture)
            {
                PresentationParameters xParameters = GraphicsDevice.PresentationParameters;
                m_axScreen = new Color[xParameters.BackBufferWidth * xParameters.BackBufferHeight];
                GraphicsDevice.GetBackBufferData(m_axScreen);
                m_bCapture = false;
            }
            if (m_xThread == null)
            {
                m_xThread = new Thread(RunScript);
                m_xThread.Start();
            }
            else
            {
                m_xFrameDone.Release();
            }
            if (!m_xGo.Wait(TimeSpan.FromMinutes(3)) || m_bScriptDone)
            {
                Game.Exit();
            }
        }

        private void RunScript()
        {
            try
            {
                m_xScript(this);
            }
            catch (Exception xException)
            {
                m_xFailure = xException;
            }
            m_bScriptDone = true;
            m_xGo.Release();
        }

        /// <summary>
        /// Lets the game run n frames; false when the game ended first.
        /// </summary>
        public bool Frames(int iFrames)
        {
            for (int i = 0; i < iFrames; i++)
            {
                if (m_bGameEnded)
                {
                    return false;
                }
                m_xGo.Release();
                m_xFrameDone.Wait();
            }
            return !m_bGameEnded;
        }

        public void Hold(Button eButton, bool bDown)
        {
            SDL_JoystickSetVirtualButton(m_xJoystick, (int)eButton, (byte)(bDown ? 1 : 0));
        }

        /// <summary>
        /// Presses and releases, a few frames each, so the game sees both edges.
        /// </summary>
        public void Press(Button eButton)
        {
            Hold(eButton, true);
            Frames(3);
            Hold(eButton, false);
            Frames(3);
        }

        /// <summary>
        /// -1..1 on a stick; 0..1 on a trigger.
        /// </summary>
        public void SetAxis(Axis eAxis, float fValue)
        {
            // SDL reads a trigger over the axis' whole range, so a raw 0 would be half pressed.
            if (eAxis >= Axis.LeftTrigger)
            {
                fValue = fValue * 2 - 1;
            }
            SDL_JoystickSetVirtualAxis(m_xJoystick, (int)eAxis, (short)(fValue * 32767));
        }

        /// <summary>
        /// Draws one more frame and keeps what it showed in m_axScreen.
        /// </summary>
        public Color[] Screenshot()
        {
            m_bCapture = true;
            Frames(2);
            return m_axScreen;
        }

        public Color Pixel(int iX, int iY)
        {
            return m_axScreen[iY * GraphicsDevice.PresentationParameters.BackBufferWidth + iX];
        }

        public string CurrentState
        {
            get { return m_xGame.m_xStateManager.CurrentState.GetType().Name; }
        }
    }
}
