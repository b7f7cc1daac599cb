using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace ObsaRa
{
    /// <summary>
    /// Creates the managers and joins them in the order their Init comments ask for, then each
    /// frame updates input, audio, the current state, the entities and the cameras, and renders.
    /// </summary>
    public class Game1 : Game
    {
        public GraphicsDeviceManager m_xGraphicsDeviceManager;
        public AlignedSpriteBatch m_xSpriteBatch;

        public StateManager m_xStateManager = new StateManager();
        public InputManager m_xInputManager = new InputManager();
        public EntityManager m_xEntityManager = new EntityManager();
        public RenderManager m_xRenderManager = new RenderManager();
        public TextureManager m_xTextureManager = new TextureManager();
        public GUIManager m_xGUIManager = new GUIManager();
        public PlayerManager m_xPlayerManager = new PlayerManager();
        public CameraManager m_xCameraManager = new CameraManager();
        public GameProgress m_xGameProgress = new GameProgress();
        public Options m_xOptions = new Options();

        public AudioEngine m_xAudioEngine;
        public WaveBank m_xWaveBank;
        public SoundBank m_xSoundBank;
        public Cue m_xMusic;

        public Car m_xCar;
        public int m_iLevelToLoad;
        public int m_iCarSkin;

        /// <summary>
        /// The screen, and the design screen that layouts are given in.
        /// </summary>
        public Rectangle m_xScreenRect;
        public int m_iScreenMaxSizeX = 1920;
        public int m_iScreenMaxSizeY = 1080;

        /// <summary>
        /// Multisample count for render targets; 0 is none.
        /// </summary>
        public int m_eMultiSampleType = 0;

        public GameTime GameTimer = new GameTime();

        private string m_sStartState;

        public Game1() : this("MainMenuState")
        {
        }

        public Game1(string sStartState)
        {
            m_sStartState = sStartState;
            m_xGraphicsDeviceManager = new GraphicsDeviceManager(this);
            m_xGraphicsDeviceManager.PreferredBackBufferWidth = 1280;
            m_xGraphicsDeviceManager.PreferredBackBufferHeight = 720;
            m_xGraphicsDeviceManager.IsFullScreen = Defines.FULL_SCREEN;
            Content.RootDirectory = "Content";
            Window.Title = Defines.GAME_NAME;
        }

        protected override void LoadContent()
        {
            m_xScreenRect = new Rectangle(0, 0, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);
            m_xSpriteBatch = new AlignedSpriteBatch(GraphicsDevice);

            m_xAudioEngine = new AudioEngine("Content/Sound.xgs");
            m_xWaveBank = new WaveBank(m_xAudioEngine, "Content/Sound.xwb");
            m_xSoundBank = new SoundBank(m_xAudioEngine, "Content/Sound.xsb");

            m_xTextureManager.Init(this);
            LoadTextures();

            m_xStateManager.Init(this);
            m_xInputManager.Init(this);
            m_xEntityManager.Init(this);
            m_xRenderManager.Init(this);
            m_xGUIManager.Init(this);
            m_xPlayerManager.Init(this);
            m_xCameraManager.Init(this);

            // The level list and the levels come first; the device's callback loads the progress.
            m_xGameProgress.Init(this);
            m_xGameProgress.LoadLevels();
            m_xGameProgress.SetDevice(0);

            m_xStateManager.ChangeState(m_sStartState);
        }

        /// <summary>
        /// Every placeholder texture in Content/Textures, in name order, so ids are the same on
        /// each start; the first one is the fallback, id 0.
        /// </summary>
        private void LoadTextures()
        {
            string[] asFiles = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Content", "Textures"), "*.png");
            foreach (string sFile in asFiles.OrderBy(s => s, StringComparer.Ordinal))
            {
                Texture xTexture = m_xTextureManager.Create2DTexture(Path.GetFileNameWithoutExtension(sFile));
                xTexture.m_xTexture = Texture2D.FromFile(GraphicsDevice, sFile);
                m_xTextureManager.m_axt2Textures.Add(xTexture.m_xTexture, xTexture);
            }
        }

        protected override void Update(GameTime gameTime)
        {
            GameTimer = gameTime;
            m_xInputManager.Update();
            m_xAudioEngine.Update();
            m_xStateManager.Update();
            m_xEntityManager.Update((int)gameTime.ElapsedGameTime.TotalMilliseconds);
            m_xCameraManager.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            m_xRenderManager.Render();
            base.Draw(gameTime);
        }
    }
}
