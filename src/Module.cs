/*
 * Runs one ship part in one of two states: drifting freely until it touches a part already
 * attached to the pilot, or attached to the pilot at a fixed offset while its decay counter runs
 * down and is spent on anything it rams. The constructor used picks the starting state. Update
 * either moves and tries to snap the part, or pins it to the pilot and handles decay and
 * collisions. It then rebuilds the bounds and, on the frame the part stops being live, hurts the
 * Controller and releases the shatter particles that CreateParticles built once. Draw layers the
 * body, glow and a draining decay overlay from the animations array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Danger
{
    public class Module : Hittable
    {
        /// <summary>
        /// Base layer depth; overlays are drawn at small offsets from it and death particles at
        /// depth - 0.2.
        /// </summary>
        protected float depth = 0;

        /// <summary>
        /// Indexed by role in this class: 0 is the body (it also gives the size and the 32x32
        /// source for shatter pieces), 1 is always drawn, 2 is the glow and 3 is the decay overlay.
        /// </summary>
        protected Animation[] animations;
        public Vector2 Position { get { return position; } }
        /// <summary>
        /// Bounds rebuilt at the end of every Update from position and tile size; other modules
        /// read them through Rectangle during their own contact scans.
        /// </summary>
        protected Rectangle rectangle;
        public Rectangle Rectangle { get { return rectangle; } }
        protected Vector2 velocity;
        public Vector2 Velocity { get { return velocity; } }
        /// <summary>
        /// Pixel offset from Pilot.Position while clipped; after snapping it is a whole multiple of
        /// rectangle.Height on both axes.
        /// </summary>
        protected Vector2 offset;
        public Vector2 Offset { get { return offset; } }

        protected int animationIndex;
        protected int type;

        /// <summary>
        /// True once the part rides the pilot; only unclipped, live parts look for contact in
        /// Update.
        /// </summary>
        protected bool isClipped;
        public bool IsClipped { get { return isClipped; } }
        protected bool isLive;
        public bool IsLive { get { return isLive; } }

        /// <summary>
        /// Built once at construction; they track the part's position while it is live and are
        /// handed to the Controller when it dies.
        /// </summary>
        protected List<Particle> deathParticles;

        /// <summary>
        /// Starts attached: position is not set here, and the first Update pins it to
        /// Pilot.Position + offset.
        /// </summary>
        public Module(Animation[] Animations, Vector2 Offset, int Decay)
            : base(Vector2.Zero, Animations[0].TileWidth, Animations[0].TileHeight, Decay)
        {
            animations = Animations;

            offset = Offset;
            decay = Decay;

            animationIndex = 0;
            type = 0;
            isClipped = true;
            isLive = true;
            isActive = true;

            CreateParticles();
        }

        /// <summary>
        /// Starts drifting at Position with Velocity, unclipped, until contact with an attached
        /// part snaps it onto the grid.
        /// </summary>
        public Module(Animation[] Animations, Vector2 Position, Vector2 Velocity, int Decay, int Type)
            : base(Vector2.Zero, Animations[0].TileWidth, Animations[0].TileHeight, Decay)
        {
            animations = Animations;

            position = Position;
            velocity = Velocity;
            decay = Decay;

            animationIndex = 0;
            type = Type;
            isClipped = false;
            isLive = true;
            isActive = true;

            CreateParticles();
        }

        /// <summary>
        /// Cuts the body's top-left 32x32 area into pieces using Controller.breakMask, giving one
        /// full-size particle texture per piece. Every buffer is sized from the mask, so the mask
        /// and the clipped body must have the same dimensions.
        /// </summary>
        private void CreateParticles()
        {
            Color[] breakColors = new Color[Controller.breakMask.Width * Controller.breakMask.Height];
            Texture2D bodyTexture = ClipTexture(animations[0].Texture, new Rectangle(0, 0, 32, 32));
            Color[] bodyColors = new Color[Controller.breakMask.Width * Controller.breakMask.Height];
            Controller.breakMask.GetData<Color>(breakColors);
            bodyTexture.GetData<Color>(bodyColors);
            // Only the pixel array is needed after this, so the temporary clipped texture is
            // released at once.
            bodyTexture.Dispose();

            deathParticles = new List<Particle>();

            // Counts the distinct mask colours, one per piece, which sets the first dimension of
            // particleTextures.
            int colors = 0;
            List<Color> colorsUsed = new List<Color>();
            for (int i = 0; i < breakColors.Length; i++)
            {
                if (!colorsUsed.Contains(breakColors[i]))
                {
                    colorsUsed.Add(breakColors[i]);
                    colors++;
                }
            }

            Color[,] particleTextures = new Color[colors, Controller.breakMask.Width * Controller.breakMask.Height];
            for (int i = 0; i < breakColors.Length; i++)
            {
                // The mask's red channel picks the piece: R = 0 goes to piece 0 and R = 30 to
                // piece 3. Each R / 10 must stay below the distinct colour count. Pixels outside a
                // piece keep default Color, which is transparent.
                particleTextures[breakColors[i].R / 10, i] = bodyColors[i];
            }

            for (int i = 0; i < particleTextures.GetLength(0); i++)
            {
                Texture2D newTexture = new Texture2D(Controller.breakMask.GraphicsDevice, Controller.breakMask.Width, Controller.breakMask.Height);
                Color[] newColors = new Color[Controller.breakMask.Width * Controller.breakMask.Height];
                for (int k = 0; k < particleTextures.GetLength(1); k++)
                {
                    newColors[k] = particleTextures[i, k];
                }
                newTexture.SetData<Color>(newColors);
                // Each piece is a single-frame Animation covering the whole mask area, so every
                // piece starts out aligned with the body.
                deathParticles.Add(new Particle(new Animation(newTexture, Vector2.Zero, newTexture.Width, newTexture.Height, newTexture.Width, newTexture.Height, 0, false), position, depth - 0.2f, 20 * Global.FPS));
            }
        }

        /// <summary>
        /// Copies ClipRectangle out of Texture row by row into a new texture that the caller owns.
        /// For a 64-wide source and the clip (0,0,32,32), pixel (3,2) reads source index 3 + 2*64 =
        /// 131 and writes index 3 + 2*32 = 67. The rectangle must lie inside the texture.
        /// </summary>
        public Texture2D ClipTexture(Texture2D Texture, Rectangle ClipRectangle)
        {
            Color[] textureColors = new Color[Texture.Width * Texture.Height];
            Color[] newColors = new Color[ClipRectangle.Width * ClipRectangle.Height];
            Texture.GetData<Color>(textureColors);

            for (int y = 0; y < ClipRectangle.Height; y++)
            {
                for (int x = 0; x < ClipRectangle.Width; x++)
                {
                    newColors[x + y * ClipRectangle.Width] = textureColors[ClipRectangle.X + x + ((y + ClipRectangle.Y) * Texture.Width)];
                }
            }
            Texture2D newTexture = new Texture2D(Texture.GraphicsDevice, ClipRectangle.Width, ClipRectangle.Height);
            newTexture.SetData<Color>(newColors);
            return newTexture;
        }

        public virtual void Update(Controller Control, Camera Camera, List<Module> Modules, List<Hittable> Hittables, Pilot Pilot)
        {
            // Records liveness before this frame's changes, so the death handling at the end runs
            // only on the frame the part dies.
            bool wasLive = isLive;

            if (!isClipped)
            {
                if(isLive)
                {
                    // Attached parts move with the pilot, so contact is predicted from the part's
                    // motion relative to the pilot.
                    Vector2 realVelocity = velocity - Pilot.Velocity;
                    float top = float.MaxValue, bottom = float.MinValue, left = float.MaxValue, right = float.MinValue;
                    int topIndex = -1, bottomIndex = -1, leftIndex = -1, rightIndex = -1;

                    bool clipped = false;

                    // Horizontal scan among live, clipped parts other than this one that overlap
                    // it vertically. `left` ends as the left edge of the nearest such part whose
                    // left edge is at or right of this part's centre, with its index in
                    // rightIndex. `right` ends as the nearest right edge at or left of the centre,
                    // with its index in leftIndex.
                    for (int i = 0; i < Modules.Count; i++)
                    {
                        if (Modules[i].IsLive && Modules[i].isClipped && position != Modules[i].Position)
                        {
                            if (position.Y + rectangle.Height > Modules[i].Position.Y && position.Y < Modules[i].Position.Y + Modules[i].Rectangle.Height)
                            {
                                if (position.X + Rectangle.Width / 2 <= Modules[i].Position.X && left > Modules[i].Position.X)
                                {
                                    left = Modules[i].Position.X;
                                    rightIndex = i;
                                }
                                if (position.X + Rectangle.Width / 2 >= Modules[i].Position.X + Modules[i].Rectangle.Width && right < Modules[i].Position.X + Modules[i].Rectangle.Width)
                                {
                                    right = Modules[i].Position.X + Modules[i].Rectangle.Width;
                                    leftIndex = i;
                                }
                            }
                        }
                    }

                    // Snaps when this frame's relative step would carry the right edge onto
                    // `left`. Because `left` starts at float.MaxValue, the step cannot reach it
                    // when no part was found.
                    if (position.X + rectangle.Width < left && position.X + realVelocity.X + rectangle.Width >= left && left > float.MinValue)
                    {
                        position.X = left - rectangle.Width;
                        position.Y = Modules[rightIndex].Position.Y;
                        isClipped = true;
                        // Snaps to the grid in tile units by flooring. A difference of (-33, 64)
                        // with height 32 gives (-1.03, 2), which floors to (-2, 2), an offset of
                        // (-64, 64).
                        offset = (position - Pilot.Position) / rectangle.Height;
                        offset = new Vector2((float)(Math.Floor(offset.X)), (float)(Math.Floor(offset.Y))) * rectangle.Height;
                        position = Pilot.Position + offset;
                        velocity = Vector2.Zero;

                        Controller.modulesCollected++;
                        Controller.soundEffects["Clip0"].Play(1, 0, 0);


                        clipped = true;
                    }
                    else if (position.X > right && position.X + realVelocity.X <= right && right < float.MaxValue)
                    {
                        position.X = right;
                        position.Y = Modules[leftIndex].Position.Y;
                        isClipped = true;
                        offset = (position - Pilot.Position) / rectangle.Height;
                        offset = new Vector2((float)(Math.Floor(offset.X)), (float)(Math.Floor(offset.Y))) * rectangle.Height;
                        position = Pilot.Position + offset;
                        velocity = Vector2.Zero;

                        Controller.modulesCollected++;
                        Controller.soundEffects["Clip0"].Play(1, 0, 0);

                        clipped = true;
                    }

                    // After a snap the velocity is zero, so this move changes nothing.
                    position.X += velocity.X;

                    // Vertical contact is only checked when no horizontal snap happened, and it
                    // uses the X just moved to.
                    if (!clipped)
                    {
                        for (int i = 0; i < Modules.Count; i++)
                        {
                            if (Modules[i].IsLive && Modules[i].isClipped && position != Modules[i].Position)
                            {
                                if (position.X + rectangle.Width > Modules[i].Position.X && position.X < Modules[i].Position.X + Modules[i].Rectangle.Width)
                                {
                                    // `top` is the nearest top edge at or below this part's centre
                                    // (index in bottomIndex); `bottom` is the nearest bottom edge
                                    // at or above it (index in topIndex). The sentinels again rule
                                    // out snapping when nothing was found.
                                    if (position.Y + Rectangle.Height / 2 <= Modules[i].Position.Y && top > Modules[i].Position.Y)
                                        {
                                            top = Modules[i].Position.Y;
                                            bottomIndex = i;
                                        }
                                    if (position.Y + Rectangle.Height / 2 >= Modules[i].Position.Y + Modules[i].Rectangle.Height && bottom < Modules[i].Position.Y + Modules[i].Rectangle.Height)
                                        {
                                            bottom = Modules[i].Position.Y + Modules[i].Rectangle.Height;
                                            topIndex = i;
                                        }
                                }
                            }
                        }
                    
                        if (position.Y + realVelocity.Y + rectangle.Height >= top && top > float.MinValue)
                        {
                            position.Y = top - rectangle.Height;
                            position.X = Modules[bottomIndex].Position.X;
                            isClipped = true;
                            offset = (position - Pilot.Position) / rectangle.Height;
                            // Vertical snaps round instead of flooring: 0.98 tiles becomes 1.
                            // Math.Round sends halves to the even number, so 2.5 becomes 2.
                            offset = new Vector2((float)(Math.Round(offset.X)), (float)(Math.Round(offset.Y))) * rectangle.Height;
                            position = Pilot.Position + offset;
                            velocity = Vector2.Zero;

                            Controller.modulesCollected++;
                            Controller.soundEffects["Clip0"].Play(1, 0, 0);


                            clipped = true;
                        }
                        else if (position.Y + realVelocity.Y <= bottom  && bottom < float.MaxValue)
                        {
                            position.Y = bottom;
                            position.X = Modules[topIndex].Position.X;
                            isClipped = true;
                            offset = (position - Pilot.Position) / rectangle.Height;
                            offset = new Vector2((float)(Math.Round(offset.X)), (float)(Math.Round(offset.Y))) * rectangle.Height;
                            position = Pilot.Position + offset;
                            velocity = Vector2.Zero;

                            Controller.modulesCollected++;
                            Controller.soundEffects["Clip0"].Play(1, 0, 0);

                            clipped = true;
                        }

                        position.Y += velocity.Y;
                    }
                }
            }
            else
            {
                // The glow animation only advances while the part is attached and live.
                if (isLive) animations[2].Update();
                position = Pilot.Position + offset;

                // When decay reaches exactly zero, the part looks for an inactive part in the same
                // slot. If it finds one, it goes inactive itself but stays live; otherwise it
                // dies. The decrement then leaves -1, so neither decay branch runs again.
                if (decay == 0)
                {
                    for (int i = 0; i < Modules.Count; i++)
                    {
                        if (!Modules[i].IsActive && Modules[i].position == position)
                        {
                            isActive = false;
                        }
                    }

                    if (isActive)
                    {
                        isLive = false;
                    }
                    decay--;
                }
                else if (decay > 0)
                {
                    // Decay counts down one per update while attached, and collisions spend it
                    // faster.
                    decay--;
                    for (int i = 0; i < Hittables.Count; i++)
                    {
                        if (Hittables[i].IsActive && Hittables[i].CollisionRectangle.Intersects(new Rectangle((int)position.X, (int)position.Y, collisionRectangle.Width, collisionRectangle.Height)))
                        {
                            // The target's Decay is read before Damage is called, so the cost uses
                            // its value before the hit.
                            int modCost = Hittables[i].Decay;
                            Hittables[i].Damage(decay);
                            // The cost is the target's Decay times 10 seconds of updates: with FPS
                            // 60 and a Decay of 2, this part loses 1200.
                            decay -= modCost * 10 * Global.FPS;
                            Camera.SetTremor(3, new Vector2(2, 2), Global.FPS);
                            // Ramming can push decay to zero or below. The same slot check as the
                            // timeout then decides between going inactive and dying.
                            if (decay <= 0)
                            {
                                for (int j = 0; j < Modules.Count; j++)
                                {
                                    if (!Modules[j].IsActive && Modules[j].position == position)
                                    {
                                        isActive = false;
                                    }
                                }

                                if (isActive)
                                {
                                    isLive = false;
                                }
                            }
                        }
                    }
                }
            }

            // Rebuilt after movement so later scans and the hittable base work on this frame's
            // position.
            rectangle = new Rectangle((int)position.X, (int)position.Y, animations[0].TileWidth, animations[0].TileHeight);

            base.Update();

            if (!isLive && wasLive)
            {
                Control.Hurt();
                Controller.soundEffects["Damage0"].Play(1, 0, 0);
                for (int i = 0; i < deathParticles.Count; i++)
                {
                    // Next(20) gives 0..19, so each velocity component lies between -1.0 and 0.9.
                    deathParticles[i].Velocity = new Vector2((Controller.random.Next(20) - 10) / 10f, (Controller.random.Next(20) - 10) / 10f);
                    Control.AddParticle(deathParticles[i]);
                }
            }
            // Stored particles follow the module until the frame it dies, then scatter from there.
            if(wasLive)
            {
                for (int i = 0; i < deathParticles.Count; i++)
                {
                    deathParticles[i].Position = position;
                }
            }
        }

        /// <summary>
        /// Draws the body, glow and decay overlay only while live; animations[1] is drawn either
        /// way.
        /// </summary>
        public virtual void Draw(SpriteBatch SpriteBatch, Pilot Pilot)
        {
            if (isLive)
            {
                animations[animationIndex].Draw(SpriteBatch, position, Color.White, 0, 1, depth, false);

                if (isClipped)
                {
                    // Maps the pilot's vertical speed to a scale: velocity.Y of -Speed gives 1,
                    // rest gives 0.5 and +Speed gives 0. Values outside that range are not clamped
                    // here.
                    float glowScale = -Pilot.Velocity.Y / Pilot.Speed / 2f + 0.5f;

                    animations[2].Draw(SpriteBatch, position + new Vector2(animations[0].TileWidth / 2, animations[0].TileHeight), Color.White, 0, glowScale, depth + 0.001f, true);

                    int yOffset = 0;
                    if (decay <= Global.FPS * 60)
                    {
                        // During the last 60 * Global.FPS updates of decay, the overlay drains
                        // from the top: with FPS 60 and decay 1800, half of its height is cut
                        // away.
                        yOffset = (int)((1 - decay / (Global.FPS * 60f)) * animations[3].Texture.Height);
                    }
                    // The source skips the top yOffset rows and the drawing is shifted down by the
                    // same amount, so the bottom of the overlay stays fixed while the top shrinks.
                    SpriteBatch.Draw(animations[3].Texture, position + new Vector2(0, yOffset), new Rectangle(0, yOffset, 32, animations[3].Texture.Height - yOffset), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, depth - 0.001f);

                }
            }

            animations[1].Draw(SpriteBatch, position, Color.White, 0, 1, depth + 0.01f, false);
        }
    }
}
