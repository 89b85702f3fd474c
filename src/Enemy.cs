/*
 * An enemy steps its main animation each update and keeps a full-tile collision box with its
 * corner at position. Slot 0 is normal, 1 and 2 are shard pieces, 3 is the explosion and 4 is the
 * hit frame. Damage selects the hit frame, which Draw shows once; at zero decay it spawns three
 * shards, plays a sound and adds the explosion.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Danger;

namespace Danger
{
    public class Enemy : Hittable
    {
        protected Animation[] animations;
        protected Vector2 velocity;
        protected float depth;

        protected int animationIndex = 0;

        public Enemy(Animation[] Animations, Vector2 Position, int Decay)
            : base(Position, Animations[0].TileWidth, Animations[0].TileHeight, Decay)
        {
            animations = Animations;
            velocity = Vector2.Zero;
            depth = 0.201f;
            // Unlike Asteroid, the box is full tile size with position as its top-left corner.
            collisionRectangle = new Rectangle((int)position.X, (int)position.Y, animations[0].TileWidth, animations[0].TileHeight);
        }

        public override void Update()
        {
            base.Update();
            animations[0].Update();

            // Width and height carry over; only the corner follows position.
            collisionRectangle = new Rectangle((int)position.X, (int)position.Y, collisionRectangle.Width, collisionRectangle.Height);
        }
        public override void Update(List<Hittable> Hittables)
        {
            base.Update();
            animations[0].Update();

            collisionRectangle = new Rectangle((int)position.X, (int)position.Y, collisionRectangle.Width, collisionRectangle.Height);
            // Runs after the box moves, so hits use this tick's position.
            CheckHittables(Hittables);
        }
        public override void Draw(SpriteBatch SpriteBatch)
        {
            animations[animationIndex].Draw(SpriteBatch, position, Color.White, 0, 1, depth, false);
            
            // Slot 4 is drawn once, then drawing returns to slot 0.
            if (animationIndex == 4)
            {
                animationIndex = 0;
            }
            base.Draw(SpriteBatch);
        }

        public override void Damage(int Power, Controller Control)
        {
            animationIndex = 4; 
            base.Damage(Power);

            if (decay <= 0)
            {
                //Center positions of projectile are calculated, aka the velocity
                for (int i = 0; i < 3; i++)
                {
                    Animation[] animations = new Animation[2] { this.animations[1], this.animations[2] };
                    Vector2 projectileVelocity = new Vector2(Controller.random.Next(50) / 10f - 2, Controller.random.Next(50) / 10f - 2) / 2f;

                    Control.AddProjectile(new Projectile(animations, position + projectileVelocity * collisionRectangle.Width / 2, projectileVelocity, -60));
                }

                // The same slot 3 instance goes to every explosion particle, so it is rewound
                // first.
                animations[3].ImageIndex = 0;
                Controller.soundEffects["Explosion0"].Play(1f, 0f, 0f);
                // The particle is offset (16, 16) from the corner and drawn 0.13 below the enemy.
                Control.AddParticle(new Particle(animations[3], position + new Vector2(16, 16), depth - 0.13f, 16));
            }
        }

    }
}
