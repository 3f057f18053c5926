namespace Utilities
{
    using System;
    using App.Core;
    using Newtonsoft.Json;
    using Engine;

    /****************************************************************************/
    /****************************************************************************/
    /// <summary>
    /// Particle System.
    /// </summary>
    /// @anchor Ch_ParticleSystem
    /****************************************************************************/
    /****************************************************************************/
    public class ParticleSystem
    {
        /************************************************************************/
        /// @name Public Member Variables
        /// @{
        /************************************************************************/
        public const float MinScale = 0.001f; //! Lower clamp for lifetime and speed.
        public const float MaxScale = 10000f; //! Upper clamp for lifetime, speed and size.
        public const float MinSize = 0.0001f; //! Lower clamp for size.
        public const float MaxSize = 10000f;
        public const float MinLifetime = 0.001f;
        public const float MaxValue = 10000f;
        public const int ModeNone = 0; //! Random offset on each axis.
        public const int ModeOnce = 1; //! Random point inside a disc.
        public const int ModeContinuous = 2; //! Random point on the edge of a disc.
        public const float InactiveAge = -1f; //! Age of a particle that is not alive.
        /// @}

        /************************************************************************/
        /************************************************************************/
        /*################### PRIVATE ###################*/
        /// @cond SHOW_PRIVATE
        /************************************************************************/
        int maxParticles = 0;	//! the number of particles stored here.

        EmitterParms parms		= null;
        Particle[] particles	= null;

        /// @var created
        /// True if our system has been created, False otherwise.
        bool created		= false;
        /// @var suspendEmission
        /// True to hold back the emission of new particles.
        bool suspendEmission     = false;
        /// @var lastUpdateTime
        /// Time of the last particle update.
        float lastUpdateTime	= 0f;
        /// @var lastEmitTime
        /// Time of the last emission.
        float lastEmitTime    = 0f;

        /// @var aliveCount
        /// Number of alive particles.
        uint aliveCount     = 0u;

        /// @var emitCarry
        /// Fraction of a particle carried over to the next emission.
        float emitCarry	= 0f;
        /// @var lifetimeVariation
        /// Lifetime variation.
        float lifetimeVariation	= 0f;
        /// @var opacityVariation
        /// Opacity variation.
        float opacityVariation	= 0f;
        /// @var colourVariation
        /// Colour variation per channel.
        float[] colourVariation	= new float[3];
        /// @var sizeVariation
        /// Size variation.
        float sizeVariation	= 0f;
        /// @var lastOrigin
        /// Last emitter position.
        Microsoft.Xna.Framework.Vector3 lastOrigin = Microsoft.Xna.Framework.Vector3.Zero;

        /// @var speedVariation
        /// Speed variation.
        float speedVariation = 0f;

        /// @var attractPoint
        /// Attraction point.
        Microsoft.Xna.Framework.Vector3 attractPoint = Microsoft.Xna.Framework.Vector3.Zero;
        /// @var attractDirection
        /// Attraction vector.
        Microsoft.Xna.Framework.Vector3 attractDirection = Microsoft.Xna.Framework.Vector3.Zero;

        int spreadWarningCount = 0;

        DisplayProfile host = null;

        App.Widgets.Backdrop quadList = null;

        /// @endcond
        /************************************************************************/
        /****************************************************************************/
        /////@name Public Methods
        /////@{
        /****************************************************************************/

        public bool IsCreated()  {
            if (created) { return true; }
            return false;
        }

        public EmitterParms GetParms() { return parms; }

        public Microsoft.Xna.Framework.Vector3 GetEmitPosition()   {
            return lastOrigin;
        }

        public void SetEmitPosition(Microsoft.Xna.Framework.Vector3 position)  {
            lastOrigin = position;
        }

        public int GetParticleCount() { return maxParticles; }

        public Particle[] GetParticles(bool allowNull = false)   {
            Log2.LogCondition((allowNull || particles != null), "");
            return particles;
        }

        /****************************************************************************/
        /// <summary>
        /// Create a new particle out of the emitter.
        /// </summary>
        /// <param name="elapsed">Time counter. Must be time that we have run the emitter.</param>
        /// <returns>New particle.</returns>
        /// <remarks>Do not use externally.</remarks>
        /****************************************************************************/
        public Particle EmitParticle(float elapsed)  {
            if (!created || particles == null) {
                Log2.LogStep("Bad Parent");
                return new Particle();
            }

            // SpreadFactor divides every spread offset below, so zero or a negative value would
            // give infinite or mirrored positions. Such particles come back as default structs
            // instead.
            if (parms.SpreadFactor <= 0f) {
                Log2.LogStep("Parent spread factor <= 0");
                return new Particle();
            }

            // elapsed divides the origin step below. Zero would make the step infinite, so a
            // particle marked as not alive is returned instead.
            if (elapsed <= 0f) {
                Log2.LogStep("time counter<= 0");
                Particle unused = new Particle();
                unused.Age = InactiveAge;
                return unused;
            }

            Microsoft.Xna.Framework.Vector3 step;
            float spin, launch, speed;
            Particle particle = new Particle();

            particle.Age = 0f;

            // This writes into the shared parms. Lifetime therefore always holds the base lifetime
            // of the most recently emitted particle, not a fixed setting.
            parms.Lifetime = TimeUtil.A(parms.LifetimeMin, parms.LifetimeMax, false);

            //Generate particle lifetime (variation with offset), if it is less than or = 0 cut it off.
            particle.Lifetime = parms.Lifetime + TimeUtil.A(lifetimeVariation);
            TimeUtil.a(ref particle.Lifetime, MinScale, MaxScale);
            // Lifetime must stay positive because every per-second rate below is divided by it.
            if (particle.Lifetime <= 0f) {
                particle.Lifetime = 0.01f;
            }

            //! Calculate per second changes...
            if (parms.HasAcceleration) {
                particle.Acceleration = MathUtil.a(parms.AccelerationRange);
            } else {
                particle.Acceleration = Microsoft.Xna.Framework.Vector3.Zero;
            }

            if (parms.HasVelocityScale) {
                particle.InitialSpeed = MathUtil.a(parms.VelocityScaleRange);
            } else {
                particle.InitialSpeed = Microsoft.Xna.Framework.Vector3.Zero;
            }

            if (parms.HasDrift) {
                particle.Drift = MathUtil.a(parms.DriftRange);
            } else {
                particle.Drift = Microsoft.Xna.Framework.Vector3.Zero;
            }

            if (parms.HasTurn) {
                particle.Turn = MathUtil.a(parms.TurnRange);
            } else {
                particle.Turn = Microsoft.Xna.Framework.Vector3.Zero;
            }

            if (parms.HasSwirl) {
                particle.Swirl = MathUtil.a(parms.SwirlRange);
            } else {
                particle.Swirl = Microsoft.Xna.Framework.Vector3.Zero;
            }

            //! Generate particle colour.
            for (int channel = 0; channel < 3; channel++) {
                if (!parms.RandomStartColour) {
                    particle.Colour.A(channel, parms.StartColourMin.A(channel) + TimeUtil.A(colourVariation[channel]));
                } else {
                    float value;
                    if (parms.StartColourMin.A(channel) < parms.StartColourMax.A(channel)) {
                        value = TimeUtil.A(parms.StartColourMin.A(channel), parms.StartColourMax.A(channel), false);
                    } else {
                        value = TimeUtil.A(parms.StartColourMax.A(channel), parms.StartColourMin.A(channel), false);
                    }
                    particle.Colour.A(channel, value + TimeUtil.A(colourVariation[channel]));
                }
            }
            particle.Colour.A = 1f;
            particle.StartColour.a();

            particle.Colour.B();

            //! Generate per second colour change.
            for (int channel = 0; channel < 3; channel++) {
                if (!parms.RandomEndColour) {
                    // The stored value is a rate per second, not a colour. For example, start 0.2,
                    // end 1.0 and lifetime 2 give 0.4 per second, so the channel reaches its end
                    // value when the particle dies.
                    particle.EndColour.A(channel, (parms.EndColourMin.A(channel) - particle.Colour.A(channel)) / particle.Lifetime);
                } else {
                    float value;
                    if (parms.EndColourMin.A(channel) < parms.EndColourMax.A(channel)) {
                        value = TimeUtil.A(parms.EndColourMin.A(channel), parms.EndColourMax.A(channel), false);
                    } else {
                        value = TimeUtil.A(parms.EndColourMax.A(channel), parms.EndColourMin.A(channel), false);
                    }
                    particle.EndColour.A(channel, (value - particle.Colour.A(channel)) / particle.Lifetime);
                }
            }

            //! Generate opacity and its rate.
            particle.Opacity = parms.FadeStart + TimeUtil.A(opacityVariation);
            TimeUtil.a(ref particle.Opacity, 0f, 1f);
            // Same rate rule as the colour. For example, opacity 1.0, FadeEnd 0 and lifetime 4
            // give -0.25 per second. The clamp above keeps the starting opacity within 0..1.
            particle.OpacityRate = (parms.FadeEnd - particle.Opacity) / particle.Lifetime;

            //! Generate size and its rate.
            particle.Size = parms.SizeStart + TimeUtil.A(sizeVariation);
            TimeUtil.a(ref particle.Size, MinSize, MaxScale);
            // The size is clamped before the rate is taken, so the rate runs from the clamped size
            // to SizeEnd over the lifetime.
            particle.SizeRate = (parms.SizeEnd - particle.Size) / particle.Lifetime;

            //! Interpolate between the last and the current origin.
            step.X = (parms.Origin.X - lastOrigin.X) / elapsed;
            step.Y = (parms.Origin.Y - lastOrigin.Y) / elapsed;
            step.Z = (parms.Origin.Z - lastOrigin.Z) / elapsed;

            particle.Position.X = lastOrigin.X + step.X * TimeUtil.A(elapsed);
            particle.Position.Y = lastOrigin.Y + step.Y * TimeUtil.A(elapsed);
            particle.Position.Z = lastOrigin.Z + step.Z * TimeUtil.A(elapsed);

            if (parms.SpreadMode == ModeNone) {
                //! Random offset on each axis...
                particle.Position.X += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, false) / parms.SpreadFactor;
                particle.Position.Y += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, false) / parms.SpreadFactor;
                particle.Position.Z += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, false) / parms.SpreadFactor;
            } else if (parms.SpreadMode == ModeOnce || parms.SpreadMode == ModeContinuous) {
                // The ring radius is the spread width over the factor. For example, SpreadMin 2,
                // SpreadMax 10 and factor 2 give radius 4. ModeContinuous keeps this full radius
                // (edge of the disc); ModeOnce scales it further below.
                float radius = (parms.SpreadMax - parms.SpreadMin) / parms.SpreadFactor;
                // 6.2831855 is two pi, a full turn in radians.
                float angle = TimeUtil.A(6.2831855f);
                if (parms.SpreadMode == ModeOnce) {
                    radius = TimeUtil.A(radius);
                }
                //! Disc variation.
                particle.Position.X += (float)Math.Cos(angle) * radius;
                particle.Position.Y += (float)Math.Sin(angle) * radius;
            } else if (parms.SpreadMode == 3) {
                //! Rectangle edges...
                int side = DataHelpers.RandomBelow(4);
                if (side == 0) {
                    particle.Position.X += parms.SpreadMin / parms.SpreadFactor;
                    particle.Position.Y += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, false) / parms.SpreadFactor;
                } else if (side == 1) {
                    particle.Position.X += parms.SpreadMax / parms.SpreadFactor;
                    particle.Position.Y += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, false) / parms.SpreadFactor;
                } else if (side == 2) {
                    particle.Position.X += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, false) / parms.SpreadFactor;
                    particle.Position.Y += parms.SpreadMin / parms.SpreadFactor;
                } else {
                    particle.Position.X += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, false) / parms.SpreadFactor;
                    particle.Position.Y += parms.SpreadMax / parms.SpreadFactor;
                }
            } else if (parms.SpreadMode == 4) {
                //! Uniform x axis location...
                particle.Position.X += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, true) / parms.SpreadFactor;
            } else if (parms.SpreadMode == 5) {
                //! Uniform y axis location...
                particle.Position.Y += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, true) / parms.SpreadFactor;
            } else if (parms.SpreadMode == 6) {
                //! Uniform x\z axis location...
                particle.Position.X += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, true) / parms.SpreadFactor;
                particle.Position.Z += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, true) / parms.SpreadFactor;
            } else if (parms.SpreadMode == 7) {
                //! Uniform y\z axis location...
                particle.Position.Y += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, true) / parms.SpreadFactor;
                particle.Position.Z += TimeUtil.A(parms.SpreadMin, parms.SpreadMax, true) / parms.SpreadFactor;
            } else if (parms.SpreadMode == 8) {
                //! Within shape points...
                if (parms.ShapePoints != null && parms.ShapePoints.Length > 1 && parms.ShapeWidth > 0 && parms.ShapeHeight > 0) {
                    int index = DataHelpers.RandomBelow(parms.ShapePoints.Length);
                    // The point is mapped to 0..1 inside the shape bounds, then onto
                    // SpreadMin..SpreadMax. For example, X 15 with min X 10 and width 20 gives
                    // 0.25. With range 8 and SpreadMin 2 that is 4, and divided by factor 2 it is
                    // 2.
                    float normX = parms.ShapePoints[index].X - parms.ShapeMinX;
                    normX /= parms.ShapeWidth;
                    float normY = parms.ShapePoints[index].Y - parms.ShapeMinY;
                    normY /= parms.ShapeHeight;
                    float range = parms.SpreadMax - parms.SpreadMin;
                    particle.Position.X += ((normX * range) + parms.SpreadMin) / parms.SpreadFactor;
                    particle.Position.Y += ((normY * range) + parms.SpreadMin) / parms.SpreadFactor;
                } else if (spreadWarningCount < 3) {
                    Log2.LogStep("No spread entries");
                    spreadWarningCount++;
                }
            }

            // The current origin is remembered as the start of the next interpolation. This must
            // come after the spread code, which reads the old value.
            lastOrigin.X = parms.Origin.X;
            lastOrigin.Y = parms.Origin.Y;
            lastOrigin.Z = parms.Origin.Z;

            //! Collect direction variations...
            spin = TimeUtil.A(6.2831855f);
            // 0.017453292 converts degrees to radians.
            launch = TimeUtil.A(parms.LaunchAngle) * 0.017453292f;
            // The launch angle is measured from the X axis, and spin turns the direction around X.
            // Each axis is then scaled by its own InitialSpeed component, so a zero component
            // removes motion on that axis.
            particle.Velocity.X = (float)(Math.Cos(launch) * particle.InitialSpeed.X);
            particle.Velocity.Y = (float)(Math.Sin(launch) * Math.Cos(spin) * particle.InitialSpeed.Y);
            particle.Velocity.Z = (float)(Math.Sin(launch) * Math.Sin(spin) * particle.InitialSpeed.Z);

            speed = parms.Speed + TimeUtil.A(speedVariation);
            // The clamp keeps speed at least MinScale, so velocity keeps its direction even with a
            // negative configured speed.
            TimeUtil.a(ref speed, MinScale, MaxScale);
            particle.Velocity.X *= speed;
            particle.Velocity.Y *= speed;
            particle.Velocity.Z *= speed;

            particle.Attraction = TimeUtil.A(parms.AttractMin, parms.AttractMax, false);

            if (parms.HasOscillation) {
                for (int axis = 0; axis < 3; axis++) {
                    if (parms.OscillationModes[axis] > 0) {
                        float offset = 0f;
                        switch (parms.OscillationModes[axis]) {
                        case 1:
                        case 4:
                        case 5:
                            offset = (float)Math.Sin(parms.OscillationPhases[axis]);
                            // Modes 4 and 5 square the sine, so mode 4 stays at or above zero and
                            // mode 5 stays at or below zero.
                            if (parms.OscillationModes[axis] >= 4) {
                                offset *= offset;
                                if (parms.OscillationModes[axis] == 5) {
                                    offset = -offset;
                                }
                            }
                            break;
                        case 2:
                            offset = (float)Math.Cos(parms.OscillationPhases[axis]);
                            break;
                        case 3:
                            // Tangent is unbounded near a quarter turn, so mode 3 can push a
                            // particle very far.
                            offset = (float)Math.Tan(parms.OscillationPhases[axis]);
                            break;
                        }
                        // The oscillation offset is applied once at spawn only. Update advances
                        // the phases, but particles do not re-read them.
                        offset *= parms.OscillationScale.A(axis).BHA;
                        switch (axis) {
                        case 0:
                            particle.Position.X += offset;
                            break;
                        case 1:
                            particle.Position.Y += offset;
                            break;
                        case 2:
                            particle.Position.Z += offset;
                            break;
                        }
                    }
                }
            }

            // A particle created in the emitting state fades in on ElapsedTime in UpdateParticle
            // instead of using its opacity rate.
            particle.IsEmitting = parms.StartAlive;
            particle.ElapsedTime = 0f;

            return particle;
        }

        /****************************************************************************/
        /// <summary>
        /// Move and age a particle.
        /// </summary>
        /// <param name="particle">Particle to update.</param>
        /// <param name="delta">Time Counter</param>
        /// <returns>True if the particle should remain during the next system run, False otherwise.</returns>
        /// <remarks>Do not use externally.</remarks>
        /****************************************************************************/
        public bool UpdateParticle(ref Particle particle, float delta)  {
            if (!created || particles == null) {
                Log2.LogStep("Bad Parent");
                return false;
            }

            //! See if particle has finished its life...
            particle.Age += delta;
            // An age of InactiveAge marks the slot as free. Update reuses only such slots, and
            // Draw skips them.
            if (particle.Age >= particle.Lifetime) {
                particle.Age = InactiveAge; /// Out of life.
                return false;
            }

            //! Collect previous position.
            particle.PreviousPosition.X = particle.Position.X;
            particle.PreviousPosition.Y = particle.Position.Y;
            particle.PreviousPosition.Z = particle.Position.Z;

            //! Update position.
            particle.Position.X += particle.Velocity.X * delta;
            particle.Position.Y += particle.Velocity.Y * delta;
            particle.Position.Z += particle.Velocity.Z * delta;

            //! Update velocity.
            particle.Velocity.X += particle.Acceleration.X * delta;
            particle.Velocity.Y += particle.Acceleration.Y * delta;
            particle.Velocity.Z += particle.Acceleration.Z * delta;

            if (parms.AttractToTarget) {
                //! Attraction direction change.
                attractPoint.X = parms.Origin.X; attractPoint.Y = parms.Origin.Y; attractPoint.Z = parms.Origin.Z;
                if (parms.AttractAxes.X) {
                    attractDirection.X = attractPoint.X - particle.Position.X;
                } else {
                    attractDirection.X = 0f;
                }
                if (parms.AttractAxes.Y) {
                    attractDirection.Y = attractPoint.Y - particle.Position.Y;
                } else {
                    attractDirection.Y = 0f;
                }
                if (parms.AttractAxes.Z) {
                    attractDirection.Z = attractPoint.Z - particle.Position.Z;
                } else {
                    attractDirection.Z = 0f;
                }
                // Normalizing a zero vector would give NaN components, so a particle already on
                // the target on all enabled axes gets no pull.
                if (attractDirection != Microsoft.Xna.Framework.Vector3.Zero) {
                    attractDirection.Normalize();
                }
                //! Update velocity.
                particle.Velocity.X += attractDirection.X * particle.Attraction * delta;
                particle.Velocity.Y += attractDirection.Y * particle.Attraction * delta;
                particle.Velocity.Z += attractDirection.Z * particle.Attraction * delta;
            }

            if (parms.HasDrift) {
                // Drift rotates the position about the world origin, not about the emitter.
                Microsoft.Xna.Framework.Matrix rotation = Microsoft.Xna.Framework.Matrix.CreateFromYawPitchRoll(particle.Drift.X * delta, particle.Drift.Y * delta, particle.Drift.Z * delta);
                particle.Position = Microsoft.Xna.Framework.Vector3.Transform(particle.Position, rotation);
            }

            if (parms.HasTurn) {
                Microsoft.Xna.Framework.Matrix rotation = Microsoft.Xna.Framework.Matrix.CreateFromYawPitchRoll(particle.Turn.X * delta, particle.Turn.Y * delta, particle.Turn.Z * delta);
                // Turn rotates only the velocity, so it bends the path without moving the particle
                // this step.
                particle.Velocity = Microsoft.Xna.Framework.Vector3.Transform(particle.Velocity, rotation);
            }

            //! Update particle colour...
            particle.Colour.R += particle.EndColour.R * delta;
            particle.Colour.G += particle.EndColour.G * delta;
            particle.Colour.B += particle.EndColour.B * delta;

            //! Update particle size...
            particle.Size += particle.SizeRate * delta;

            if (particle.IsEmitting) {
                particle.ElapsedTime += delta;
                // Once the fade-in time reaches FadeStart, the particle switches to normal fading.
                // Opacity starts from the elapsed time, and the rate is recomputed so that FadeEnd
                // is reached exactly at the end of life.
                if (particle.ElapsedTime >= parms.FadeStart) {
                    particle.IsEmitting = false;
                    particle.Opacity = particle.ElapsedTime;
                    if (particle.Lifetime > particle.Age) {
                        particle.OpacityRate = (parms.FadeEnd - particle.Opacity) / (particle.Lifetime - particle.Age);
                    }
                }
                // While emitting, alpha follows the elapsed time directly, for example 0.3 seconds
                // gives alpha 0.3.
                particle.Colour.A = particle.ElapsedTime;
                particle.StartColour.A = particle.ElapsedTime;
            } else {
                particle.Opacity += particle.OpacityRate * delta;
                particle.Colour.A = particle.Opacity;
                particle.StartColour.A = particle.Opacity;
            }

            particle.Colour.B();

            /// New position calculated.
            return true;
        }

        /// @}

        /****************************************************************************/
        /****************************************************************************/
        /////@name Public Methods
        /////@{
        /****************************************************************************/

        public ParticleSystem(DisplayProfile owner)  {
            // The host must be non-null. Create and Draw read host.RenderState without a check.
            host = owner;
            Reset();
        }

        /****************************************************************************/
        /// <summary>
        /// Remove all values from particle system.
        /// </summary>
        /// @details The quad list is not released here.
        /****************************************************************************/
        public void Reset()  {
            // Reset keeps the quad list. Release decides whether to free it.
            particles = null;
            maxParticles = 0;
            parms = new EmitterParms();
            particles = null;
            created = false;
            suspendEmission = false;
            aliveCount = 0;
            lastUpdateTime = 0f;
            lastEmitTime = 0f;
            emitCarry = 0f;
            lifetimeVariation = 0f;
            for (int channel = 0; channel < 3; channel++) {
                colourVariation[channel] = 0f;
            }
            opacityVariation = 0f;
            sizeVariation = 0f;
            lastOrigin = Microsoft.Xna.Framework.Vector3.Zero;
            speedVariation = 0f;
            attractPoint = Microsoft.Xna.Framework.Vector3.Zero;
            attractDirection = Microsoft.Xna.Framework.Vector3.Zero;
        }

        /****************************************************************************/
        /// <summary>
        /// Create the system.
        /// </summary>
        /// <param name="count">Maximum number of particles allowed for simulation.</param>
        /// <param name="source">Particle System Configuration. Values copied locally for later use.</param>
        /// <param name="recreate">True to release and recreate an already created system.</param>
        /// <returns>True on success, False otherwise.</returns>
        /// @details See \ref Ch_ParticleSystem "Particle System" for more details.
        /****************************************************************************/
        public bool Create(int count, EmitterParms source, bool recreate)  {
            if (source == null) {
                Log2.LogStep("No parms");
                return false;
            }
            if (count <= 0) {
                Log2.LogStep("Bad num max particles [" + count.ToString() + "]");
                return false;
            }
            // Recreating needs an explicit flag so that a live system is not silently thrown away.
            if (created && !recreate) {
                Log2.LogStep("System already created");
                return false;
            }
            if (created) {
                // A recreate always frees the quad list too. It is rebuilt below only when host.RenderState
                // allows.
                Release(true);
            }

            // The configuration is copied, so later edits to source do not reach this system.
            // Changes must be made through GetParms.
            parms = new EmitterParms();

            parms.CopyFrom(source);

            maxParticles = count;

            // Starting from the source origin keeps the first emission from interpolating away
            // from the zero vector.
            lastOrigin = source.Origin;

            particles = new Particle[count];
            created = true;

            // created must already be true here, because both calls return early otherwise.
            ResetParticles();
            RefreshDrawFlags();

            // Without a usable host.RenderState no quad list exists, and DrawQuads then logs and draws
            // nothing.
            if (host.RenderState != null && host.RenderState.R()) {
                CreateQuadList();
            }

            return true;
        }

        /****************************************************************************/
        /// <summary>
        /// Create all particles.
        /// </summary>
        /// <returns>True on success, False otherwise.</returns>
        /****************************************************************************/
        public bool ResetParticles()  {
            if (!created || particles == null) {
                Log2.LogNoteR(null);
                return false;
            }
            for (int index = 0; index < maxParticles; index++) {
                particles[index] = new Particle();
                // Every slot starts free, so the first Update can emit into all of them.
                particles[index].Age = InactiveAge;
            }
            return true;
        }

        /****************************************************************************/
        /// <summary>
        /// Set the flags telling which ranges are used.
        /// </summary>
        /****************************************************************************/
        public void RefreshDrawFlags()  {
            if (!created) { return; }
            parms.HasAcceleration = MathUtil.A(parms.AccelerationRange);
            parms.HasVelocityScale = MathUtil.A(parms.VelocityScaleRange);
            parms.HasDrift = MathUtil.A(parms.DriftRange);
            parms.HasSwirl = MathUtil.A(parms.SwirlRange);
            parms.HasTurn = MathUtil.A(parms.TurnRange);
            // Only a non-zero oscillation mode turns oscillation on. The speed and scale ranges
            // alone do not.
            if (parms.OscillationModes[0] != 0 || parms.OscillationModes[1] != 0 || parms.OscillationModes[2] != 0) {
                parms.HasOscillation = true;
            } else {
                parms.HasOscillation = false;
            }
        }

        /****************************************************************************/
        /// <summary>
        /// Remove all particles of the current system.
        /// </summary>
        /// <param name="releaseQuads">True to release the quad list, False otherwise.</param>
        /****************************************************************************/
        public void Release(bool releaseQuads)  {
            if (!created && particles != null) {
                Log2.LogStep("Particles exist, but not created");
            }
            particles = null;

            if (releaseQuads) {
                ReleaseQuadList();
            } else if (quadList != null) {
                Log2.LogStep("Quad list was not released.");
                quadList = null;
            }

            Reset();
        }

        /// @}

        /******************************************************************/
        /******************************************************************/
        /*################### private ###################*/
        /// @cond SHOW_PRIVATE
        /******************************************************************/

        /****************************************************************************/
        /// <summary>
        /// Create the quad list.
        /// </summary>
        /// <returns>True on success, False otherwise.</returns>
        /// <remarks>Do not use externally.</remarks>
        /****************************************************************************/
        public bool CreateQuadList()  {
            if (maxParticles <= 0) {
                Log2.LogNoteR(null);
                return false;
            }
            if (quadList != null) {
                Log2.LogStep("Quad list already exists.");
                ReleaseQuadList();
            }
            // The quad list takes a short count. maxParticles is lowered to match, so loops never
            // index beyond the quads, even though the particle array keeps its original length.
            if (maxParticles > short.MaxValue) {
                Log2.LogStep("Too many particles. Reducing...");
                maxParticles = short.MaxValue;
            }
            quadList = new App.Widgets.Backdrop(host, App.Widgets.Backdrop.QuadListMode.BMk, (short)maxParticles, null);
            return true;
        }

        /****************************************************************************/
        /// <summary>
        /// Release the quad list.
        /// </summary>
        /// <remarks>Do not use externally.</remarks>
        /****************************************************************************/
        public void ReleaseQuadList()  {
            if (quadList != null) {
                quadList.C();
                quadList = null;
            }
        }

        /****************************************************************************/
        /// <summary>
        /// Update the particles and emit new ones.
        /// </summary>
        /// <param name="time">Time count (seconds).</param>
        /// <param name="pass">0 for a normal update, 1 for a burst emission.</param>
        /// <returns>
        /// -1 if the system was not created,
        /// 0 system has completed,
        /// 1 has to run again.
        /// </returns>
        /// <remarks>Do not use externally.</remarks>
        /****************************************************************************/
        public sbyte Update(float time, sbyte pass)  {
            if (!created || particles == null) {
                return -1;
            }
            int index;
            uint emitCount;
            float delta, pending;

            if (pass != 0) {
                pending = parms.BurstEmitCount;
            } else {
                pending = parms.EmitCount;
            }

            // delta is measured from lastUpdateTime, which moves in the update branch below, or
            // here in emit mode 0, which has no update branch.
            delta = time - lastUpdateTime;
            if (parms.EmitMode == 0) {
                lastUpdateTime = time;
            }

            if (parms.OscillationModes[0] > 0 || parms.OscillationModes[1] > 0 || parms.OscillationModes[2] > 0) {
                for (int axis = 0; axis < 3; axis++) {
                    if (parms.OscillationModes[axis] > 0) {
                        parms.OscillationPhases[axis] += (parms.OscillationSpeed.A(axis).BHA * delta);
                        // The phase is wrapped back into 0..two pi so it does not grow without
                        // bound. One correction is applied per call.
                        if (parms.OscillationPhases[axis] > 6.2831855f) {
                            parms.OscillationPhases[axis] -= 6.2831855f;
                        } else if (parms.OscillationPhases[axis] < 0f) {
                            parms.OscillationPhases[axis] += 6.2831855f;
                        }
                    }
                }
            }

            /// Firstly, all particles are updated...
            if (pass == 0)
            {
                if (parms.EmitMode == 1 || parms.EmitMode == 2)
                {
                    lastUpdateTime = time;
                    aliveCount = 0;
                    for (index = 0; index < maxParticles; index++)
                    {
                        // Only live slots are advanced. UpdateParticle itself frees slots whose
                        // age runs out.
                        if (particles[index].Age > InactiveAge && UpdateParticle(ref particles[index], delta))
                        {
                            //! Alive count.
                            ++aliveCount;
                        }
                    }
                    // In mode 2 this return also skips emission for this call once no particle is
                    // alive.
                    if (aliveCount == 0)
                    {
                        return 0;
                    }
                }
            }

            //! Emit more particles...
            if (pass == 1 || parms.EmitMode == 0 || parms.EmitMode == 2)
            {
                //! Min time seperation...
                if (lastEmitTime > 0f && time - lastEmitTime < parms.MinEmitInterval)
                {
                    return 1;
                }
                lastEmitTime = time;

                //! Particle emission....
                pending += (float)parms.EmitRate * delta + emitCarry;
                // The cap keeps one call from asking for more particles than there are slots.
                if (pending > maxParticles)
                {
                    pending = maxParticles;
                }

                emitCount = (uint)pending;

                if (!suspendEmission)
                {
                    emitCarry = pending - (float)emitCount;
                }
                else
                {
                    // While suspended, the whole amount is kept for later instead of being
                    // emitted.
                    emitCarry = pending;
                    emitCount = 0;
                }

                if (emitCount < 1)
                {
                    // The origin is tracked even without emission. The next particle then
                    // interpolates only over the latest movement.
                    lastOrigin.X = parms.Origin.X;
                    lastOrigin.Y = parms.Origin.Y;
                    lastOrigin.Z = parms.Origin.Z;
                    return 1;
                }

                // The lowest free slots are filled first. When fewer are free than requested, the
                // rest is dropped and not carried over.
                for (index = 0; index < maxParticles; index++)
                {
                    if (emitCount == 0)
                    {
                        break;
                    }
                    //! Reuse a particle that is not alive.
                    if (particles[index].Age <= InactiveAge)
                    {
                        // delta is passed as the interpolation span, so it must be above zero or
                        // EmitParticle returns a particle that is not alive.
                        particles[index] = EmitParticle(delta);
                        --emitCount;
                    }
                }
            }

            return 1;
        }

        /// @returns True on success, False on failure.
        public bool Draw(Nullable<float> opacity = default)  {
            if (host.RenderState == null || !host.RenderState.R()) { return false; }
            if (!created || particles == null) { return false; }

            bool stateSaved = false;
            bool restoreAfter = false;
            if (!parms.SkipStateSave) {
                // The saved-state result is kept so that the restore at the end runs only if the
                // save happened.
                stateSaved = host.RenderState.j();
            }
            restoreAfter = host.RenderState.W();
            bool depthTest = host.RenderState.M();
            // Depth testing is changed only when it differs, and it is put back after drawing.
            if (parms.DepthTest != depthTest) {
                host.RenderState.C(parms.DepthTest);
            }
            switch (parms.BlendState) {
            case 0: host.RenderState.a(BlendModes.BlendMode.BiV); break;
            case 1: host.RenderState.a(BlendModes.BlendMode.BJh); break;
            case 2: host.RenderState.a(BlendModes.BlendMode.BJI); break;
            case 3: host.RenderState.a(BlendModes.BlendMode.BiY); break;
            case 4: host.RenderState.a(BlendModes.BlendMode.BiR); break;
            case 5: host.RenderState.a(BlendModes.BlendMode.BJi); break;
            default: Log2.LogStep("Unsupported blend type: " + parms.BlendState.ToString()); break;
            }
            // Every state change above must happen before DrawQuads, and the restores below must
            // come after it.
            host.RenderState.A(false, false);

            DrawQuads(opacity);
            host.RenderState.p();

            if (parms.DepthTest != depthTest) {
                host.RenderState.C(depthTest); //! Restore.
            }
            host.RenderState.L();
            if (!parms.SkipStateSave) {
                if (stateSaved) { host.RenderState.i(); }
            }
            if (restoreAfter) { host.RenderState.u(); }
            return true;
        }

        private void DrawQuads(Nullable<float> opacity = default)  {
            if (quadList == null) {
                Log2.LogNoteR(null);
                return;
            }

            if (parms.Texture != null) {
                // The texture is swapped only when it changed.
                if (quadList.a() != parms.Texture) {
                    quadList.A(parms.Texture);
                }
            } else if (quadList.a() != null) {
                quadList.A((App.Widgets.Texture)null);
            }

            TexCoords coords = new TexCoords(0, 0, 1, 1);
            for (int index = 0; index < maxParticles; index++) {
                ref Particle particle = ref particles[index];
                float half = particle.Size / 2f;

                /// Update particle opacity.
                ///------------------------------
                if (particle.IsEmitting) {
                    // Alpha is refreshed for every slot, even free ones, using the same rule as
                    // UpdateParticle.
                    particle.Colour.A = particle.ElapsedTime;
                    particle.StartColour.A = particle.ElapsedTime;
                } else {
                    particle.Colour.A = particle.Opacity;
                    particle.StartColour.A = particle.Opacity;
                }

                if (particle.Age > InactiveAge) {
                    // The quad is axis-aligned and centred on the particle. Its corners are
                    // (x-half, y+half) and (x+half, y-half), so Size is the full edge length.
                    quadList.A(index, App.Widgets.Texture.QuadMode.BMW, particle.Position.X - half, particle.Position.Y + half, particle.Position.Z, particle.Position.X + half, particle.Position.Y - half, particle.Position.Z);

                    quadList.A(index, coords, false);

                    if (parms.HasSwirl) {
                        // The swirl angle is rate times age, so rotation keeps growing through the
                        // particle's life. Corners are moved to the particle centre, rotated, and
                        // moved back.
                        Microsoft.Xna.Framework.Matrix rotation = App.Core.MatrixExtensions.FromEulerAngles(particle.Swirl.X * particle.Age, particle.Swirl.Y * particle.Age, particle.Swirl.Z * particle.Age);
                        for (int corner = 0; corner < 4; corner++) {
                            ref Microsoft.Xna.Framework.Vector3 vertex = ref quadList.a(index, corner, out bool valid);
                            if (valid) {
                                vertex = vertex - particle.Position;
                                vertex = Microsoft.Xna.Framework.Vector3.Transform(vertex, rotation);
                                vertex = vertex + particle.Position;
                            }
                        }
                    }

                    if (opacity == null) {
                        if (parms.BlendState == 1) {
                            // Blend type 1 gets colour multiplied by alpha; the other types get
                            // the raw colour.
                            quadList.A(index, new Microsoft.Xna.Framework.Color(particle.Colour.R * particle.Colour.A, particle.Colour.G * particle.Colour.A, particle.Colour.B * particle.Colour.A, particle.Colour.A));
                        } else {
                            if (parms.UseCurrentColour) {
                                quadList.A(index, particle.Colour);
                            } else {
                                quadList.A(index, particle.StartColour);
                            }
                        }
                    } else {
                        if (parms.BlendState == 1) {
                            // An explicit opacity scales the particle's own alpha. For example,
                            // particle alpha 0.5 with opacity 0.4 draws at 0.2.
                            float scaledOpacity = particle.Colour.A * (float)opacity;
                            quadList.A(index, new Microsoft.Xna.Framework.Color(particle.Colour.R * scaledOpacity, particle.Colour.G * scaledOpacity, particle.Colour.B * scaledOpacity, particle.Colour.A * scaledOpacity));
                        } else {
                            if (parms.UseCurrentColour) {
                                quadList.A(index, particle.Colour.C((float)opacity));
                            } else {
                                quadList.A(index, particle.StartColour.C((float)opacity));
                            }
                        }
                    }
                }
            }

            // The quads are flushed only once, after all slots have been written.
            quadList.b();
        }


        public static bool LoadShape(EmitterParms emitterParms, string path)  {
            if (emitterParms == null) {
                Log2.LogNoteD(null);
                return false;
            }
            // Old points are cleared first, so a failed load leaves no shape rather than a stale
            // one.
            emitterParms.ShapePoints = null;
            var points = ParseShapePoints(path);
            if (points == null) { return false; }
            emitterParms.ShapePoints = new IVector2d[points.Count];
            for(int index = 0; index < emitterParms.ShapePoints.Length; index++) {
                emitterParms.ShapePoints[index] = points[index];
            }

            UpdateShapeBounds(emitterParms);

            return true;
        }

        public static System.Collections.Generic.List<IVector2d> ParseShapePoints(string path)   {
            if (StringUtil.A(path)) {
                Log2.LogNoteD(null);
                return null;
            }
            // A missing file or an unreadable image gives null instead of an empty list.
            if (!App.Core.FileStore.h(path, true))   { return null; }

            App.Widgets.ColourBase image = new App.Widgets.ColourBase();
            if (!image.A(path, true))  { return null; }

            System.Collections.Generic.List<IVector2d> points = new System.Collections.Generic.List<IVector2d>();

            for(int row = 0; row < image.Height; row++) {
                int rowStart = row * image.Width;
                for(int column = 0; column < image.Width; column++) {
                    ref App.Widgets.ColourBase.Pixel pixel = ref image.rT[rowStart + column];
                    // 32-bit images test one channel and lower depths test any of three channels.
                    // A pixel counts as a shape point at 128 or above.
                    if ((image.Depth == 32 && pixel.BmQ >= 128) ||
                        (image.Depth < 32 && (pixel.Bmo >= 128 || pixel.BmP >= 128 || pixel.Bmp >= 128)))
                    {
                        // The row is flipped so that Y grows upward. For example, row 0 of a
                        // 64-row image gives Y 63.
                        points.Add(new IVector2d(column, image.Height - 1 - row));
                    }
                }
            }
            // An image with no qualifying pixels is treated as a failure, not as an empty shape.
            if (ListUtil.A(points)) {
                Log2.LogStep("No entries found.");
                return null;
            }
            return points;
        }

        public static void SetShapePoints(EmitterParms emitterParms, IVector2d[] points) {
            if (emitterParms == null) {
                return;
            }
            // A null or empty input clears the shape and leaves the bounds unchanged.
            if (points == null || points.Length == 0) {
                emitterParms.ShapePoints = null;
                return;
            }
            emitterParms.ShapePoints = ArrayHelper.CloneArray(points, true);
            UpdateShapeBounds(emitterParms);
        }

        private static void UpdateShapeBounds(EmitterParms emitterParms) {
            if (emitterParms == null) {
                Log2.LogNoteD(null);
                return;
            }

            // The starting bounds assume coordinates within plus or minus 10000. Points outside
            // that range would not widen them.
            int minX = 10000;
            int maxX = -10000;
            int minY = 10000;
            int maxY = -10000;

            // ShapePoints must be non-null here. Both callers only reach this after assigning a
            // non-empty array.
            for(int index = 0; index < emitterParms.ShapePoints.Length; index++) {
                if (emitterParms.ShapePoints[index].X < minX) {
                    minX = emitterParms.ShapePoints[index].X;
                }
                if (emitterParms.ShapePoints[index].X > maxX) {
                    maxX = emitterParms.ShapePoints[index].X;
                }
                if (emitterParms.ShapePoints[index].Y < minY) {
                    minY = emitterParms.ShapePoints[index].Y;
                }
                if (emitterParms.ShapePoints[index].Y > maxY) {
                    maxY = emitterParms.ShapePoints[index].Y;

                }
            }

            emitterParms.ShapeMinX = minX;
            // The width is max minus min, so a single column or row gives 0, and spread mode 8
            // then ignores the shape.
            emitterParms.ShapeWidth = maxX - minX;
            emitterParms.ShapeMinY = minY;
            emitterParms.ShapeHeight = maxY - minY;
        }

        /// @endcond
        /******************************************************************/
        /****************************************************************************/
        /// <summary>
        /// Particle System Configuration.
        /// </summary>
        /// @details This is the config, not the system.
        /****************************************************************************/
        public class EmitterParms
        {
            /// @cond Particle_System
            /// @cond SHOW_PUBLIC
            /******************************************************************/
            /******************************************************************/
            /*################### PUBLIC ###################*/
            /******************************************************************/
            /// <summary>
            /// Number of particles emitted on a burst emission.
            /// </summary>
            public int BurstEmitCount = 0;

            /// <summary>
            /// Number of particles emitted on a normal emission.
            /// </summary>
            public int EmitCount = 0;

            /// <summary>
            /// Emit mode: 0 emits only, 1 updates only, 2 updates and emits.
            /// </summary>
            public sbyte EmitMode = 0;

            /// <summary>
            /// Texture to use. If NULL, no texture will be used.
            /// </summary>
            [JsonIgnoreAttribute]
            public App.Widgets.Texture Texture = null;

            /// <summary>
            /// True to draw with the current colour of the particle, False to use its start colour.
            /// </summary>
            public bool UseCurrentColour = false;

            /// <summary>
            /// True if new particles start in the emitting state.
            /// </summary>
            public bool StartAlive = false;

            /// <summary>
            /// Blend type used for drawing.
            /// </summary>
            public sbyte BlendState = 0;

            /// <summary>
            /// Particles emitted per second.
            /// </summary>
            public uint EmitRate = 0;

            /// <summary>
            /// Minimum time between emissions; 0 to emit at every update.
            /// </summary>
            public float MinEmitInterval = 0;

            /// <summary>
            /// Minimum life of particle.
            /// </summary>
            public float LifetimeMin = 0;

            /// <summary>
            /// Maximum life of particle.
            /// </summary>
            public float LifetimeMax = 0;

            /// <summary>
            /// Life of the last emitted particle.
            /// </summary>
            public float Lifetime = 0;

            /// <summary>
            /// Speed of particle.
            /// </summary>
            public float Speed = 0;

            /// <summary>
            /// True to attract particles to the emitter, False to have the particle fly freely.
            /// </summary>
            public bool AttractToTarget =false;

            /// <summary>
            /// Axes on which particles are attracted.
            /// </summary>
            public BVector3d AttractAxes = new BVector3d();

            /// <summary>
            /// Minimum speed of attraction.
            /// </summary>
            public float AttractMin = 0;

            /// <summary>
            /// Maximum speed of attraction.
            /// </summary>
            public float AttractMax = 0;

            /// <summary>
            /// First range for rgb of particles on launch.
            /// </summary>
            public ColourRGB StartColourMin = new ColourRGB();
            /// <summary>
            /// First range for rgb of final colour.
            /// </summary>
            public ColourRGB EndColourMin = new ColourRGB();
            /// <summary>
            /// Second range for rgb of particles on launch.
            /// </summary>
            public ColourRGB StartColourMax = new ColourRGB();
            /// <summary>
            /// Second range for rgb of final colour.
            /// </summary>
            public ColourRGB EndColourMax = new ColourRGB();

            /// <summary>
            /// True to pick the start colour at random between the two ranges, False to use the first range.
            /// </summary>
            public bool RandomStartColour = false;
            /// <summary>
            /// True to pick the end colour at random between the two ranges, False to use the first range.
            /// </summary>
            public bool RandomEndColour = false;

            /// <summary>
            /// Start alpha of particles.
            /// </summary>
            public float FadeStart = 0f;
            /// <summary>
            /// Final alpha of particles.
            /// </summary>
            public float FadeEnd = 0f;
            /// <summary>
            /// Start size of particles.
            /// </summary>
            public float SizeStart = 0f;
            /// <summary>
            /// Final size of particles.
            /// </summary>
            public float SizeEnd = 0f;

            /// <summary>
            /// Spread type.
            /// </summary>
            public sbyte SpreadMode = 0;

            /// <summary>
            /// Divisor of the spread. Must be greater than zero.
            /// </summary>
            public float SpreadFactor = 0;
            /// <summary>
            /// Spread start.
            /// </summary>
            public float SpreadMin = 0;
            /// <summary>
            /// Spread end.
            /// </summary>
            public float SpreadMax = 0;

            /// <summary>
            /// Launch angle (degrees).
            /// </summary>
            public float LaunchAngle = 0;

            /// <summary>
            /// Emitter position.
            /// </summary>
            public Microsoft.Xna.Framework.Vector3 Origin;

            /// <summary>
            /// True if parameter is to be used.
            /// </summary>
            public bool HasVelocityScale = false;
            /// <summary>
            /// True if parameter is to be used.
            /// </summary>
            public bool HasAcceleration = false;
            /// <summary>
            /// True if parameter is to be used.
            /// </summary>
            public bool HasDrift = false;
            /// <summary>
            /// True if parameter is to be used.
            /// </summary>
            public bool HasSwirl = false;
            /// <summary>
            /// True if parameter is to be used.
            /// </summary>
            public bool HasTurn = false;

            /// <summary>
            /// Initial velocity scale per axis.
            /// </summary>
            public MathUtil.VectorRange VelocityScaleRange = new MathUtil.VectorRange();
            /// <summary>
            /// Acceleration.
            /// </summary>
            public MathUtil.VectorRange AccelerationRange = new MathUtil.VectorRange();
            /// <summary>
            /// Per second rotation of the position.
            /// </summary>
            public MathUtil.VectorRange DriftRange = new MathUtil.VectorRange();
            /// <summary>
            /// Per second rotation of the quad.
            /// </summary>
            public MathUtil.VectorRange SwirlRange = new MathUtil.VectorRange();
            /// <summary>
            /// Per second rotation of the velocity.
            /// </summary>
            public MathUtil.VectorRange TurnRange = new MathUtil.VectorRange();

            /// <summary>
            /// True if parameter is to be used.
            /// </summary>
            public bool HasOscillation = false;
            /// <summary>
            /// Oscillation angle rate.
            /// </summary>
            public MathUtil.VectorRange OscillationSpeed = new MathUtil.VectorRange();
            /// <summary>
            /// Oscillation type per axis.
            /// </summary>
            public sbyte[] OscillationModes = new sbyte[3];

            /// <summary>
            /// Oscillation angle per axis.
            /// </summary>
            public float[] OscillationPhases = new float[3];

            /// <summary>
            /// Oscillation amplitude.
            /// </summary>
            public MathUtil.VectorRange OscillationScale = new MathUtil.VectorRange();

            /// <summary>
            /// True to leave the render state unsaved while drawing, False otherwise.
            /// </summary>
            public bool SkipStateSave = false;

            /// <summary>
            /// Depth test setting used while drawing.
            /// </summary>
            public bool DepthTest = false;

            /// <summary>
            /// Points from bitmap for spread control (if applicable).
            /// </summary>
            [JsonIgnoreAttribute]
            public IVector2d[] ShapePoints = null;
            /// <summary>
            /// Smallest X of the shape points.
            /// </summary>
            public int ShapeMinX = 0;
            /// <summary>
            /// Shape width.
            /// </summary>
            public int ShapeWidth = 0;
            /// <summary>
            /// Smallest Y of the shape points.
            /// </summary>
            public int ShapeMinY = 0;
            /// <summary>
            /// Shape height.
            /// </summary>
            public int ShapeHeight = 0;

            public void CopyFrom(EmitterParms source)  {
                //! Fast copy...
                DataHelpers.CopyMembers<EmitterParms>(this, source);

                //! Deep copy...
                OscillationModes = new sbyte[3];
                for (int axis = 0; axis < 3; axis++) {
                    OscillationModes[axis] = source.OscillationModes[axis];
                }
                OscillationPhases = new float[3];
                for (int axis = 0; axis < 3; axis++) {
                    OscillationPhases[axis] = source.OscillationPhases[axis];
                }
                ShapePoints = null;
                if (source.ShapePoints != null) {
                    ShapePoints = new IVector2d[source.ShapePoints.Length];
                    for (int index = 0; index < source.ShapePoints.Length; index++) {
                        ShapePoints[index] = new IVector2d(source.ShapePoints[index]);
                    }
                }
            }
            /// @endcond
            /// @endcond
        }

        /// @cond Particle_System
        /// @cond SHOW_PRIVATE
        /****************************************************************************/
        /// <summary>
        /// Particle Data.
        /// </summary>
        /****************************************************************************/
        public struct Particle
        {
            /// @var Position
            /// Current position.
            public Microsoft.Xna.Framework.Vector3 Position;

            /// @var Velocity
            /// Current movement velocity.
            public Microsoft.Xna.Framework.Vector3 Velocity;

            /// @var Colour
            /// Current rgba.
            public ColourRGBA Colour;

            /// @var StartColour
            /// Start rgba.
            public ColourRGBA StartColour;

            /// @var IsEmitting
            /// True while the particle is fading in.
            public Engine.BoolOneByte IsEmitting;

            /// @var ElapsedTime
            /// Time spent fading in.
            public float ElapsedTime;

            /// @var OpacityRate
            /// Per second opacity change.
            public float OpacityRate;

            /// @var SizeRate
            /// Per second size change.
            public float SizeRate;

            /// @var Age
            /// Current age.
            public float Age;

            /// @var Lifetime
            /// Total life time.
            public float Lifetime;

            /// @var Attraction
            /// Per second attraction step.
            public float Attraction;

            /// @var Drift
            /// Per second rotation of the position.
            public Microsoft.Xna.Framework.Vector3 Drift;

            /// @var EndColour
            /// Per second colour change.
            public ColourRGBA EndColour;

            /// @var Turn
            /// Per second rotation of the velocity.
            public Microsoft.Xna.Framework.Vector3 Turn;

            /// @var PreviousPosition
            /// Previous position.
            public Microsoft.Xna.Framework.Vector3 PreviousPosition;

            /// @var Acceleration
            /// Per second velocity change.
            public Microsoft.Xna.Framework.Vector3 Acceleration;

            /// @var InitialSpeed
            /// Initial velocity scale.
            public Microsoft.Xna.Framework.Vector3 InitialSpeed;

            /// @var Opacity
            /// Current opacity.
            public float Opacity;

            /// @var Size
            /// Current size.
            public float Size;

            /// @var Swirl
            /// Per second rotation of the quad.
            public Microsoft.Xna.Framework.Vector3 Swirl;
        }
        /// @endcond
        /// @endcond
    }
}
