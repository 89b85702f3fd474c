/*
 * Turns an attached module into a gun that fires upward while Controller.input.Fire is held,
 * limited by a cooldown. Each update fires first and then runs the module's movement and decay
 * logic. It draws its own layered sprites, including a clamped whirr and a decay overlay raised
 * one tile, and uses the array's slots 0 to 7.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Danger
{
    public class ModuleTurret : Module
    {
        /// <summary>
        /// Counts updates since the last shot, capped at fireTime; fireTime is Global.FPS / 6, so
        /// with FPS 60 there are 10 updates between shots.
        /// </summary>
        protected int timer;
        protected int fireTime;

        public ModuleTurret(Animation[] Animations, Vector2 Offset, int Decay)
            : base (Animations, Offset, Decay)
        {
            timer = 0;
            fireTime = Global.FPS / 6;

            // Adds a whole-sprite piece from animations[2] to the mask pieces the base built, so
            // it scatters along with them on death.
            deathParticles.Add(new Particle(animations[2], position, depth - 0.2f, 20 * Global.FPS));
        }

        public ModuleTurret(Animation[] Animations, Vector2 Position, Vector2 Velocity, int Decay, int Type)
            : base (Animations, Position, Velocity, Decay, Type)
        {
            timer = 0;
            fireTime = Global.FPS / 6;

            deathParticles.Add(new Particle(animations[2], position, depth - 0.2f, 20 * Global.FPS));
        }

        public override void Update(Controller Control, Camera Camera, List<Module> Modules, List<Hittable> Hittables, Pilot Pilot)
        {
            if (timer < fireTime)
            {
                timer++;
            }
            // Only a live, attached turret fires, and each shot resets the cooldown.
            if (Controller.input.Fire && timer >= fireTime && isLive && isClipped)
            {
                timer = 0;
                Animation[] projectileAnimations = { animations[3], animations[4] };
                // Spawns at the horizontal centre, above the turret by its own height plus the
                // projectile's, moving 16 pixels per update upward.
                Projectile newProjectile = new Projectile(projectileAnimations, position + new Vector2(animations[0].TileWidth / 2, -animations[0].TileHeight - animations[3].TileHeight), new Vector2(0, -16), 2);
                newProjectile.IsFriendly = true;
                Control.AddProjectile(newProjectile);

                // The muzzle particle sits two 32-pixel tiles above the turret and is given a
                // lifetime of 2.
                Control.AddParticle(new Particle(animations[7], position + new Vector2(0, -2 * 32), -0.39f, 2));
                Controller.soundEffects["Gun1"].Play(0.5f, 0, 0);
            }
            // Firing runs before the base update, so shots use last frame's position.
            base.Update(Control, Camera, Modules, Hittables, Pilot);
        }

        public override void Draw(SpriteBatch SpriteBatch, Pilot Pilot)
        {
            if (isLive)
            {
                // Shadows the field; the tiny |Y| term separates turrets at different heights: Y =
                // 500 adds 0.000005.
                float depth = this.depth - 0.02f - 0.01f + Math.Abs(position.Y) / 100000000;

                animations[animationIndex].Draw(SpriteBatch, position, Color.White, 0, 1, depth, false);
                animations[2].Draw(SpriteBatch, position, Color.White, 0, 1, depth - 0.01f, false);
                if (isClipped)
                {
                    float whirrScale = -Pilot.Velocity.Y / Pilot.Speed / 2f + 0.5f;

                    // Clamped to [0, 1], unlike the base glow scale.
                    if (whirrScale < 0) whirrScale = 0;
                    if (whirrScale > 1) whirrScale = 1;

                    // This animation advances inside Draw, so it only moves while the turret is
                    // drawn live and attached.
                    animations[5].Update();
                    animations[5].Draw(SpriteBatch, position + new Vector2(animations[0].TileWidth / 2, animations[0].TileHeight), Color.White, 0, whirrScale, this.depth + 0.001f, true);

                    int yOffset = 0;
                    if (decay <= Global.FPS * 60)
                    {
                        yOffset = (int)((1 - decay / (Global.FPS * 60f)) * animations[6].Texture.Height);
                    }
                    // Same draining overlay as the base Draw, using animations[6] and drawn one
                    // 32-pixel tile higher.
                    SpriteBatch.Draw(animations[6].Texture, position + new Vector2(0, yOffset - 32), new Rectangle(0, yOffset, 32, animations[6].Texture.Height - yOffset), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, depth - 0.02f);
                }
            }
            // Uses the field depth, not the local one, and is drawn even after death.
            animations[1].Draw(SpriteBatch, position, Color.White, 0, 1, this.depth + 0.01f, false);
        }
    }
}
