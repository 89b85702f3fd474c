/*
 * Moves a projectile by a fixed velocity each update and tests a square hit box, one TileWidth on
 * each side at its position, against targets. A hit damages the first active Hittable it overlaps
 * and deactivates the projectile. Modules are tested afterwards whatever happened, so one update
 * can damage one of each, and friendly projectiles never damage modules. Destroy spawns a particle
 * and plays a sound for the hit.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Danger
{
    public class Projectile
    {
        private Animation[] animations;
        private Rectangle rectangle;
        private Vector2 position, velocity;
        private float depth;
        private int animationIndex, lifeSpan, power;
        private bool isPiercing, isActive, isFriendly = false;

        public bool IsActive { get { return isActive; } }
        public bool IsFriendly { get { return isFriendly; } set { isFriendly = value; } }
        public Rectangle Rectangle { get { return rectangle; } }
        
        public Projectile(Animation[] Animations, Vector2 Position, Vector2 Velocity, int Power)
        {
            animations = Animations;
            position = Position;
            velocity = Velocity;
            animationIndex = 0;
            power = Power;
            isActive = true;
        }

        public void Update(List<Hittable> Hittables, List<Module> Modules, Controller Control)
        {
            position += velocity;

            rectangle = new Rectangle((int)position.X, (int)position.Y, animations[0].TileWidth, animations[0].TileWidth);

            for (int i = 0; i < Hittables.Count; i++)
            {
                if (Hittables[i].IsActive && Hittables[i].CollisionRectangle.Intersects(rectangle))
                {
                    Hittables[i].Damage(power, Control);
                    isActive = false;
                    break;
                }
            }
            for (int i = 0; i < Modules.Count; i++)
            {
                if (Modules[i].IsLive && Modules[i].CollisionRectangle.Intersects(rectangle) && !isFriendly)
                {
                    Modules[i].Damage(power, Control);
                    isActive = false;
                    break;
                }
            }
            // Only the first animation advances here; Draw uses animationIndex, which stays 0 in
            // this class.
            animations[0].Update();
        }

        public void Draw(SpriteBatch SpriteBatch)
        {
            animations[animationIndex].Draw(SpriteBatch, position, Color.White, 0.0f, 1.0f, depth, false);
        }

        /// <summary>
        /// The second animation is rewound and handed to a new Particle, offset by -4 to 3 pixels
        /// per axis because Next's upper bound is exclusive. It is placed at a depth 0.01 below the
        /// projectile's and given ImageSpeed scaled by StripWidth over TileWidth.
        /// </summary>
        public void Destroy (Controller Control)
        {
            animations[1].ImageIndex = 0;
            Particle particle = new Particle(animations[1], position + new Vector2(Controller.random.Next(-4, 4), Controller.random.Next(-4, 4)), depth - 0.01f,
                animations[1].ImageSpeed * (animations[1].StripWidth / animations[1].TileWidth));
            Control.AddParticle(particle);
            // Power 2 plays "Hit1", power 1 plays "Hit0", and any other power plays no sound.
            if (power == 2) Controller.soundEffects["Hit1"].Play(1.0f, 0f, 0f);
            if (power == 1) Controller.soundEffects["Hit0"].Play(1.0f, 0f, 0f);
        }
    }
}
