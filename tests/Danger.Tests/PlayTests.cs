/*
 * Drives the shared Controller through whole play sequences and checks the state it leaves,
 * reading private fields by reflection through the fixture. The one Controller instance outlives
 * each test, and statics such as timeSurvived, enemiesKilled and random carry over, so each test
 * resets through ToTitle or Launch before stepping. Input is simulated by Hold and Press, which
 * put keys in the list Keyboard.GetState reads and step frames one at a time. Frames(n, true) is
 * used only where a check depends on drawing. Counts in the assertions are frames at 60 a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Danger.Tests
{
    /// <summary>
    /// One test for each thing the game does in play, driven through the real Controller.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        readonly GameFixture game;

        /// <summary>
        /// xUnit injects the collection fixture, so every PlayTests instance gets the same
        /// Controller.
        /// </summary>
        public PlayTests(GameFixture Fixture)
        {
            game = Fixture;
        }

        /// <summary>
        /// Looked up on each access rather than stored, so assertions see whatever object the field
        /// holds at that moment, even if a new run assigns a new one.
        /// </summary>
        Pilot Pilot { get { return game.Get<Pilot>("pilot"); } }
        /// <summary>
        /// Its ImageIndex is asserted as a state code across these tests: 0 on the title, 1 after a
        /// part breaks, 3 when the pilot fires with no turrets, 4 after game over.
        /// </summary>
        Animation Face { get { return game.Get<Animation>("astronautFaces"); } }

        [Fact]
        public void StartShowsTheTitleScreen()
        {
            game.ToTitle();
            // One drawn frame, so the checks follow a frame that went through Draw as well as
            // Update.
            game.Frames(1, true);

            Assert.Equal(1280, game.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(800, game.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
            Assert.False(game.Get<bool>("isStarted"));
            Assert.Equal(0, Controller.timeSurvived); // under 120 frames: the DANGER! banner
            // 368 is the panel's resting position on the title; later tests expect it to move
            // during a run and reach 912 after game over.
            Assert.Equal(368f, game.Get<float>("swipePosition"));
            Assert.Equal(0, Face.ImageIndex);
            // Fifteen sound effects are expected in the static list once content is loaded.
            Assert.Equal(15, Controller.soundEffects.Count);
            SoundEffectInstance menu = game.Get<SoundEffectInstance>("bgmMenu");
            Assert.Equal(SoundState.Playing, menu.State);
            // Menu music plays at half volume on the title; MusicCrossFades checks the fade away
            // from and back to this level.
            Assert.Equal(0.5f, menu.Volume);
        }

        [Fact]
        public void SpaceLaunchesARun()
        {
            // Launch uses seed 1 by default, so the starting layout and spawns repeat from run to
            // run.
            game.Launch();

            Assert.True(game.Get<bool>("isStarted"));
            // A new run starts with four clipped, live parts, two of them turrets.
            Assert.Equal(4, game.Modules.Count(m => m.IsClipped && m.IsLive));
            Assert.Equal(2, game.Modules.OfType<ModuleTurret>().Count());
            int survived = Controller.timeSurvived;
            int left = Pilot.totalTimeLeft;
            game.Frames(60);
            // Over 60 frames the survival counter rises by exactly 60 while the pilot's time left
            // falls by 60, so both move one per frame.
            Assert.Equal(survived + 60, Controller.timeSurvived);
            Assert.Equal(left - 60, Pilot.totalTimeLeft);
            // During a run the panel has swiped away from its 368 title position.
            Assert.True(game.Get<float>("swipePosition") > 368f);
        }

        [Fact]
        public void ArrowsFlyTheShipInsideTheColumn()
        {
            game.Launch();
            Camera camera = game.Get<Camera>("camera");
            // Recorded so the camera's scroll during the holds can be measured.
            float cameraY = camera.Position.Y;

            game.Hold(Keys.Left, 4);
            Assert.Equal(-1f, Pilot.Velocity.X); // 0.25 a frame
            game.Hold(Keys.Left, 30);
            // After 4 frames at -1, another 30 frames at 0.25 would reach -8.5, but the speed is
            // expected to stop at -6.
            Assert.Equal(-6f, Pilot.Velocity.X);
            // 34 frames have passed since cameraY was read (4 + 30), and the camera is expected to
            // have risen one unit per frame.
            Assert.Equal(cameraY - 34, camera.Position.Y);

            game.Hold(Keys.Left, 60);
            Assert.Equal(0f, Pilot.Velocity.X);
            // Holding long enough runs the ship into the left edge of the column, where its
            // horizontal speed is zeroed and the leftmost live part sits at x = -272.
            Assert.Equal(-272, game.Modules.Where(m => m.IsLive).Min(m => m.Position.X));

            game.Hold(Keys.Down, 120);
            Assert.Equal(0f, Pilot.Velocity.Y);
            // Holding down runs the ship to its lower limit, 400 below the camera, where vertical
            // speed is zeroed.
            Assert.Equal(camera.Position.Y + 400, game.Modules.Where(m => m.IsLive).Max(m => m.Rectangle.Bottom));
        }

        [Fact]
        public void FireShootsFromTurretsThenFromThePilot()
        {
            game.Launch(3); // a run whose cockpit outlives the turrets
            game.Frames(20);

            List<Projectile> old = game.Projectiles.ToList();
            // Counts friendly projectiles not in the snapshot; the lambda reads old on each call,
            // so reassigning old below restarts the count.
            Func<int> shots = () => game.Projectiles.Count(p => p.IsFriendly && !old.Contains(p));
            game.Hold(Keys.X, 1);
            // The first frame of fire launches one shot from each of the two turrets.
            Assert.Equal(2, shots());
            game.Hold(Keys.X, 9);
            Assert.Equal(2, shots());
            game.Hold(Keys.X, 1);
            // Nine more held frames add nothing and the eleventh fires a second pair, so turrets
            // refire every 10 frames.
            Assert.Equal(4, shots());

            // Keeps X down frame after frame until no turret is left or the pilot dies, bounded by
            // 4000 frames; seed 3 is what lets the pilot outlive the turrets.
            for (int i = 0; i < 4000 && Pilot.TurretCount > 0 && Pilot.IsActive; i++) game.Hold(Keys.X, 1);
            Assert.True(Pilot.IsActive);
            game.Frames(20);
            // A fresh snapshot so only the pilot's own shots are counted from here.
            old = game.Projectiles.ToList();
            game.Hold(Keys.X, 1);
            Assert.Equal(1, shots());
            // With no turrets the pilot fires a single shot and the face switches to 3.
            Assert.Equal(3, Face.ImageIndex);
            game.Hold(Keys.X, 19);
            Assert.Equal(1, shots());
            game.Hold(Keys.X, 1);
            // Nineteen more held frames add nothing and the twenty-first fires again, so the pilot
            // refires every 20 frames.
            Assert.Equal(2, shots());
        }

        [Fact]
        public void WavesSpawnAndDifficultyRises()
        {
            game.Launch();

            // Matches the exact type so subclasses of Enemy are left out, leaving the three plain
            // enemies of the first group.
            List<Enemy> group = game.Hittables.Where(h => h.GetType() == typeof(Enemy)).Cast<Enemy>().ToList();
            Assert.Equal(3, group.Count);
            // Each enemy sits 208 units from the centre line, on one side or the other.
            Assert.All(group, e => Assert.Equal(208f, Math.Abs(e.Position.X)));
            Assert.Contains(game.Hittables, h => h is EnemyWave);

            // 1800 frames is 30 seconds; after it the run is expected to still be going,
            // difficulty to be 1 and a background to have scrolled above y = -800.
            game.Hold(Keys.X, 1800);
            Assert.True(game.Get<bool>("isStarted"));
            Assert.Equal(1, game.Get<int>("difficulty"));
            Assert.Contains(game.Sprites, s => s is Background && s.Position.Y < -800);
        }

        [Fact]
        public void AShotDestroysAnEnemy()
        {
            game.Launch();
            game.Frames(60); // the group scrolls into view
            Enemy enemy = game.Hittables.OfType<Enemy>().First();
            // Entries 3 and 4 are the pair every test shot in this file is built from.
            Animation[] turret = game.Get<Animation[]>("turretAnimations");
            int projectiles = game.Projectiles.Count;

            for (int i = 0; i < 3; i++)
            {
                // A stationary shot placed on the enemy with damage 2.
                Projectile shot = new Projectile(new[] { turret[3], turret[4] }, enemy.Position, Vector2.Zero, 2);
                shot.IsFriendly = true;
                game.Game.AddProjectile(shot);
                game.Frames(1);
                // Decay after each hit is 3, 1, 0: the enemy starts at 5 and loses 2 per shot, and
                // Math.Max covers the third hit, which would give -1.
                Assert.Equal(Math.Max(0, 3 - 2 * i), enemy.Decay);
            }

            Assert.False(enemy.IsActive);
            Assert.DoesNotContain(enemy, game.Hittables);
            Assert.Equal(1, Controller.enemiesKilled);
            // The net change of three means the test shots are gone and three orbs have been added
            // in their place.
            Assert.Equal(projectiles + 3, game.Projectiles.Count); // three orbs

            // An asteroid that a shot does not destroy shows its hit frame for one draw only.
            Asteroid rock = game.Hittables.OfType<Asteroid>().First();
            // The rock's own animation array is modified in place, so every later draw of it goes
            // through the recorder.
            Animation[] rockAnimations = GameFixture.Get<Animation[]>(rock, "animations");
            FrameRecorder frames = new FrameRecorder(rockAnimations[0]);
            rockAnimations[0] = frames;
            // One draw before the hit records the normal frame, 0.
            game.Frames(1, true);
            game.Game.AddProjectile(new Projectile(new[] { turret[3], turret[4] }, rock.Position, Vector2.Zero, 2));
            game.Frames(3, true);
            Assert.True(rock.IsActive);
            // The draw right after the hit shows frame 1 and the next two are back to frame 0.
            Assert.Equal(new[] { 0, 1, 0, 0 }, frames.Drawn);
        }

        [Fact]
        public void OrbsAddTimeAndDriftingPartsClipOn()
        {
            game.Launch();
            Module cockpit = game.Modules[0];
            // An orb is a projectile built from these two animations; its negative damage heals
            // what it touches.
            Animation[] orb = { game.Get<Animation>("animationProjectile2"), game.Get<Animation>("animationCollect") };
            int decay = cockpit.Decay;

            // Placed 8 units into the cockpit with damage -60, so it adds 60 frames of decay.
            game.Game.AddProjectile(new Projectile(orb, cockpit.Position + new Vector2(8), Vector2.Zero, -60));
            game.Frames(1);
            // One frame of normal decay plus the orb's 60: for a cockpit at 3600 that would be
            // 3659.
            Assert.Equal(decay - 1 + 60, cockpit.Decay);
            Assert.Contains(game.Sprites, s => s.Animation == Controller.animationPlusTime);

            // A free part 100 above the cockpit drifting down one unit a frame.
            game.Game.AddRandomModule(cockpit.Position + new Vector2(5, -100), new Vector2(0, 1));
            Module part = game.Modules.Last();
            for (int i = 0; i < 60 && !part.IsClipped; i++) game.Frames(1);
            Assert.True(part.IsClipped);
            // It snaps to the grid cell one part (32 units) above the cockpit.
            Assert.Equal(new Vector2(0, -32), part.Offset);
            // Launch restarts the counter, so this clip is the run's first.
            Assert.Equal(1, Controller.modulesCollected);
        }

        [Fact]
        public void PartsDecayRamAndBreak()
        {
            game.Launch();
            int[] decays = game.Modules.Select(m => m.Decay).ToArray();
            game.Frames(10);
            // Every part loses exactly one decay per frame.
            Assert.Equal(decays.Select(d => d - 10), game.Modules.Select(m => m.Decay));
            Assert.Equal("0:59", Pilot.TimeLeft()); // the cockpit's 3590 frames

            Enemy enemy = game.Hittables.First(h => h.GetType() == typeof(Enemy)) as Enemy;
            // Steers toward whichever side of the centre line the enemy is on.
            Keys side = enemy.Position.X > 0 ? Keys.Right : Keys.Left;
            int total = game.Modules.Sum(m => m.Decay);
            game.Hold(side, 60);
            // Then moves up one frame at a time into the enemy until it is destroyed, bounded by
            // 600 frames.
            for (int i = 0; i < 600 && enemy.IsActive; i++) game.Hold(Keys.Up, 1);
            Assert.False(enemy.IsActive);
            // Total decay must have fallen by more than 3000 (5 × 10 × 60) over the approach and
            // the collision.
            Assert.True(game.Modules.Sum(m => m.Decay) < total - 5 * 10 * 60);
            // The camera's private tremor counter is expected to still be running after the
            // collision.
            Assert.True(GameFixture.Get<int>(game.Get<Camera>("camera"), "timeSpan") > 0);

            // Steps until some part's decay runs out, bounded by 1000 frames.
            for (int i = 0; i < 1000 && game.Modules.All(m => m.IsLive); i++) game.Frames(1);
            Module broken = game.Modules.First(m => !m.IsLive);
            Assert.Equal(1, Face.ImageIndex);
            // When a part breaks its death particles are added to the game's sprite list.
            Assert.All(GameFixture.Get<List<Particle>>(broken, "deathParticles"), p => Assert.Contains(p, game.Sprites));
            game.Frames(30);
            // After 30 frames at least one particle has moved more than 10 units from the part.
            Assert.Contains(GameFixture.Get<List<Particle>>(broken, "deathParticles"), p => Vector2.Distance(p.Position, broken.Position) > 10);
        }

        [Fact]
        public void SpacePausesAndResumes()
        {
            game.Launch();
            game.Press(Keys.Space);
            Assert.True(game.Get<bool>("isPaused"));

            int survived = Controller.timeSurvived;
            Vector2 position = Pilot.Position;
            game.Frames(30);
            game.Frames(1, true);
            Assert.Equal(survived, Controller.timeSurvived);
            // Neither 30 paused frames nor a drawn paused frame changes the survival time or the
            // pilot's position.
            Assert.Equal(position, Pilot.Position);

            game.Press(Keys.Space);
            Assert.False(game.Get<bool>("isPaused"));
            // Press steps one frame with Space down and one with it up, and the survival counter
            // gains only one across the two.
            Assert.Equal(survived + 1, Controller.timeSurvived);
        }

        [Fact]
        public void GameOverReturnsThePanel()
        {
            game.Launch();
            // With no input the ship decays until the pilot dies, bounded by 5000 frames.
            for (int i = 0; i < 5000 && Pilot.IsActive; i++) game.Frames(1);
            Assert.False(Pilot.IsActive);
            Assert.Equal(4, Face.ImageIndex);
            int survived = Controller.timeSurvived;

            game.Hold(Keys.Left, 10);
            // Input is ignored after death: holding Left leaves the ship still.
            Assert.Equal(Vector2.Zero, Pilot.Velocity);
            game.Frames(160);
            // 160 frames after the Left hold, the panel has swiped in to 912.
            Assert.Equal(912f, game.Get<float>("swipePosition"));

            bool bounced = false;
            for (int i = 0; i < 1000 && game.Get<bool>("isStarted"); i++)
            {
                game.Frames(1);
                // The panel then travels back; bounced records any frame where its speed turned
                // positive on the way.
                bounced |= game.Get<float>("swipeSpeed") > 0;
            }
            Assert.True(bounced);
            Assert.False(game.Get<bool>("isStarted"));
            Assert.Equal(368f, game.Get<float>("swipePosition"));
            // Back on the title the panel rests at 368 and the survival time is kept for the
            // summary.
            Assert.Equal(survived, Controller.timeSurvived);
            game.Frames(1, true); // the summary

            // A ship six parts tall is previewed at 4 px a part, inside half the 80-px box.
            List<Module> tall = Enumerable.Range(0, 6).Select(k => new Module(game.Get<Animation[]>("bodyAnimations"), new Vector2(0, 32 * k), 100)).ToList();
            // Each part is updated once, with the other five as its neighbours, before the preview
            // is drawn.
            tall.ForEach(m => m.Update(game.Game, game.Get<Camera>("camera"), tall, new List<Hittable>(), Pilot));
            GraphicsDevice device = game.Game.GraphicsDevice;
            // An 80 × 80 target matches the preview box, so every pixel drawn can be counted.
            using (RenderTarget2D target = new RenderTarget2D(device, 80, 80))
            using (SpriteBatch batch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                batch.Begin();
                Pilot.DrawShip(batch, tall, Vector2.Zero, new Rectangle(0, 0, 80, 80), 0);
                batch.End();
                device.SetRenderTarget(null);
                Color[] pixels = new Color[80 * 80];
                target.GetData(pixels);
                // Six parts at 4 × 4 pixels each give 96 white pixels; any other scale or extra
                // drawing changes the count.
                Assert.Equal(6 * 4 * 4, pixels.Count(c => c == Color.White));
            }
        }

        [Fact]
        public void SpaceOnTheSummaryShowsTheTitleThenLaunches()
        {
            game.Launch();
            game.EndRun();
            // A run that ended by itself lasted at least 120 frames, so the summary shows rather
            // than the title banner.
            Assert.True(Controller.timeSurvived >= 120);

            game.Press(Keys.Space);
            Assert.False(game.Get<bool>("isStarted"));
            Assert.Equal(0, Controller.timeSurvived);
            // The first Space clears the summary: survival time and face return to 0, still on the
            // title.
            Assert.Equal(0, Face.ImageIndex);

            game.Press(Keys.Space);
            Assert.True(game.Get<bool>("isStarted"));
            Assert.Equal(0, Controller.enemiesKilled);
            Assert.Equal(0, Controller.modulesCollected);
            // The second Space launches, restarting both counters at zero with the ship back to
            // four parts.
            Assert.Equal(4, game.Modules.Count);
        }

        [Fact]
        public void MusicCrossFades()
        {
            SoundEffectInstance main = game.Get<SoundEffectInstance>("bgmMain");
            SoundEffectInstance menu = game.Get<SoundEffectInstance>("bgmMenu");
            game.Launch();
            game.Frames(149);
            Assert.Equal(0.25f, main.Volume, 0.01f);
            // 149 frames in, both tracks sit near 0.25, midway through the cross-fade.
            Assert.Equal(0.25f, menu.Volume, 0.01f);
            game.Frames(200);
            Assert.Equal(0.5f, main.Volume);
            // By frame 349 main music is at full 0.5 and menu music is silent.
            Assert.Equal(0f, menu.Volume);

            game.EndRun();
            game.Frames(150);
            // Ending the run fades the other way with the same timing.
            Assert.Equal(0.25f, menu.Volume, 0.01f);
            game.Frames(200);
            Assert.Equal(0.5f, menu.Volume);
            Assert.Equal(0f, main.Volume);
            Assert.True(main.IsLooped && menu.IsLooped);
            // Both tracks loop, and the main one keeps playing while silent.
            Assert.Equal(SoundState.Playing, main.State);
        }
    }

    /// <summary>
    /// Records the frame that each draw would show, in place of drawing it.
    /// </summary>
    class FrameRecorder : Animation
    {
        /// <summary>
        /// Frame indices in the order draws asked for them.
        /// </summary>
        public List<int> Drawn = new List<int>();

        /// <summary>
        /// Takes the source's texture and tile and strip widths so its frame indices count the same
        /// way as the source's.
        /// </summary>
        public FrameRecorder(Animation Source)
            : base(Source.Texture, Vector2.Zero, Source.TileWidth, Source.TileHeight, Source.StripWidth, Source.TileHeight, 0, false)
        {
        }

        public override void Draw(SpriteBatch SpriteBatch, Vector2 Position, Color Colour, float Rotation, float Scale, float Depth, bool IsMirrored)
        {
            // Only logs the current frame; nothing is sent to the SpriteBatch.
            Drawn.Add(imageIndex);
        }
    }
}
