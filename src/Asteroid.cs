/*
 * An asteroid spins at a fixed random rate and keeps a collision box 75% of its tile size, centred
 * on its position. It shows one hit frame each time it is damaged. On creation it cuts the
 * top-left frame of its sprite into pieces, using a mask chosen by tile height, and keeps them as
 * particles that follow it every update. When its decay reaches zero or below, it plays an
 * explosion and spawns either five shards or a random module. It then releases the pieces with
 * random velocities.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Danger
{
    public class Asteroid : Hittable
    {
        //position representes the center of the object
        //animation[0] is the main sprite, animation[1] are the little bits that come off of it, and animation[2] are particles
        protected Animation[] animations;
        protected Vector2 velocity;
        protected float rotation;
        protected float rotationSpeed;
        protected float depth;
        /// <summary>
        /// Holds one particle per distinct mask colour; they are built once in CreateParticles and
        /// handed to the controller only on destruction.
        /// </summary>
        protected List<Particle> deathParticles;

        public Asteroid(Animation[] Animations, Vector2 Position, int Decay)
            : base(Position, Animations[0].TileWidth, Animations[0].TileHeight, Decay)
        {
            animations = Animations;
            // Next(0, 360) / 100 is integer division giving 0 to 3, so the start angle is 0, π, 2π
            // or 3π.
            rotation = Controller.random.Next(0, 360) / 100 * MathHelper.Pi;
            // Integer division again: Next(-360, 360) / 100 gives -3 to 3 (truncated toward zero),
            // so each update turns by k·π/90 with k in that range, and k = 0 leaves the asteroid
            // still.
            rotationSpeed = Controller.random.Next(-360, 360) / 100 * MathHelper.Pi / 90;
            velocity = Vector2.Zero;
            depth = 0.21f;

            // The box is 75% of a tile, for example 48×48 for a 64 tile; Update recentres it
            // around position, which is the centre.
            collisionRectangle = new Rectangle((int)position.X, (int)position.Y, (int)(animations[0].TileWidth * 0.75f), (int)(animations[0].TileHeight * 0.75f));

            // Must run after animations and position are set, since the pieces are cut from
            // animations[0] and placed at position.
            CreateParticles();
        }
        public Asteroid(Animation[] Animations, Vector2 Position, Vector2 Velocity, int Decay)
            : base(Position, Animations[0].TileWidth, Animations[0].TileHeight, Decay)
        {
            animations = Animations;
            rotation = Controller.random.Next(0, 360) / 100 * MathHelper.Pi;
            rotationSpeed = Controller.random.Next(-360, 360) / 100 * MathHelper.Pi / 90;
            depth = 0.21f;
            velocity = Velocity;

            collisionRectangle = new Rectangle((int)position.X, (int)position.Y, (int)(animations[0].TileWidth * 0.75f), (int)(animations[0].TileHeight * 0.75f));

            CreateParticles();
        }
        /// <summary>
        /// Splits the top-left frame into one texture per mask region. A tile height of 64 or 128
        /// picks the medium or large mask; any other height keeps the small mask and a 32×32 clip.
        /// Both pixel arrays are sized from the mask, so the clip must be at least as large as it.
        /// </summary>
        protected void CreateParticles()
        {
            Texture2D splitMask = Controller.breakMask;
            // The 32×32 clip is made as the default and is disposed and replaced when a larger
            // size applies.
            Texture2D clippedTexture = ClipTexture(animations[0].Texture, new Rectangle(0, 0, 32, 32));

            if (animations[0].TileHeight == 64)
            {
                splitMask = Controller.breakMaskMedium;
                clippedTexture.Dispose();
                clippedTexture = ClipTexture(animations[0].Texture, new Rectangle(0, 0, 64, 64));
            }
            else if (animations[0].TileHeight == 128)
            {
                splitMask = Controller.breakMaskLarge;
                clippedTexture.Dispose();
                clippedTexture = ClipTexture(animations[0].Texture, new Rectangle(0, 0, 128, 128));
            }

            Color[] maskColorData = new Color[splitMask.Width * splitMask.Height];
            Color[] textureColorData = new Color[splitMask.Width * splitMask.Height];

            splitMask.GetData<Color>(maskColorData);
            clippedTexture.GetData<Color>(textureColorData);
            // The pixels have been copied out, so the clipped texture is no longer needed.
            clippedTexture.Dispose();

            deathParticles = new List<Particle>();

            int colorCount = 0;
            List<Color> colors = new List<Color> { };

            // The number of distinct mask colours becomes the number of pieces.
            for (int i = 0; i < maskColorData.Length; i++)
            {
                if (!colors.Contains(maskColorData[i]))
                {
                    colors.Add(maskColorData[i]);
                    colorCount++;
                }
            }

            Color[,] particleColors = new Color[colorCount, splitMask.Width * splitMask.Height];

            //iterate through each pixel of the mask
            for (int i = 0; i < maskColorData.Length; i++)
            {
                // The mask's red value divided by 10 picks the piece: red 0, 10 and 20 map to
                // pieces 0, 1 and 2. So red/10 must stay below the distinct colour count, or the
                // index is out of range. Each pixel lands in only one piece's row; the other rows
                // keep default Color there.
                particleColors[maskColorData[i].R / 10, i] = textureColorData[i];
            }

            for (int j = 0; j < particleColors.GetLength(0); j++)
            {
                // Each piece is a full mask-sized texture, so all pieces line up when drawn at the
                // same position.
                Texture2D particleTexture = new Texture2D(splitMask.GraphicsDevice, splitMask.Width, splitMask.Height);

                Color[] colorData = new Color[splitMask.Width * splitMask.Height];

                for (int k = 0; k < particleColors.GetLength(1); k++)
                {
                    colorData[k] = particleColors[j, k];
                }

                particleTexture.SetData<Color>(colorData);

                // Pieces are drawn 0.2 below the asteroid's depth.
                deathParticles.Add(new Particle(new Animation(particleTexture, Vector2.Zero, particleTexture.Width, particleTexture.Height, particleTexture.Width, particleTexture.Height, 0, false), position, depth - 0.2f, 1200));
            }
        }
        /// <summary>
        /// Copies a rectangle of pixels into a new texture that the caller owns and must dispose.
        /// The rectangle must lie inside Texture, or the source index runs past originalData.
        /// </summary>
        public Texture2D ClipTexture(Texture2D Texture, Rectangle ClipRectangle)
        {
            Color[] originalData = new Color[Texture.Width * Texture.Height];
            Color[] clippedData = new Color[ClipRectangle.Width * ClipRectangle.Height];
            Texture.GetData<Color>(originalData);

            for (int y = 0; y < ClipRectangle.Height; y++)
            {
                for (int x = 0; x < ClipRectangle.Width; x++)
                {
                    // The source index steps Texture.Width per row; for example, pixel (2,1) of a
                    // clip at (0,0) on a 128-wide texture reads index 130.
                    clippedData[x + y * ClipRectangle.Width] = originalData[ClipRectangle.X + x + (y + ClipRectangle.Y) * Texture.Width];
                }
            }

            Texture2D clippedTexture = new Texture2D(Texture.GraphicsDevice, ClipRectangle.Width, ClipRectangle.Height);
            clippedTexture.SetData<Color>(clippedData);

            return clippedTexture;
        }
        public override void Update()
        {
            rotation += rotationSpeed;
            
            for (int i = 0; i < deathParticles.Count; i++)
            {
                // new Vector2(f) sets both components, so the pieces sit half a tile up and left
                // of the centre, aligned with the sprite, wherever the asteroid is when they are
                // released.
                deathParticles[i].Position = position + new Vector2(-animations[0].TileHeight / 2);
            }

            base.Update();

            // The box is recentred after base.Update so it follows any movement made there; its
            // width and height carry over from the previous box.
            collisionRectangle = new Rectangle((int)position.X - collisionRectangle.Width / 2, (int)position.Y - collisionRectangle.Height / 2, collisionRectangle.Width, collisionRectangle.Height);
        }
        public override void Update(List<Hittable> Hittables)
        {
            rotation += rotationSpeed;

            for (int i = 0; i < deathParticles.Count; i++)
            {
                deathParticles[i].Position = position + new Vector2(-animations[0].TileHeight / 2);
            }

            base.Update();

            collisionRectangle = new Rectangle((int)position.X - collisionRectangle.Width / 2, (int)position.Y - collisionRectangle.Height / 2, collisionRectangle.Width, collisionRectangle.Height);
            // Runs after the box moves, so hits use this tick's position.
            CheckHittables(Hittables);
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            // A stopped sprite is not stepped, since speed 0 would step a frame every tick.
            if (animations[0].ImageSpeed != 0) animations[0].Update();
            animations[0].Draw(SpriteBatch, position, Color.White, rotation, 1f, depth, false);

            // A hit sets ImageSpeed to 1; once frame 1 has been drawn, the sprite goes back to
            // frame 0 and stops, so each hit shows one frame.
            if (animations[0].ImageIndex == 1)
            {
                animations[0].ImageIndex = 0;
                animations[0].ImageSpeed = 0;
            }

            base.Draw(SpriteBatch);
        }

        public override void Damage(int Power, Controller Control)
        {
            animations[0].ImageSpeed = 1;
            base.Damage(Power);

            if (decay <= 0)
            {
                Controller.soundEffects["Explosion2"].Play(1f, 0f, 0f);

                // Next(0, 5) gives 0 to 4, so only 4 passes: one chance in five of shards,
                // otherwise a module.
                if (Controller.random.Next(0, 5) > 3)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        // This local shadows the field; shards use slots 1 and 2.
                        Animation[] animations = new Animation[2] {this.animations[1], this.animations[2] };
                        // Each axis is Next(50)/10 - 2, from -2 to 2.9, halved to -1 to 1.45. The
                        // shard starts offset from the centre along its velocity, scaled by half
                        // the box width.
                        Vector2 projectileVelocity = new Vector2(Controller.random.Next(50) / 10f - 2, Controller.random.Next(50) / 10f - 2) / 2f;

                        Control.AddProjectile(new Projectile(animations, position + projectileVelocity * collisionRectangle.Width / 2, projectileVelocity, -60));
                    }
                }
                else
                {
                    // Uses the same spread divided by 8, from -0.25 to about 0.36 per axis.
                    Vector2 particleVelocity = new Vector2(Controller.random.Next(50) / 10f - 2, Controller.random.Next(50) / 10f - 2) / 8f;
                    Control.AddRandomModule(position, particleVelocity);
                }
    
                for (int i = 0; i < deathParticles.Count; i++)
                {
                    // (Next(20) - 10)/10 gives -1 to 0.9 per axis.
                    deathParticles[i].Velocity = new Vector2((Controller.random.Next(20) - 10) / 10f, (Controller.random.Next(20) - 10) / 10f);
                    Control.AddParticle(deathParticles[i]);
                }
            }
        }
    }
}
