/*
 * Runs a portrait-column arcade shooter inside a 1280×800 window. LoadContent loads every asset
 * once and builds the shared Animation arrays. Restart needs those arrays, and for each run it
 * rebuilds the starting ship, the camera and the object lists. Update has two states: a title
 * screen that waits for the pause button, and play. In play, GenerateObjects spawns things on
 * frame timers, then the pilot, modules, projectiles, hittables and sprites are updated and
 * dropped in place once inactive, and the camera follows last. When the pilot goes inactive, a
 * game-over panel slides back, bounces and returns control to the title state, while two looped
 * music tracks crossfade by volume between the states.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Danger
{
    /// <summary>
    /// Game subclass whose public static fields are global state that other types can reach without
    /// a Controller reference. The instance lists are passed by reference into the pilot's and
    /// modules' Update calls, so those calls can change them.
    /// </summary>
    public class Controller : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// One shared Input, polled once at the top of Update, so every PressPause check within a
        /// frame sees the same state.
        /// </summary>
        public static Input input = new Input();

        /// <summary>
        /// Width of the play column, set to 544 in LoadContent. The window is 1280 wide, so each
        /// side margin is (1280 - 544) / 2 = 368 pixels, the value used for the black boxes and the
        /// panel's resting spot.
        /// </summary>
        public static int screenWidth;
        /// <summary>
        /// Set to 800, the full window height. Half of it, 400, marks the top edge above the camera
        /// position past which projectiles are dropped.
        /// </summary>
        public static int screenHeight;
        /// <summary>
        /// One generator for spawning and for the jitter in Draw, so every drawn frame also
        /// advances the sequence that later spawns read.
        /// </summary>
        public static Random random = new Random();
        /// <summary>
        /// Given to the camera as its velocity at load and on every Restart. Spawns are placed at
        /// negative Y offsets from the camera, on the side this velocity moves toward.
        /// </summary>
        public static Vector2 screenSpeed = new Vector2(0, -1);
        public static Texture2D pixel;
        public static Texture2D breakMask;
        public static Texture2D breakMaskMedium;
        public static Texture2D breakMaskLarge;
        public static SpriteFont fontDeath;
        /// <summary>
        /// Filled in LoadContent and keyed by the bare asset name. The indexer throws
        /// KeyNotFoundException for any name not in that list.
        /// </summary>
        public static Dictionary<string, SoundEffect> soundEffects; //Sound Effects

        /// <summary>
        /// Run statistics, zeroed by Restart and shown on the stats screen.
        /// </summary>
        public static int enemiesKilled = 0;
        public static int modulesCollected = 0;
        /// <summary>
        /// Counts play frames while the pilot is active. It also drives the title screen: zero
        /// means the next pause press starts a run, its value picks the advice line, and below 120
        /// Draw shows the start banner instead of the stats.
        /// </summary>
        public static int timeSurvived = 0;

        Pilot pilot;
        Camera camera;

        /// <summary>
        /// Ship parts, both attached ones and loose ones spawned to float in. The pilot's and
        /// modules' updates receive this list.
        /// </summary>
        List<Module> modules;
        List<Projectile> projectiles;
        /// <summary>
        /// Asteroids and enemies. Only Enemy and EnemyWave entries add to enemiesKilled when
        /// removed.
        /// </summary>
        List<Hittable> hittables;
        /// <summary>
        /// Backgrounds plus particles from AddParticle. Draw separates them by type into its two
        /// passes.
        /// </summary>
        List<Sprite> sprites;

        //Textures
        Texture2D textureCockpit;
        Texture2D textureCockpitScaffold;
        Texture2D textureBody;
        Texture2D textureScaffold;
        Texture2D textureTurretBase;
        Texture2D textureTurretBarrel;
        Texture2D textureBodyHealth;
        Texture2D textureCockpitHealth;
        Texture2D textureTurretHealth;
        Texture2D textureThruster;
        
        Texture2D textureUI;
        Texture2D textureUIGameOver;

        Texture2D textureEnemy0;
        Texture2D textureEnemy1;
        Texture2D textureEnemy1Left;
        Texture2D textureEnemy1Right;
        Texture2D textureEnemyHurt;
        /// <summary>
        /// Frames are picked only through ImageIndex: 0 on restart, 1 while hurt, 3 while firing, 2
        /// once the timer runs out, and 4 after the pilot goes inactive.
        /// </summary>
        Animation astronautFaces;

        /// <summary>
        /// Frames left before the face falls back to frame 2. Zero means no countdown is running.
        /// </summary>
        int faceTimer;
        //Animations and Timers
        Animation animationProjectile0;
        Animation animationProjectile1;
        Animation animationProjectile2;
        Animation animationExplosion0;
        Animation animationExplosion1;
        Animation animationMuzzleFlare;
        Animation animationCollect;
        /// <summary>
        /// Public static so other types can use it without a reference to this class.
        /// </summary>
        public static Animation animationPlusTime;

        /// <summary>
        /// Index 0 is the space layer tiled 2×2 at start. Indexes 1 to 20 are nebulae spawned one
        /// at a time.
        /// </summary>
        Animation[] backgroundAnimations;

        Texture2D pauseTexture;

        /// <summary>
        /// Module slot lists. The same array is handed to every module built from it, so slot order
        /// must match what Module and ModuleTurret read.
        /// </summary>
        Animation[] bodyAnimations;
        Animation[] cockpitAnimations;
        Animation[] turretAnimations;

        /// <summary>
        /// Rises by one each time difficultyTimer passes 30 * Global.FPS frames. It raises asteroid
        /// drift, the share of Asteroid2 spawns, the last enemy constructor argument and the size
        /// of enemy waves.
        /// </summary>
        private int difficulty = 0;
        /// <summary>
        /// Frames to wait after the pilot goes inactive before the game-over panel starts to move.
        /// It is reset to 180 on every title frame.
        /// </summary>
        private int endTimer = 180;

        /// <summary>
        /// Each spawner pairs a frame counter with a load time as its threshold. A load time of 0
        /// means none has been rolled yet, so GenerateObjects picks the first delay.
        /// </summary>
        private int moduleTimer = 0;
        private int moduleLoadTime = 0;

        private int backgroundTimer = 0;
        private int backgroundLoadTime = 0;

        private int asteroidTimer = 0;
        private int asteroidLoadTime = 0;

        private int enemy0Timer = 0;
        private int enemy0LoadTime = 0;
        /// <summary>
        /// Either -1 or 1: the side of the column for the next three-enemy group. It is flipped
        /// after each group.
        /// </summary>
        private int enemy0Sign = 0;

        private int enemy1Timer = 0;
        private int enemy1LoadTime = 0;

        private int difficultyTimer = 0;


        //Music
        SoundEffectInstance bgmMain;
        SoundEffectInstance bgmMenu;


        /// <summary>
        /// Only read while started. Pausing freezes all world updates.
        /// </summary>
        bool isPaused;
        /// <summary>
        /// False on the title screen. It is set by the first pause press and cleared when the
        /// game-over panel settles.
        /// </summary>
        bool isStarted;

        /// <summary>
        /// X offset of the game-over panel in window pixels. It rests at 368 in the title state and
        /// at 912 (1280 - 368) while the pilot is alive.
        /// </summary>
        float swipePosition;
        /// <summary>
        /// Pixels per frame added to swipePosition. A positive value moves the panel right, a
        /// negative one moves it left.
        /// </summary>
        float swipeSpeed;
        /// <summary>
        /// The title screen shows advice[timeSurvived % advice.Length]. Each finished run therefore
        /// picks a line by its frame count, and a cleared count shows the first line.
        /// </summary>
        string[] advice = { "Collect as many orbs as you can, each orb adds a second of life to whatever it hits.",
                            "Asteroids often contain ship parts.",
                            "When all main turrets have been destroyed, it's perfectly safe to lean out the window of your ship and fire manually.",
                            "Watch each module carefully, the green colour indicates how much time it has before decay.",
                            "Try and make the biggest ship you can.",
                            "Collecting new ship parts is the best way to survive.",
                            "By Alex, Sam, Robin & Casey. Sp. Thanks: Morgan."};


        /// <summary>
        /// Asks for a windowed 1280×800 back buffer. The narrower play column inside it is set
        /// later in LoadContent.
        /// </summary>
        public Controller()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.IsFullScreen = false;
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 800;
            graphics.ApplyChanges();

        }

        /// <summary>
        /// base.Initialize is where the framework calls LoadContent, so all assets exist before the
        /// first Update.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Loads all assets and builds the first world state. Restart relies on cockpitAnimations,
        /// bodyAnimations, turretAnimations, backgroundAnimations and animationExplosion0 made
        /// here, so it must not run before this method.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);


            screenWidth = 544;
            screenHeight = 800;

            //Music
            SoundEffect music = Content.Load<SoundEffect>("Sounds/BulletBGM1 Edited");
            // Both tracks start now and loop for the whole session. Update only moves their
            // volumes and never stops or restarts them; main starts silent and menu at half
            // volume.
            bgmMain = music.CreateInstance();
            bgmMain.IsLooped = true;
            bgmMain.Volume = 0;

            music = Content.Load<SoundEffect>("Sounds/BulletBGM2 Edited");
            bgmMenu = music.CreateInstance();
            bgmMenu.IsLooped = true;
            bgmMenu.Volume = 0.5f;

            bgmMain.Play();
            bgmMenu.Play();

            //Face
            Texture2D astronautFaceRaw = Content.Load<Texture2D>("AstronautFace");
            faceTimer = 0;
            // Tiles are squares as tall as the texture, so the sheet is a strip of Width / Height
            // faces chosen by ImageIndex.
            astronautFaces = new Animation(astronautFaceRaw, Vector2.Zero, astronautFaceRaw.Height, astronautFaceRaw.Height, astronautFaceRaw.Width, astronautFaceRaw.Height, 0, false);


            //Sounds
            string[] soundNames = { "Hit0", "Gun1", 
                                  "Explosion0", "Explosion2",
                                  "Hit1", 
                                  "Fire1", "Fire0", "Damage0",
                                  "DoorClose0", 
                                  "Pickup0",
                                  "Select0", "Select1", "Select2",
                                  "Clip0", "Pew0" };
            // Dictionary.Add throws on a repeated key, so each name in soundNames must appear only
            // once.
            soundEffects = new Dictionary<string, SoundEffect>();
            foreach (string soundName in soundNames)
            {
                soundEffects.Add(soundName, Content.Load<SoundEffect>("Sounds/" + soundName));
            }

            //Projectiles
            Texture2D projectile1 = Content.Load<Texture2D>("Projectiles/Projectile1");

            //Module Lists
            modules = new List<Module>();
            projectiles = new List<Projectile>();
            sprites = new List<Sprite>();
            hittables = new List<Hittable>();

            camera = new Camera(new Vector2(0, 0));
            camera.Velocity = screenSpeed;
            fontDeath = Content.Load<SpriteFont>("DeathFont");

            pixel = Content.Load<Texture2D>("Pixel");
            breakMask = Content.Load<Texture2D>("BreakMask");
            breakMaskMedium = Content.Load<Texture2D>("BreakMaskMedium");
            breakMaskLarge = Content.Load<Texture2D>("BreakMaskLarge");

            pauseTexture = Content.Load<Texture2D>("Paused");
            
            //All textures
            textureCockpit = Content.Load<Texture2D>("Cockpit");
            textureCockpitHealth = Content.Load<Texture2D>("CockpitHealth");
            textureBodyHealth = Content.Load<Texture2D>("BodyHealth");
            textureCockpitScaffold = Content.Load<Texture2D>("CockpitScaffold");
            textureBody = Content.Load<Texture2D>("Body");
            textureBodyHealth = Content.Load<Texture2D>("BodyHealth");
            textureScaffold = Content.Load<Texture2D>("BodyScaffold");
            textureTurretBase = Content.Load<Texture2D>("TurretBase");
            textureTurretBarrel = Content.Load<Texture2D>("TurretBarrel");
            textureTurretHealth = Content.Load<Texture2D>("TurretHealth");

            textureEnemy0 = Content.Load<Texture2D>("Enemies/Enemy0");
            textureEnemy1 = Content.Load<Texture2D>("Enemies/Enemy0");
            textureEnemy1Left = Content.Load<Texture2D>("Enemies/Enemy1Left");
            textureEnemy1Right = Content.Load<Texture2D>("Enemies/Enemy1Right");
            textureEnemyHurt = Content.Load<Texture2D>("Enemies/EnemyHurt");

            textureThruster = Content.Load<Texture2D>("Effects/Thruster");
            Texture2D plusTime = Content.Load<Texture2D>("Effects/PlusTime");
            animationPlusTime = new Animation(plusTime, new Vector2(plusTime.Width / 2, plusTime.Height), plusTime.Width, plusTime.Height, plusTime.Width, plusTime.Height, 0, false);
            textureUI = Content.Load<Texture2D>("UI");
            textureUIGameOver = Content.Load<Texture2D>("UIGameOverScreen");

            Texture2D muzzleFlare = Content.Load<Texture2D>("Effects/MuzzleFlare");
            Texture2D explosion0 = Content.Load<Texture2D>("Effects/Explosion0");
            Texture2D explosion1 = Content.Load<Texture2D>("Effects/Explosion1");
            Texture2D collectOrb = Content.Load<Texture2D>("Effects/Collect");

            //Animations
            animationExplosion0 = new Animation(explosion0, new Vector2(explosion0.Height / 2), explosion0.Height, explosion0.Height, 
                explosion0.Width, explosion0.Height, 2, false);
            animationExplosion1 = new Animation(explosion1, new Vector2(explosion1.Height / 2), explosion1.Height, explosion1.Height, 
                explosion1.Width, explosion1.Height, 4, false);
            animationCollect = new Animation(collectOrb, new Vector2(collectOrb.Height / 2), collectOrb.Height, collectOrb.Height,
                collectOrb.Width, collectOrb.Height, 2, false);
            animationMuzzleFlare = new Animation(muzzleFlare, Vector2.Zero, muzzleFlare.Width, muzzleFlare.Height, 
                muzzleFlare.Width, muzzleFlare.Height, 0, false);

            //Player Animations
            Animation[] playerAnimations = { new Animation(projectile1, new Vector2(projectile1.Width, 0), 
                                                 projectile1.Width, projectile1.Height, projectile1.Width, projectile1.Height, 0, false), //Gun
                                             new Animation(projectile1, new Vector2(projectile1.Width / 2, 0),
                                                 projectile1.Width, projectile1.Height, projectile1.Width, projectile1.Height, 0, false), //Arm
                                             animationExplosion0 //Damage
                                           };
            pilot = new Pilot(playerAnimations, Vector2.Zero);

            Texture2D projectile0 = Content.Load<Texture2D>("Projectiles/Projectile0");
            Texture2D projectile2 = Content.Load<Texture2D>("Projectiles/Projectile2");

            // A four-frame strip: each frame is a quarter of the width, and the origin x, Width /
            // 8, is half a frame. A 32-pixel-wide sheet gives 8-pixel frames centred at 4.
            animationProjectile0 = new Animation(projectile0, new Vector2(projectile0.Width / 8, 0),
                projectile0.Width / 4, projectile0.Height, projectile0.Width, projectile0.Height, 2, true);
            animationProjectile1 = new Animation(projectile1, new Vector2(projectile1.Width / 8, 0), 
                projectile1.Width, projectile1.Height, projectile1.Width, projectile1.Height, 2, true);
            // Square frames as tall as the texture, with the origin at the centre. This instance
            // is reused as the explosion slot of every asteroid and enemy.
            animationProjectile2 = new Animation(projectile2, new Vector2(projectile2.Height / 2f),
                projectile2.Height, projectile2.Height, projectile2.Width, projectile2.Height, 8, true);

            //All Module Animations
             cockpitAnimations = new Animation[]{ new Animation(textureCockpit, Vector2.Zero, textureCockpit.Width, textureCockpit.Height,
                                                  textureCockpit.Width, textureCockpit.Height, 0, false), //Texture
                                                  new Animation(textureCockpitScaffold, Vector2.Zero, textureBody.Width, textureBody.Height,
                                                  textureBody.Width, textureBody.Height, 0, false), //Scaffold
                                                 new Animation(textureThruster, new Vector2(textureThruster.Height / 2, 0), 
                                                     textureThruster.Height, textureThruster.Height, textureThruster.Width,
                                                     textureThruster.Height, 4, true), //Thruster
                                                 new Animation(textureCockpitHealth, Vector2.Zero, 
                                                     textureCockpitHealth.Width, textureCockpitHealth.Height, textureCockpitHealth.Width,
                                                     textureCockpitHealth.Height, 0, false) }; //Health
                                             
            bodyAnimations = new Animation[]{ new Animation(textureBody, Vector2.Zero, textureBody.Width, textureBody.Height,
                                                 textureBody.Width, textureBody.Height, 0, false), //Texture0
                                              new Animation(textureScaffold, Vector2.Zero, textureBody.Width, textureBody.Height,
                                                 textureBody.Width, textureBody.Height, 0, false), //Scaffold
                                              new Animation(textureThruster, new Vector2(textureThruster.Height / 2, 0), textureThruster.Height, textureThruster.Height, textureThruster.Width,
                                                     textureThruster.Height, 4, true), //Thruster
                                              new Animation(textureBodyHealth, Vector2.Zero, textureBodyHealth.Width, textureBodyHealth.Height,
                                                     textureBodyHealth.Width, textureBodyHealth.Height, 0, false) }; //Health

            // Eight slots: base, scaffold, barrel, projectile, explosion, thruster, health and
            // muzzle flare. The projectile and explosion entries are the shared
            // animationProjectile0 and animationExplosion0.
            turretAnimations = new Animation[]{ new Animation(textureTurretBase, Vector2.Zero, textureTurretBase.Width, textureTurretBase.Height,
                                                    textureTurretBase.Width, textureTurretBase.Height, 0, false), //Texture0
                                                new Animation(textureScaffold, Vector2.Zero, textureBody.Width, textureBody.Height,
                                                    textureBody.Width, textureBody.Height, 0, false), //Scaffold
                                                new Animation(textureTurretBarrel, new Vector2(0, 32), textureTurretBarrel.Width, textureTurretBarrel.Height,
                                                    textureTurretBarrel.Width, textureTurretBarrel.Height, 0, false), //Barrel
                                                animationProjectile0, animationExplosion0,
                                                new Animation(textureThruster, new Vector2(textureThruster.Height / 2, 0), textureThruster.Height, textureThruster.Height, textureThruster.Width,
                                                     textureThruster.Height, 4, true), //Thruster
                                                new Animation(textureTurretHealth, new Vector2(0), textureTurretHealth.Width, textureTurretHealth.Height, textureTurretHealth.Width,
                                                     textureTurretHealth.Height, 0, false), animationMuzzleFlare}; //Health
            // Starting ship: the cockpit at the origin, the body 32 below it, and turrets 32 to
            // either side of the body. Restart adds the same four parts.
            modules.Add(new Module(cockpitAnimations, new Vector2(0, 0), 3600));
            modules.Add(new Module(bodyAnimations, new Vector2(0, 32), 900));
            modules.Add(new ModuleTurret(turretAnimations, new Vector2(-32, 32), 2400));
            modules.Add(new ModuleTurret(turretAnimations, new Vector2(32, 32), 2400));

            //Backgrounds
            Texture2D background0 = Content.Load<Texture2D>("Backgrounds/BackgroundSpace");
            Texture2D background1 = Content.Load<Texture2D>("Backgrounds/Nebula0");
            Texture2D background2 = Content.Load<Texture2D>("Backgrounds/Nebula1");
            Texture2D background3 = Content.Load<Texture2D>("Backgrounds/Nebula2");
            Texture2D background4 = Content.Load<Texture2D>("Backgrounds/Nebula3");
            Texture2D background5 = Content.Load<Texture2D>("Backgrounds/Nebula4");
            Texture2D background6 = Content.Load<Texture2D>("Backgrounds/Nebula5");
            Texture2D background7 = Content.Load<Texture2D>("Backgrounds/Nebula6");
            Texture2D background8 = Content.Load<Texture2D>("Backgrounds/Nebula7");
            Texture2D background9 = Content.Load<Texture2D>("Backgrounds/Nebula8");
            Texture2D background10 = Content.Load<Texture2D>("Backgrounds/Nebula9");
            Texture2D background11 = Content.Load<Texture2D>("Backgrounds/Nebula10");
            Texture2D background12 = Content.Load<Texture2D>("Backgrounds/Nebula11");
            Texture2D background13 = Content.Load<Texture2D>("Backgrounds/Nebula12");
            Texture2D background14 = Content.Load<Texture2D>("Backgrounds/Nebula13");
            Texture2D background15 = Content.Load<Texture2D>("Backgrounds/Nebula14");
            Texture2D background16 = Content.Load<Texture2D>("Backgrounds/Nebula15");
            Texture2D background17 = Content.Load<Texture2D>("Backgrounds/Nebula16");
            Texture2D background18 = Content.Load<Texture2D>("Backgrounds/Nebula17");
            Texture2D background19 = Content.Load<Texture2D>("Backgrounds/Nebula18");
            Texture2D background20 = Content.Load<Texture2D>("Backgrounds/Nebula19");

            // 21 entries: index 0 plus the 20 nebula textures. Spawn code picks from index 1
            // upward.
            backgroundAnimations = new Animation[]{ new Animation(background0, Vector2.Zero, background0.Width, background0.Height, background0.Width, background0.Height, 0, false),
                                                    new Animation(background1, Vector2.Zero, background1.Width, background1.Height, background1.Width, background1.Height, 0, false),
                                                    new Animation(background2, Vector2.Zero, background2.Width, background2.Height, background2.Width, background2.Height, 0, false),
                                                    new Animation(background3, Vector2.Zero, background3.Width, background3.Height, background3.Width, background3.Height, 0, false),
                                                    new Animation(background4, Vector2.Zero, background4.Width, background4.Height, background4.Width, background4.Height, 0, false),
                                                    new Animation(background5, Vector2.Zero, background5.Width, background5.Height, background5.Width, background5.Height, 0, false),
                                                    new Animation(background6, Vector2.Zero, background6.Width, background6.Height, background6.Width, background6.Height, 0, false),
                                                    new Animation(background7, Vector2.Zero, background7.Width, background7.Height, background7.Width, background7.Height, 0, false),
                                                    new Animation(background8, Vector2.Zero, background8.Width, background8.Height, background8.Width, background8.Height, 0, false),
                                                    new Animation(background9, Vector2.Zero, background9.Width, background9.Height, background9.Width, background9.Height, 0, false),
                                                    new Animation(background10, Vector2.Zero, background10.Width, background10.Height, background10.Width, background10.Height, 0, false),
                                                    new Animation(background11, Vector2.Zero, background11.Width, background11.Height, background11.Width, background11.Height, 0, false),
                                                    new Animation(background12, Vector2.Zero, background12.Width, background12.Height, background12.Width, background12.Height, 0, false),
                                                    new Animation(background13, Vector2.Zero, background13.Width, background13.Height, background13.Width, background13.Height, 0, false),
                                                    new Animation(background14, Vector2.Zero, background14.Width, background14.Height, background14.Width, background14.Height, 0, false),
                                                    new Animation(background15, Vector2.Zero, background15.Width, background15.Height, background15.Width, background15.Height, 0, false),
                                                    new Animation(background16, Vector2.Zero, background16.Width, background16.Height, background16.Width, background16.Height, 0, false),
                                                    new Animation(background17, Vector2.Zero, background17.Width, background17.Height, background17.Width, background17.Height, 0, false),
                                                    new Animation(background18, Vector2.Zero, background18.Width, background18.Height, background18.Width, background18.Height, 0, false),
                                                    new Animation(background19, Vector2.Zero, background19.Width, background19.Height, background19.Width, background19.Height, 0, false),
                                                    new Animation(background20, Vector2.Zero, background20.Width, background20.Height, background20.Width, background20.Height, 0, false)};
            //Backgrounds
            sprites.Add(new Background(backgroundAnimations[0], Vector2.Zero, 1f, 0, Color.White));
            sprites.Add(new Background(backgroundAnimations[0], new Vector2(0, backgroundAnimations[0].TileWidth), 1f, 0, Color.White));
            sprites.Add(new Background(backgroundAnimations[0], new Vector2(backgroundAnimations[0].TileWidth, 0), 1f, 0, Color.White));
            sprites.Add(new Background(backgroundAnimations[0], new Vector2(backgroundAnimations[0].TileWidth), 1f, 0, Color.White));

            isPaused = false;

            //Background
            int r = random.Next(1, 9);
            // Next(1, 9) gives 1 to 8. The third argument falls as the tile area grows: a 400×400
            // nebula gives 1 - 160000 / 640000 / 2 = 0.875.
            sprites.Add(new Background(backgroundAnimations[r], new Vector2(random.Next(-screenWidth, screenWidth), camera.Position.Y - (screenHeight / 2)), 1 - (backgroundAnimations[r].TileHeight * backgroundAnimations[r].TileWidth / 640000f / 2), 0, Color.Black));



            // Both get 368. The speed is replaced by Restart before any play frame moves the
            // panel.
            swipeSpeed = swipePosition = (1280 - screenWidth) / 2;
        }

        protected override void UnloadContent()
        {

        }

        /// <summary>
        /// Needs LoadContent to have run first. It zeroes stats, face, spawn timers and difficulty,
        /// then replaces the lists, camera and pilot with fresh ones so nothing from the last run
        /// stays in play.
        /// </summary>
        private void Restart() //Starts or restarts gameplay
        {
            faceTimer = 0;
            astronautFaces.ImageIndex = 0;

            enemiesKilled = 0;
            modulesCollected = 0;
            timeSurvived = 0;

            moduleTimer = 0;
            moduleLoadTime = 0;

            backgroundTimer = 0;
            backgroundLoadTime = 0;

            asteroidTimer = 0;
            asteroidLoadTime = 0;

            enemy0Timer = 0;
            enemy0LoadTime = 0;
            enemy0Sign = 0;

            enemy1Timer = 0;
            enemy1LoadTime = 0;

            difficultyTimer = 0;

            difficulty = 0;

            modules.Clear();
            projectiles.Clear();
            sprites.Clear();
            hittables.Clear();

            modules = new List<Module>();
            projectiles = new List<Projectile>();
            sprites = new List<Sprite>();
            hittables = new List<Hittable>();


            // A fresh camera at the origin keeps the starting ship and the background tiles, both
            // placed at fixed world positions, inside the view.
            camera = new Camera(new Vector2(0, 0));
            camera.Velocity = screenSpeed;


            // ContentManager caches loaded assets, so this returns the texture already loaded in
            // LoadContent.
            Texture2D projectile1 = Content.Load<Texture2D>("Projectiles/Projectile1");

            //Setup Pilot
            Animation[] playerAnimations = { new Animation(projectile1, new Vector2(projectile1.Width, 0), //Load player again.
                                                 projectile1.Width, projectile1.Height, projectile1.Width, projectile1.Height, 0, false), //Gun
                                             new Animation(projectile1, new Vector2(projectile1.Width / 2, 0),
                                                 projectile1.Width, projectile1.Height, projectile1.Width, projectile1.Height, 0, false), //Arm
                                             animationExplosion0 //Damage
                                           };
            pilot = new Pilot(playerAnimations, Vector2.Zero);

            //Add in cockpit and engines.
            modules.Add(new Module(cockpitAnimations, new Vector2(0, 0), 3600));
            modules.Add(new Module(bodyAnimations, new Vector2(0, 32), 900));
            modules.Add(new ModuleTurret(turretAnimations, new Vector2(-32, 32), 2400));
            modules.Add(new ModuleTurret(turretAnimations, new Vector2(32, 32), 2400));
            
            //Backgrounds
            sprites.Add(new Background(backgroundAnimations[0], Vector2.Zero, 1f, 0, Color.White));
            sprites.Add(new Background(backgroundAnimations[0], new Vector2(0, backgroundAnimations[0].TileWidth), 1f, 0, Color.White));
            sprites.Add(new Background(backgroundAnimations[0], new Vector2(backgroundAnimations[0].TileWidth, 0), 1f, 0, Color.White));
            sprites.Add(new Background(backgroundAnimations[0], new Vector2(backgroundAnimations[0].TileWidth), 1f, 0, Color.White));

            isPaused = false;

            //Background
            int r = random.Next(1, 9);
            // The same 1-to-8 nebula pick as LoadContent.
            sprites.Add(new Background(backgroundAnimations[r], new Vector2(random.Next(-screenWidth, screenWidth), camera.Position.Y - (screenHeight / 2)), 1 - (backgroundAnimations[r].TileHeight * backgroundAnimations[r].TileWidth / 640000f / 2), 0, Color.Black));

            // The panel restarts at 368 with no speed. Update then accelerates it right by 0.1 per
            // frame while the pilot lives.
            swipePosition = (1280 - screenWidth) / 2;
            swipeSpeed = 0;
        }

        /// <summary>
        /// Shows face 1 for 60 frames, after which Update switches to frame 2. A later Hurt or Fire
        /// overwrites both timer and frame, so the last call wins.
        /// </summary>
        public void Hurt()
        {
            faceTimer = 60; //Hurt timer
            astronautFaces.ImageIndex = 1;
        }

        /// <summary>
        /// Shows face 3 for 20 frames. A Hurt during that time replaces it.
        /// </summary>
        public void Fire()
        {
            faceTimer = 20; //Fire timer
            astronautFaces.ImageIndex = 3;
        }

        /// <summary>
        /// Called once per frame. The title branch only waits for the pause button and fades toward
        /// the menu track. The play branch fades toward the main track and, unless paused, steps
        /// the world in a fixed order: spawn, pilot, modules, projectiles, hittables, sprites,
        /// camera, then the panel.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            input.Update(); //updates all incoming player input

            if (!isStarted) //Pre-start screen
            {
                // Held at 180 while on the title screen, so the next run's death waits the full
                // delay.
                endTimer = 180;
                if (input.PressPause)
                {
                    // With no finished run on show, the press starts play. Otherwise it clears
                    // timeSurvived, swapping the stats for the banner and the first advice line,
                    // and a second press then starts a run.
                    if (timeSurvived == 0) //Play!
                    {
                        soundEffects["Select1"].Play();
                        isStarted = true;
                        swipeSpeed = 1;
                        Restart();
                    }
                    else //Credits!
                    {
                        soundEffects["Select2"].Play();
                        astronautFaces.ImageIndex = 0;
                        faceTimer = 0;
                        timeSurvived = 0;
                    }
                }

                // Crossfade: each frame the menu track rises by 1 / Global.FPS / 10, and main is
                // set to 0.5 minus menu's value before the rise, so the two sum to about 0.5. At
                // 60 FPS the step is 1/600 and a full fade takes 300 frames. The else pins the end
                // values exactly.
                if (bgmMenu.Volume < 0.5f)
                {
                    bgmMain.Volume = 0.5f - bgmMenu.Volume;
                    bgmMenu.Volume += 1f / Global.FPS / 10;
                }
                else
                {
                    bgmMenu.Volume = 0.5f;
                    bgmMain.Volume = 0f;
                }
            }
            else //In game!
            {

                // The mirror fade toward the main track, at the same rate.
                if (bgmMain.Volume < 0.5f)
                {
                    bgmMenu.Volume = 0.5f - bgmMain.Volume;
                    bgmMain.Volume += 1f / Global.FPS / 10;
                }
                else
                {
                    bgmMain.Volume = 0.5f;
                    bgmMenu.Volume = 0f;
                }

                if (!isPaused)
                {
                    // Spawning runs before the updates, so new objects get their first Update in
                    // the frame they appear.
                    GenerateObjects(); //Spawn random object
                    // Counts down after Hurt or Fire. On reaching 0 the face falls back to frame
                    // 2.
                    if(faceTimer > 0)
                    {
                        faceTimer--;
                        if(faceTimer == 0)
                        {
                            astronautFaces.ImageIndex = 2;
                        }
                    }
                    //Updates
                    pilot.Update(this, modules, camera);
                    // Set every frame while the pilot is inactive, so it overrides any frame a
                    // timer sets.
                    if (!pilot.IsActive)
                    {
                        astronautFaces.ImageIndex = 4;
                    }

                    // Count is read on each pass, so parts added during this loop are also updated
                    // this frame.
                    for (int i = 0; i < modules.Count; i++) //Update all modules on ship.
                    {
                        modules[i].Update(this, camera, modules, hittables, pilot);
                        if (!modules[i].IsActive)
                        {
                            // Removal happens in place, and the index steps back so the next one
                            // is not skipped. The same pattern is used for projectiles, hittables
                            // and sprites below.
                            modules.RemoveAt(i);
                            i--;
                        }
                    }

                    for (int i = 0; i < projectiles.Count; i++) //Update all projectiles.
                    {
                        projectiles[i].Update(hittables, modules, this);
                        // A projectile whose bottom edge is above the top of the view (camera Y
                        // minus 400) is dropped without Destroy. Only one that went inactive while
                        // in view gets Destroy before removal.
                        if (projectiles[i].Rectangle.Bottom < camera.Position.Y - screenHeight / 2) //If a projectile is off screen.
                        {
                            projectiles.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            if (!projectiles[i].IsActive)
                            {
                                projectiles[i].Destroy(this);
                                projectiles.RemoveAt(i);
                                i--;
                            }
                        }
                    }

                    for (int i = 0; i < hittables.Count; i++) //Updates all hittables.
                    {

                        hittables[i].Update(hittables);

                        // An enemy is counted as killed whenever it leaves the list, whatever made
                        // it inactive.
                        if (!hittables[i].IsActive)
                        {
                            if (hittables[i] is Enemy || hittables[i] is EnemyWave)
                            {
                                enemiesKilled++;
                            }

                            hittables.RemoveAt(i);
                            i--;
                        }
                    }
                    for (int i = 0; i < sprites.Count; i++) //Updates all random sprites.
                    {
                        sprites[i].Update();

                        if (!sprites[i].IsActive)
                        {
                            sprites.RemoveAt(i);
                            i--;
                        }
                    }

                    // Runs after all updates, so the view matches this frame's final positions.
                    camera.TrackPosition(pilot); //Makes sure the camera is in the right place, after all updates.

                    // Game over: hold for endTimer frames, then pull the panel left with 0.15 per
                    // frame of acceleration.
                    if (!pilot.IsActive) //Slides down Game Over screen.
                    {
                        if (endTimer > 0)
                        {
                            endTimer--;
                        }
                        else
                        {
                            swipeSpeed -= 0.15f;
                            swipePosition += swipeSpeed;
                            // At 368 the panel bounces back at half speed with a door sound whose
                            // volume is that speed over 7. Once an impact arrives slower than
                            // 0.05, it stops and play ends. From rest at 912, the first impact is
                            // about √(2 × 0.15 × 544) ≈ 12.8, giving a 6.4 bounce at volume 0.91.
                            if (swipePosition <= (1280 - screenWidth) / 2) //Stops at top.
                            {
                                swipePosition = (1280 - screenWidth) / 2;
                                if (swipeSpeed > -0.05f)
                                {
                                    swipeSpeed = 0;
                                    // Leaving play keeps the lists as they were. Draw still shows
                                    // them, but Update stops touching them until Restart.
                                    isStarted = false;
                                }
                                else //Simulates wearing on gears.
                                {
                                    swipeSpeed = -swipeSpeed / 2;
                                    soundEffects["DoorClose0"].Play(Math.Abs(swipeSpeed) / 7, 0, 0);
                                }
                            }
                        }
                    }
                    else //Slides up Game Over screen.
                    {
                        // Only counted while the pilot is active and the game is unpaused.
                        timeSurvived++;

                        // The panel accelerates right by 0.1 per frame and is clamped at 912,
                        // about 104 frames after a run starts from 368.
                        swipeSpeed += 0.1f;
                        swipePosition += swipeSpeed;
                        if (swipePosition > 1280 - ((1280 - screenWidth) / 2)) //Stops at bottom
                        {
                            swipePosition = 1280 - ((1280 - screenWidth) / 2);
                            swipeSpeed = 0;
                        }

                        // Pausing is only possible while the pilot lives. In the paused branch,
                        // only another press does anything.
                        if (input.PressPause) //Pauses game
                        {
                            isPaused = true;
                        }
                    }
                }
                else //When game is paused.
                {
                    if (input.PressPause) //Resume
                    {
                        isPaused = false;
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Called once per unpaused play frame. Each spawner counts frames, fires when its counter
        /// passes its load time, and then rolls a new load time. random.Next's upper bound is
        /// exclusive throughout.
        /// </summary>
        private void GenerateObjects()
        {
            difficultyTimer++;
            // The comparison is strict, so each difficulty step takes 30 * Global.FPS + 1 frames.
            if (difficultyTimer > 30 * Global.FPS)
            {
                difficulty++;
                difficultyTimer = 0;
            }

            // First delays are 600–1499 frames for modules, 0–4 for backgrounds and 6–23 for
            // asteroids. Later delays are rolled where each spawns.
            if (moduleLoadTime == 0)
                moduleLoadTime = random.Next(600, 1500);

            if (backgroundLoadTime == 0)
                backgroundLoadTime = random.Next(0, 5);

            if (asteroidLoadTime == 0)
                asteroidLoadTime = random.Next(6, 24);

            if (enemy0LoadTime == 0)
            {
                // Next(0, 1) always returns 0, so the first group spawns on the very first frame,
                // when enemy0Timer reaches 1. enemy1LoadTime also starts at 0, so the first wave
                // comes in that frame too.
                enemy0LoadTime = random.Next(0, 1);
                // Gives 0 or 1, which is mapped to -1 or 1 below.
                enemy0Sign = random.Next(0, 2);
                if (enemy0Sign == 0)
                {
                    enemy0Sign = -1;
                }
            }

            moduleTimer++;
            // The new part's x lies between -272 and 272 minus its tile width, so the whole tile
            // fits in the column. Its y is a screen height plus a tile plus 128 above the camera,
            // and velocity (0, 1) moves it down the column.
            if (moduleTimer > moduleLoadTime) //Spawns a random new module for the player
            {
                if (random.Next(0, 2) == 1)
                {   //1 == 50% chance for plate
                    modules.Add(new Module(bodyAnimations, camera.Position + new Vector2(random.Next(-screenWidth / 2, (screenWidth / 2) - bodyAnimations[0].TileWidth), -screenHeight - bodyAnimations[0].TileWidth - 128), new Vector2(0, 1), 1200, 0));
                    // After the first part, parts come 3000–3599 frames apart.
                    moduleLoadTime = random.Next(3000, 3600);
                    moduleTimer = 0;

                }
                else
                {   //0 == 50% chance for Turret
                    modules.Add(new ModuleTurret(turretAnimations, camera.Position + new Vector2(random.Next(-screenWidth / 2, (screenWidth / 2) - turretAnimations[0].TileWidth), -screenHeight - turretAnimations[0].TileWidth - 128), new Vector2(0, 1), 1200, 0));
                    moduleLoadTime = random.Next(3000, 3600);
                    moduleTimer = 0;
                }
            }

            //Background
            backgroundTimer++;
            if (backgroundTimer > backgroundLoadTime)
            {
                // Gives 1 to 20, never the tiled space layer at index 0.
                int r = random.Next(1, backgroundAnimations.Length);
                // x runs from -544 minus the tile width up to 543, so nebulae can hang partly
                // outside the column. y is a screen height plus eight tile heights above the
                // camera, and the next one comes 240–1279 frames later.
                sprites.Add(new Background(backgroundAnimations[r], new Vector2(random.Next(-screenWidth - backgroundAnimations[r].TileWidth, screenWidth), camera.Position.Y - screenHeight - (backgroundAnimations[r].TileHeight * 8)), 1 - backgroundAnimations[r].TileHeight * backgroundAnimations[r].TileWidth / 640000f / 2, 0, Color.Black));
                backgroundTimer = 0;
                backgroundLoadTime = random.Next(240, 1280);
            }

            //Small
            asteroidTimer++;
            if (asteroidTimer > asteroidLoadTime)
            {
                Animation[] asteroidAnimations;
                // The chance is difficulty in 10: never at 0, 30% at 3, and every time from 10 up.
                // The two kinds differ only in texture and the last constructor argument.
                if (random.Next(0, 10) < difficulty)
                {
                    Texture2D asteroid = Content.Load<Texture2D>("Asteroid2");
                    // Two frames across the sheet, with the origin at half the height on both
                    // axes. The array is new for each asteroid, but its explosion and collect
                    // slots are shared instances.
                    asteroidAnimations = new Animation[] { new Animation(asteroid, new Vector2(asteroid.Height / 2), asteroid.Width / 2, asteroid.Height, 
                                                           asteroid.Width, asteroid.Height, 0, false), //Sprite
                                                           animationProjectile2, //Explosion
                                                           animationCollect }; //Collect orb

                    // Drift: x is in -difficulty..difficulty and y in 0..difficulty, each divided
                    // by 5. At difficulty 0 both are 0; at 5, x runs from -1 to 1 in steps of 0.2.
                    // Spawn x stays half a tile width from each column edge.
                    hittables.Add(new Asteroid(asteroidAnimations, new Vector2(random.Next(-screenWidth / 2 + asteroidAnimations[0].TileWidth / 2, screenWidth / 2 - asteroidAnimations[0].TileWidth / 2), camera.Position.Y - screenHeight - asteroidAnimations[0].TileHeight),
                                new Vector2(random.Next(-difficulty, difficulty + 1) / 5f, random.Next(0, difficulty + 1) / 5f), 40));
                    asteroidTimer = 0;
                    asteroidLoadTime = random.Next(60, 240);
                }
                else
                {
                    Texture2D asteroid = Content.Load<Texture2D>("Asteroid1");
                    asteroidAnimations = new Animation[] { new Animation(asteroid, new Vector2(asteroid.Height / 2), asteroid.Width / 2, asteroid.Height,
                                                           asteroid.Width, asteroid.Height, 0, false), //Sprite
                                                           animationProjectile2, //Explosion
                                                           animationCollect }; //Collect orb

                    hittables.Add(new Asteroid(asteroidAnimations, new Vector2(random.Next(-screenWidth / 2 + asteroidAnimations[0].TileWidth / 2, screenWidth / 2 - asteroidAnimations[0].TileWidth / 2), camera.Position.Y - screenHeight - asteroidAnimations[0].TileHeight),
                                new Vector2(random.Next(-difficulty, difficulty + 1) / 5f, random.Next(0, difficulty + 1) / 5f), 20));
                    asteroidTimer = 0;
                    asteroidLoadTime = random.Next(60, 240);
                }
            }

            //Enemy Group 1
            enemy0Timer++;
            if (enemy0Timer > enemy0LoadTime)
            {
                Animation[] enemyAnimations = new Animation[]{ new Animation(textureEnemy0, Vector2.Zero, textureEnemy0.Height,
                                                           textureEnemy0.Height, textureEnemy0.Width, textureEnemy0.Height, 5, true), //texture
                                                           animationProjectile2, //Explosion
                                                           animationCollect, //Collect orb
                                                           animationExplosion1, //Explosion 1
                                                           new Animation(textureEnemyHurt, Vector2.Zero, textureEnemy0.Height,
                                                           textureEnemy0.Height, textureEnemy0.Width, textureEnemy0.Height, 1, false)}; //texture hurt
                // Three enemies at x ±208 (half the column, 272, minus 64). The first is 432 above
                // the camera and each next one 128 higher, and the last argument is 5 plus
                // difficulty.
                for (int i = 0; i < 3; i++)
                {
                    hittables.Add(new Enemy(enemyAnimations, new Vector2((screenWidth / 2 - 64) * enemy0Sign, camera.Position.Y - screenHeight / 2 - 32 - (128 * i)), 5 + difficulty));

                }
                enemy0Sign *= -1;
                // The next group comes 480–559 frames later, on the other side.
                enemy0LoadTime = random.Next(480, 560);
                enemy0Timer = 0;
            }

            //Enemy Group 2
            enemy1Timer++;
            if (enemy1Timer > enemy1LoadTime)
            {
                Animation[] enemyAnimations = new Animation[]{ new Animation(textureEnemy0, Vector2.Zero, textureEnemy0.Height,
                                                           textureEnemy0.Height, textureEnemy0.Width, textureEnemy0.Height, 5, true), //texture
                                                           animationProjectile2, //Explosion
                                                           animationCollect, //Collect orb
                                                           animationExplosion1, //Explosion 1
                                                           new Animation(textureEnemy1Left, Vector2.Zero, textureEnemy0.Height,
                                                           textureEnemy0.Height, textureEnemy0.Width, textureEnemy0.Height, 5, true), //texture move left
                                                           new Animation(textureEnemy1Right, Vector2.Zero, textureEnemy0.Height,
                                                           textureEnemy0.Height, textureEnemy0.Width, textureEnemy0.Height, 5, true), //texture move right
                                                           new Animation(textureEnemyHurt, Vector2.Zero, textureEnemy0.Height,
                                                           textureEnemy0.Height, textureEnemy0.Width, textureEnemy0.Height, 1, false)}; //texture hurt


                // r is positive only when difficulty beats a 0–11 roll, so waves stay one enemy
                // per column until difficulty exceeds the roll. Example: difficulty 8 and roll 3
                // give r = 5, so 2 columns hold 10 enemies.
                int r = difficulty - random.Next(0, 12); //Affects the number of enemies in the wave (i*r)
                int columns = random.Next(1, 4);

                // All enemies spawn at x 208, starting a screen height above the camera. Column i
                // moves its group up by 80, and enemy j within it moves up by 64 more.
                for (int i = 0; i < columns; i++)
                {
                    if (r > 0)
                    {
                        for (int j = 0; j < r; j++)
                        {
                            hittables.Add(new EnemyWave(enemyAnimations, new Vector2(screenWidth / 2 - 64, camera.Position.Y - screenHeight - (80 * i) - (64 * j)), 0.0125f, 15 + difficulty));
                        }
                    }
                    else
                    {
                        hittables.Add(new EnemyWave(enemyAnimations, new Vector2(screenWidth / 2 - 64, camera.Position.Y - screenHeight - (80 * i)), 0.0125f, 15 + difficulty));
                    }
                }
                // The next wave comes 480–559 frames later.
                enemy1LoadTime = random.Next(480, 560);
                enemy1Timer = 0;
            }
        }

        /// <summary>
        /// Two SpriteBatch passes share the camera transform: additive blending for backgrounds,
        /// then alpha-blended BackToFront for everything else. In the second pass a more negative
        /// layer depth draws later, so the -1 timer text is in front and the -0.9 black boxes sit
        /// behind the UI.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // Size of one side margin, 368×800, used as the scale of the pixel texture for the
            // black boxes.
            Vector2 size = new Vector2((1280 - screenWidth) / 2, 800);

            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Additive, SamplerState.AnisotropicClamp, null, RasterizerState.CullNone, null,
                camera.Transform(GraphicsDevice, pilot));

            for (int i = 0; i < sprites.Count; i++) //Draws all random sprites.
            {
                if (sprites[i] is Background)
                {
                    ((Background)sprites[i]).Draw(spriteBatch, camera.Position - new Vector2(screenWidth / 2, screenHeight / 2), Color.White);
                }
            }
            spriteBatch.End();

            //Doesn't matter that the camera is slightly off, because it is off-screen
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.PointClamp, null, RasterizerState.CullNone, null,
                camera.Transform(GraphicsDevice, pilot));
            // The second box starts at the bottom-right corner and uses a negative scale, so it
            // extends back up and left over the right margin.
            spriteBatch.Draw(pixel, camera.Position - new Vector2(640, 400), null, Color.Black, 0f, Vector2.Zero, size, SpriteEffects.None, -0.9f); //Black Box
            spriteBatch.Draw(pixel, camera.Position + new Vector2(640, 400), null, Color.Black, 0f, Vector2.Zero, -size, SpriteEffects.None, -0.9f); //Black Box behind ship
            spriteBatch.Draw(textureUI, camera.Position - new Vector2(640, 400), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, -0.92f); //UI
            // The panel's x follows swipePosition, so it slides with it.
            spriteBatch.Draw(textureUIGameOver, camera.Position - new Vector2(640 - swipePosition, 400), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, -0.91f); //UI
            
            //Title Screen
            if (!isStarted)
            {
                
                int wrapWidth = 144;
                // The 144 limit is measured at the font's natural size. The text is drawn at scale
                // 2, so lines reach about twice that on screen.
                string wrappedText = WrapText(advice[timeSurvived % advice.Length], wrapWidth);
                // This sets LineSpacing on the shared static font, so every later use of
                // fontDeath, not only this text, gets spacing 10.
                fontDeath.LineSpacing = 10;
                if (!isStarted)
                {
                    spriteBatch.DrawString(fontDeath, wrappedText, camera.Position + new Vector2(290, -154), Color.White, 0, Vector2.Zero, 2, SpriteEffects.None, -0.93f);

                    // Three jittered copies, each offset by up to i/2 pixels with brightness
                    // 255/(i+1) (255, 127 and 85), and each a little further back in depth. The i
                    // = 0 copy sits exactly over the plain one.
                    for (int i = 0; i < 3; i++)
                    {
                        spriteBatch.DrawString(fontDeath, wrappedText, camera.Position + new Vector2(290, -154) + new Vector2(random.Next(-i, i + 1), random.Next(-i, i + 1)) * 0.5f, new Color(255 / (i + 1), 255 / (i + 1), 255 / (i + 1)), 0, Vector2.Zero, 2, SpriteEffects.None, -0.93f + 0.0001f * i);
                    }

                }
            }

            //DANGER BANNER
            if (timeSurvived < 120)
            {
                for (int i = 0; i < 4; i++)
                {
                    spriteBatch.DrawString(fontDeath, "DANGER!", new Vector2(swipePosition + 48 - 640, camera.Position.Y - 96) + new Vector2(random.Next(-i, i + 1) * 2, random.Next(-i, i + 1)), new Color(200 / (i + 1), 0, 0), 0, Vector2.Zero, 10, SpriteEffects.None, -0.911f + 0.0001f * i);
                    spriteBatch.DrawString(fontDeath, "PRESS START TO LAUNCH.", new Vector2(swipePosition + 140 - 640, camera.Position.Y + 32) + new Vector2(random.Next(-i, i + 1) * 1, random.Next(-i, i + 1)), new Color(200 / (i + 1), 0, 0), 0, Vector2.Zero, 2, SpriteEffects.None, -0.911f + 0.0001f * i);
                }

            }
            else //Back to start screen information
            {
                for (int i = 0; i < 4; i++)
                {
                    // The stats text is placed from swipePosition, so it rides on the sliding
                    // panel.
                    spriteBatch.DrawString(fontDeath, "TIME ELAPSED: " + TimeToString(timeSurvived), new Vector2(swipePosition + 48 - 640, camera.Position.Y - 128) + new Vector2(random.Next(-i, i + 1) / 2f), new Color(255 / (i + 1), 255 / (i + 1), 255 / (i + 1)), 0, Vector2.Zero, 2, SpriteEffects.None, -0.911f + 0.0001f * i);
                    spriteBatch.DrawString(fontDeath, "YOUR SHIP:", new Vector2(swipePosition + 320 - 640, camera.Position.Y - 128) + new Vector2(random.Next(-i, i + 1) / 2f), new Color(255 / (i + 1), 255 / (i + 1), 255 / (i + 1)), 0, Vector2.Zero, 2, SpriteEffects.None, -0.911f + 0.0001f * i);
                    spriteBatch.DrawString(fontDeath, "PARTS COLLECTED: " + modulesCollected, new Vector2(swipePosition + 48 - 640, camera.Position.Y - 96) + new Vector2(random.Next(-i, i + 1) / 2f), new Color(255 / (i + 1), 255 / (i + 1), 255 / (i + 1)), 0, Vector2.Zero, 2, SpriteEffects.None, -0.911f + 0.0001f * i);
                    spriteBatch.DrawString(fontDeath, "ENEMIES KILLED: " + enemiesKilled, new Vector2(swipePosition + 48 - 640, camera.Position.Y - 64) + new Vector2(random.Next(-i, i + 1) / 2f), new Color(255 / (i + 1), 255 / (i + 1), 255 / (i + 1)), 0, Vector2.Zero, 2, SpriteEffects.None, -0.911f + 0.0001f * i);
                    spriteBatch.DrawString(fontDeath, "PRESS START", new Vector2(swipePosition + 48 - 640, camera.Position.Y + 64) + new Vector2(random.Next(-i, i + 1) / 2f), new Color(255 / (i + 1), 255 / (i + 1), 255 / (i + 1)), 0, Vector2.Zero, 2, SpriteEffects.None, -0.911f + 0.0001f * i);
                }
                // Draws a preview of the final ship in an 80×80 area on the panel.
                pilot.DrawShip(spriteBatch, modules, new Vector2(swipePosition + 388 - 640, camera.Position.Y - 20), new Rectangle(0, 0, 80, 80), -0.912f);
            }

            astronautFaces.Draw(spriteBatch, new Vector2(-564, camera.Position.Y + 180), Color.White, 0, 1, -0.96f, true);

            for (int i = 0; i < modules.Count; i++) //Draws all modules.
            {
                modules[i].Draw(spriteBatch, pilot);
            }

            for (int i = 0; i < projectiles.Count; i++) //Draws all projectiles.
            {
                projectiles[i].Draw(spriteBatch);
            }

            for (int i = 0; i < hittables.Count; i++) //Draws all hittables.
            {
                hittables[i].Draw(spriteBatch);
            }

            // Backgrounds were already drawn in the additive pass, so only the other sprites, such
            // as particles, are drawn here.
            for (int i = 0; i < sprites.Count; i++) //Draws UI on top
            {
                if (sprites[i] is Background)
                {

                }
                else
                {
                    sprites[i].Draw(spriteBatch);
                }
            }

            if (isPaused)
            {
                spriteBatch.Draw(pauseTexture, camera.Position + new Vector2((1280 - pauseTexture.Width) / 2, 100) - new Vector2(640, 400), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, -0.91f); //UI
            }

            // Timer: three red copies at brightness 200, 100 and 66, jittered and at scale 15,
            // then a steady copy at depth -1 in front of them.
            for (int i = 0; i < 3; i++)
            {
                spriteBatch.DrawString(fontDeath, pilot.TimeLeft(), camera.Position + new Vector2(screenWidth / 2 - 3, -400) + new Vector2(random.Next(-i, i + 1) * 1.5f, random.Next(-i, i + 1)), new Color(200 / (i + 1), 0, 0), 0, Vector2.Zero, 15, SpriteEffects.None, -1 + 0.0001f * i);
            }
            spriteBatch.DrawString(fontDeath, pilot.TimeLeft(), camera.Position + new Vector2(screenWidth / 2 - 3, -400), new Color(200, 0, 0), 0, Vector2.Zero, 15, SpriteEffects.None, -1); //UI
            
            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Lets objects that receive this controller add projectiles. Ones added during the
        /// projectile loop are updated in the same frame, because that loop reads Count on each
        /// pass.
        /// </summary>
        public void AddProjectile(Projectile Projectile)
        {
            projectiles.Add(Projectile);
        }

        /// <summary>
        /// Particles join the sprites list. Since they are not Background, they are drawn in the
        /// alpha pass.
        /// </summary>
        public void AddParticle(Particle Particle)
        {
            sprites.Add(Particle);
        }

        /// <summary>
        /// Formats a frame count as minutes and seconds, using a fixed 60 frames per second and
        /// 3600 per minute. 7530 gives s = 330 / 60 = 5 and m = 2, so "2:05". When s is 0, as for
        /// 3650, the early return gives "1:00".
        /// </summary>
        private string TimeToString(int Time)
        {
            int s = Time % 3600 / 60;

            if (s < 1)
            {
                return (Time - s) / 3600 + ":00";
            }
            else
            {
                int m = (Time - s) / 3600;

                string ms = "";
                if (s < 10)
                {
                    ms = "0";
                }
                if (s == 0)
                {
                    ms = "00";
                }

                return m + ":" + ms + s;
            }
        }

        /// <summary>
        /// Greedy word wrap that inserts Environment.NewLine before any word whose width pushes the
        /// running line past MaxLength plus one space, measured with fontDeath at scale 1. It
        /// returns the words joined by single spaces, with a trailing space.
        /// </summary>
        public string WrapText(string Text, int MaxLength)
        {
            string newText = "";

            string[] words = Text.Split(' ');

            float spaceWidth = 0;
            // Each pass first checks the width so far, which includes words[i - 1]. On overflow
            // that word moves to a new line and the count restarts from its own width. At i = 0
            // the width is 0, so words[-1] is never read.
            for (int i = 0; i < words.Length; i++)
            {
                if (spaceWidth > MaxLength + fontDeath.MeasureString(" ").X)
                {
                    words[i - 1] = Environment.NewLine + words[i - 1];
                    spaceWidth = fontDeath.MeasureString(words[i - 1]).X;
                }
                spaceWidth += fontDeath.MeasureString(words[i] + " ").X;
            }
            // The same rule for the last word, which no later pass checks.
            if (spaceWidth > MaxLength + fontDeath.MeasureString(" ").X)
            {
                // A single word wider than the limit ends up after a newline, so the result starts
                // with an empty line. Empty input splits into one empty word and returns a single
                // space.
                words[words.Length - 1] = Environment.NewLine + words[words.Length - 1];
            }

            for (int i = 0; i < words.Length; i++)
            {
                newText += words[i] + " ";
            }

            return newText;
        }

        /// <summary>
        /// The same 50/50 plate-or-turret choice as the timed spawn in GenerateObjects, but at the
        /// caller's position and velocity, and without touching moduleTimer.
        /// </summary>
        public void AddRandomModule(Vector2 Position, Vector2 Velocity) //Module 50/50 plate/turret
        {
            if (random.Next(0, 2) == 1)
            {   //1 == 50% chance for plate
                modules.Add(new Module(bodyAnimations, Position, Velocity, 1200, 0));
            }
            else
            {   //0 == 50% chance for Turret
                modules.Add(new ModuleTurret(turretAnimations, Position, Velocity, 1200, 0));
            }
        }
    }
}
