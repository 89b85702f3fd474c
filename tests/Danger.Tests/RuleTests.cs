/*
 * Checks individual classes directly, using animations and content already loaded by the shared
 * Controller. Most tests build their own objects and advance them with Step, which updates every
 * part once against a private camera, pilot and empty hittable list; the game's own lists change
 * only where an object adds sprites, projectiles or modules to the Controller. Tests that need a
 * running game call Launch first. xUnit builds a new instance of the class for each test, so the
 * pilot, camera and list fields start fresh every time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Danger.Tests
{
    /// <summary>
    /// The rules that play rests on, grouped by class, on the game's own loaded parts.
    /// </summary>
    [Collection("Game")]
    public class RuleTests
    {
        readonly GameFixture game;
        /// <summary>
        /// A standalone pilot at the origin, passed to each part's Update; it is not the game's
        /// pilot.
        /// </summary>
        readonly Pilot pilot = new Pilot(null, Vector2.Zero);
        /// <summary>
        /// A private camera at the origin, so tremor and tracking checks start from a known
        /// position.
        /// </summary>
        readonly Camera camera = new Camera(Vector2.Zero);
        /// <summary>
        /// Empty, so parts updated in Step never meet enemies or rocks.
        /// </summary>
        readonly List<Hittable> noHittables = new List<Hittable>();

        public RuleTests(GameFixture Fixture)
        {
            game = Fixture;
        }

        /// <summary>
        /// Part animations taken from the running game, so test parts use the same ones as play.
        /// </summary>
        Animation[] Body { get { return game.Get<Animation[]>("bodyAnimations"); } }

        void Step(List<Module> Parts)
        {
            // Iterates a copy so the loop survives Update changing the list it was given.
            foreach (Module part in Parts.ToList())
            {
                part.Update(game.Game, camera, Parts, noHittables, pilot);
            }
        }

        [Fact]
        public void HittableDamageHealsOnlyModulesAndEndsAtZero()
        {
            Hittable rock = new Hittable(Vector2.Zero, 8, 8, 5);
            Module part = new Module(Body, Vector2.Zero, 100);
            rock.Damage(-60);
            part.Damage(-60);
            Assert.Equal(5, rock.Decay);
            // Healing with -60 leaves a plain Hittable at 5 but takes the part from 100 to 160.
            Assert.Equal(160, part.Decay);

            Hittable spent = new Hittable(Vector2.Zero, 8, 8, 0);
            spent.Damage(0);
            // Zero damage on a Hittable with zero decay still deactivates it.
            Assert.False(spent.IsActive);

            int sprites = game.Sprites.Count;
            rock.Damage(-60, game.Game);
            // With the Controller passed, healing a plain Hittable adds no sprite.
            Assert.Equal(sprites, game.Sprites.Count);
            part.Damage(-60, game.Game);
            Assert.Equal(220, part.Decay);
            // The part gains another 60 (220) and adds a plus-time sprite to the game.
            Assert.Same(Controller.animationPlusTime, game.Sprites.Last().Animation);
        }

        [Fact]
        public void ModuleClipsOntoTheGridFromEachSide()
        {
            // Each case starts a loose part 40 units off one side of a part at the origin, moving
            // 4 a frame toward it, and expects it to snap to the neighbouring 32-unit cell with
            // the 5 or 3 cross offset removed.
            var sides = new[] { (Start: new Vector2(-40, 5), Velocity: new Vector2(4, 0), Offset: new Vector2(-32, 0)),
                                (Start: new Vector2(40, 5), Velocity: new Vector2(-4, 0), Offset: new Vector2(32, 0)),
                                (Start: new Vector2(3, -40), Velocity: new Vector2(0, 4), Offset: new Vector2(0, -32)),
                                (Start: new Vector2(3, 40), Velocity: new Vector2(0, -4), Offset: new Vector2(0, 32)) };
            foreach (var side in sides)
            {
                Module loose = new Module(Body, side.Start, side.Velocity, 1000, 0);
                List<Module> parts = new List<Module> { new Module(Body, Vector2.Zero, 1000), loose };
                int collected = Controller.modulesCollected;
                // At 4 units a frame from 40 away, contact comes within 10 steps.
                for (int i = 0; i < 10 && !loose.IsClipped; i++) Step(parts);

                Assert.True(loose.IsClipped);
                Assert.Equal(side.Offset, loose.Offset);
                // Each clip adds one to the static collect counter.
                Assert.Equal(collected + 1, Controller.modulesCollected);
            }
        }

        [Fact]
        public void ModuleDiesWhenDecayRunsOut()
        {
            game.Launch();
            Module part = new Module(Body, Vector2.Zero, 2);
            List<Module> parts = new List<Module> { part };
            Step(parts);
            Step(parts);
            Assert.True(part.IsLive);
            Step(parts);
            // Decay 2 survives two steps (2, 1, 0) and the third step breaks it, so a part dies on
            // the step after reaching zero.
            Assert.False(part.IsLive);
            // Face 1 marks a broken part.
            Assert.Equal(1, game.Get<Animation>("astronautFaces").ImageIndex);
            Assert.All(GameFixture.Get<List<Particle>>(part, "deathParticles"), p => Assert.Contains(p, game.Sprites));

            // A spent part already on the same spot: this one is dropped instead.
            Module ghost = new Module(Body, Vector2.Zero, 1);
            // Damage 5 against decay 1 spends the ghost.
            ghost.Damage(5);
            Module twin = new Module(Body, Vector2.Zero, 1);
            parts = new List<Module> { ghost, twin };
            Step(parts);
            Step(parts);
            Assert.False(twin.IsActive);
            // The twin is deactivated yet still counts as live, so it is discarded without going
            // through breaking.
            Assert.True(twin.IsLive);
        }

        [Fact]
        public void PilotTimeLeftReadsMinutesAndSeconds()
        {
            pilot.totalTimeLeft = 5430;
            Assert.Equal("1:30", pilot.TimeLeft());
            pilot.totalTimeLeft = 3900;
            Assert.Equal("1:05", pilot.TimeLeft());
            pilot.totalTimeLeft = 3600;
            // Frames convert at 60 a second with seconds padded to two digits: 5430 is 90.5 s,
            // 1:30; 3900 is 65 s, 1:05.
            Assert.Equal("1:00", pilot.TimeLeft());

            pilot.Update(game.Game, new List<Module>(), camera);
            Assert.False(pilot.IsActive);
            // An update with no parts leaves no time, so the pilot is deactivated and reads 0:00.
            Assert.Equal("0:00", pilot.TimeLeft());
        }

        [Fact]
        public void PilotBoundsCountOnlyLiveClippedParts()
        {
            // A live part at the origin, a zero-decay part beside it, and a drifting part made
            // with the five-argument constructor 96 units away.
            List<Module> parts = new List<Module> { new Module(Body, Vector2.Zero, 100),
                                                    new Module(Body, new Vector2(-32, 0), 0),
                                                    new Module(Body, new Vector2(-96, 0), Vector2.Zero, 100, 0) };
            Step(parts);
            pilot.Update(game.Game, parts, camera);
            Assert.Equal(new Rectangle(0, 0, 32, 32), pilot.FullRectangle);
            // After one step only the first part counts: the bounds are its own 32 × 32 cell and
            // the time is its decay of 99.
            Assert.Equal(99, pilot.totalTimeLeft);
        }

        [Fact]
        public void ProjectileFriendlyShotsPassShipPartsAndOthersHit()
        {
            Module part = new Module(Body, Vector2.Zero, 100);
            List<Module> parts = new List<Module> { part };
            // One step takes the part from 100 to 99.
            Step(parts);
            Animation[] turret = game.Get<Animation[]>("turretAnimations");

            Projectile friendly = new Projectile(new[] { turret[3], turret[4] }, new Vector2(8), Vector2.Zero, 2);
            friendly.IsFriendly = true;
            friendly.Update(noHittables, parts, game.Game);
            Assert.True(friendly.IsActive);
            // A friendly shot on the part stays active and does no damage.
            Assert.Equal(99, part.Decay);

            Projectile hostile = new Projectile(new[] { turret[3], turret[4] }, new Vector2(8), Vector2.Zero, 2);
            hostile.Update(noHittables, parts, game.Game);
            Assert.False(hostile.IsActive);
            // A hostile shot does its 2, taking 99 to 97, and is spent.
            Assert.Equal(97, part.Decay);
        }

        [Fact]
        public void AsteroidBreaksIntoShardsOrDropsAPart()
        {
            game.Launch();
            Texture2D texture = game.Game.Content.Load<Texture2D>("Asteroid1");
            // A 128-wide strip of 64 × 64 tiles from the game's asteroid texture, followed by the
            // orb animations.
            Animation[] animations = { new Animation(texture, new Vector2(32), 64, 64, 128, 64, 0, false),
                                       game.Get<Animation>("animationProjectile2"), game.Get<Animation>("animationCollect") };
            foreach (bool shards in new[] { true, false })
            {
                Asteroid rock = new Asteroid(animations, new Vector2(0, -200), 1);
                // Picks the first seed whose first Next(0, 5) is above 3 when shards are wanted,
                // or 3 or less otherwise, so the asteroid's roll comes out as the case needs.
                Controller.random = new Random(Enumerable.Range(0, 100).First(s => (new Random(s).Next(0, 5) > 3) == shards));
                int projectiles = game.Projectiles.Count;
                int modules = game.Modules.Count;
                rock.Damage(5, game.Game);

                Assert.False(rock.IsActive);
                Assert.Equal(shards ? projectiles + 5 : projectiles, game.Projectiles.Count);
                // Damage 5 against decay 1 breaks the rock: a shard roll adds five projectiles,
                // otherwise one module is added instead.
                Assert.Equal(shards ? modules : modules + 1, game.Modules.Count);
                Assert.All(GameFixture.Get<List<Particle>>(rock, "deathParticles"), p => Assert.Contains(p, game.Sprites));
            }
        }

        [Fact]
        public void EnemyWaveDeathAddsTwoMoreShards()
        {
            game.Launch();
            EnemyWave wave = game.Hittables.OfType<EnemyWave>().First();
            int projectiles = game.Projectiles.Count;
            // Damage far beyond its decay, so one call destroys the wave.
            wave.Damage(100, game.Game);

            Assert.False(wave.IsActive);
            Assert.Equal(projectiles + 5, game.Projectiles.Count);
            // The wave adds five projectiles, and the last sprite added is the first explosion
            // animation.
            Assert.Same(game.Get<Animation>("animationExplosion1"), game.Sprites.Last().Animation);
        }

        [Fact]
        public void AnimationLoopsHoldsAndPlaysBackwards()
        {
            // Four 8-wide frames in a 32-wide strip, speed 2, looping.
            Animation looping = new Animation((Texture2D)null, Vector2.Zero, 8, 8, 32, 8, 2, true);
            looping.Update();
            Assert.Equal(0, looping.ImageIndex);
            for (int i = 0; i < 7; i++) looping.Update();
            // Eight updates at this speed pass through all four frames and land back on 0.
            Assert.Equal(0, looping.ImageIndex); // wrapped after frame 3

            Animation once = new Animation((Texture2D)null, Vector2.Zero, 8, 8, 32, 8, 0, false);
            for (int i = 0; i < 10; i++) once.Update();
            // A non-looping animation stops on its last frame, 3.
            Assert.Equal(3, once.ImageIndex);

            Animation backwards = new Animation((Texture2D)null, Vector2.Zero, 8, 8, 32, 8, -1, true);
            backwards.Update();
            // A negative speed steps backwards: a looping one wraps from 0 to 3.
            Assert.Equal(3, backwards.ImageIndex);
            Animation backwardsOnce = new Animation((Texture2D)null, Vector2.Zero, 8, 8, 32, 8, -1, false);
            backwardsOnce.Update();
            // A non-looping one going backwards holds at 0.
            Assert.Equal(0, backwardsOnce.ImageIndex);
        }

        [Fact]
        public void CameraTremorShakesForItsSpanThenSettles()
        {
            camera.Velocity = new Vector2(0, -1);
            // Camera moves -1 in y per track; a tremor with span 4 shakes the next four tracks.
            camera.SetTremor(3, new Vector2(2, 2), 4);
            for (int i = 1; i <= 4; i++)
            {
                camera.TrackPosition(null);
                Vector2 shift = camera.Position - new Vector2(0, -i);
                Assert.InRange(shift.X, -6, 4);
                // Each shaken position stays within the asserted range of the steady path (0, -i).
                Assert.InRange(shift.Y, -6, 4);
            }
            camera.TrackPosition(null);
            // The fifth track lands exactly on the steady path.
            Assert.Equal(new Vector2(0, -5), camera.Position);

            camera.SetTremor(3, new Vector2(2, 2), 0); // endless
            bool shook = false;
            for (int i = 6; i < 106; i++)
            {
                camera.TrackPosition(null);
                shook |= camera.Position != new Vector2(0, -i);
            }
            // Over 100 tracks at least one is off the steady path.
            Assert.True(shook);
            camera.SetTremor(3, new Vector2(2, 2), 0); // toggled off
            camera.TrackPosition(null);
            // After the second call with span 0 the camera sits back on its path at -106.
            Assert.Equal(new Vector2(0, -106), camera.Position);
        }

        [Fact]
        public void ControllerWrapsTipsAndReadsSummaryTimes()
        {
            // Tips loaded by the game; entries 2 and 5 are used below.
            string[] tips = game.Get<string[]>("advice");
            // WrapText counts each word with its space, a word moved to a new line without it, and
            // moves the word that takes the count past the width plus one space.
            float space = Controller.fontDeath.MeasureString(" ").X;
            Func<string[], int, float> counted = (Words, Line) => Words.Select((w, j) => Controller.fontDeath.MeasureString(j == 0 && Line > 0 ? w : w + " ").X).Sum();
            // The shortest start of a tip whose count passes the width, so its last word takes it past.
            string[] start = tips[5].Split(' ');
            int end = 1;
            // Grows the prefix one word at a time until its count exceeds 144 plus a space, or the
            // tip runs out.
            while (end < start.Length && counted(start.Take(end).ToArray(), 0) <= 144 + space)
            {
                end++;
            }
            foreach (string tip in new[] { tips[2], string.Join(" ", start.Take(end)) })
            {
                // Lines are split on Environment.NewLine, the break WrapText is expected to
                // insert.
                string[] lines = game.Game.WrapText(tip, 144).Split(Environment.NewLine);
                // Joining the lines must rebuild the tip plus one trailing space, so no text is
                // lost or repeated.
                Assert.Equal(tip + " ", string.Concat(lines));
                Assert.True(lines.Length > 1);
                for (int l = 0; l < lines.Length; l++)
                {
                    string[] words = lines[l].TrimEnd().Split(' ');
                    Assert.True(counted(words, l) <= 144 + space);
                    // Each line fits, and every line but the last would overflow with the next
                    // line's first word added.
                    Assert.True(l == lines.Length - 1 || counted(words, l) + Controller.fontDeath.MeasureString(lines[l + 1].Split(' ')[0] + " ").X > 144 + space);
                }
            }
            // A tip that fits comes back unbroken, with the trailing space.
            Assert.Equal("Short tip ", game.Game.WrapText("Short tip", 144));

            MethodInfo timeToString = typeof(Controller).GetMethod("TimeToString", BindingFlags.NonPublic | BindingFlags.Instance);
            Func<int, string> time = Frames => (string)timeToString.Invoke(game.Game, new object[] { Frames });
            Assert.Equal("2:02", time(7320));
            Assert.Equal("0:09", time(540));
            // TimeToString is private and reached by reflection: 7320 frames is 122 s, 2:02; 540
            // is 9 s, 0:09; 3630 is 60.5 s, 1:00, so half seconds are dropped.
            Assert.Equal("1:00", time(3630));
        }

        [Fact]
        public void InputReportsPressHoldAndRelease()
        {
            Input input = new Input();
            // An update with nothing held sets the starting state.
            input.Update();
            GameFixture.PressedKeys.Add(Keys.X);
            try
            {
                input.Update();
                // The first update with X down reports both the press edge and the hold.
                Assert.True(input.PressFire && input.Fire && !input.ReleaseFire);
                input.Update();
                // The next update reports only the hold.
                Assert.True(!input.PressFire && input.Fire);
            }
            finally
            {
                // Removed in finally so a failed assertion does not leave X down for later tests.
                GameFixture.PressedKeys.Remove(Keys.X);
            }
            input.Update();
            Assert.True(input.ReleaseFire && !input.Fire && !input.PressFire);
            input.Update();
            // The release edge shows on the first update after X is up and is gone on the next.
            Assert.False(input.ReleaseFire);
        }
    }
}
