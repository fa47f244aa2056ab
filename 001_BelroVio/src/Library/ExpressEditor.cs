using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelroVio.Library
{
    #region Particle Settings

    /// <summary>
    /// Untouched defaults give white, full-alpha, scale-1 particles that live 30 ms, with no random
    /// spread.
    /// </summary>
    [Serializable]
    public class ParticleSettings1
    {
        public ParticleEmitterShapes Shape;

        // Dimension variables of shape - either radius of circle or size of rectangle
        public int ShapeWidth;
        public int ShapeHeight;

        public int MaxParticles = 30;	// Max particles at any one time
        public int EmissionRate = 1;	// Delay between particle release
        public int ParticlesToEmit = 1;	// Particles to emit at one time
        public Vector2 BasePoint = Vector2.Zero;	// Origin of particle launch

        // Angle of launch (Base, +/-Offset & Increase)
        public ParticleEmitterProperty1 Angle = new ParticleEmitterProperty1(0, 0, 0);

        // Initial speed of launch (Base, +/-Offset & Increase)
        public ParticleEmitterProperty1 InitialSpeed = new ParticleEmitterProperty1(0, 0, 0);

        // LifeTime of particle (Base, +/-Offset)
        public ParticleEmitterPropertyTime1 LifeTime = new ParticleEmitterPropertyTime1(new TimeSpan(0, 0, 0, 0, 30), TimeSpan.Zero);

        // Float value that affects initial speed over time
        public float GravityMagnitude;

        //angle affected speed over time
        public float GravityAngle;

        // Final speed at end of life (Base, +/-Offset & Increase)
        public ParticleEmitterProperty1 FinalSpeed = new ParticleEmitterProperty1(0, 0, 0);

        // Initial size (Base and Offset)
        public ParticleEmitterProperty1 InitialScale = new ParticleEmitterProperty1(1, 0, 0);

        // Final size (Base and Offset)
        public ParticleEmitterProperty1 FinalScale = new ParticleEmitterProperty1(1, 0, 0);

        // Particle rotation (Base, +/-Offset & Increase)
        public ParticleEmitterProperty1 Rotation = new ParticleEmitterProperty1(0, 0, 0);

        // Colouring of particle RGB and Alpha (Base, +/-Offset & Increase)
        public ParticleEmitterPropertyColor1 Red = new ParticleEmitterPropertyColor1(255, 0, 0);
        public ParticleEmitterPropertyColor1 Green = new ParticleEmitterPropertyColor1(255, 0, 0);
        public ParticleEmitterPropertyColor1 Blue = new ParticleEmitterPropertyColor1(255, 0, 0);
        public ParticleEmitterPropertyColor1 Alpha = new ParticleEmitterPropertyColor1(255, 0, 0);

        // Particle source blend mode
        public Blend ParticleSourceBlend = Blend.SourceAlpha;

        // Particle dest blend mode
        public Blend ParticleDestinationBlend = Blend.DestinationAlpha;

        // Colouring of particle to reach final over its lifetime
        public Color FinalColor = new Color(255, 255, 255, 255);

        // Used from fading alpha linearly
        public bool OpacitySmoothing;

        // Used for making particles 'fade' and 'unfade'
        public float OscillationFrequency;

        public float OscillationMagnitudeMin;
        public float OscillationMagnitudeMax;
    }

    #endregion

    #region ParticleEmitterProperty
    /// <summary>
    /// Contains the values for the property of a particle.  The range is defined by Base +/- Offset and multiplied
    /// by Increase after each particle release
    /// </summary>
    [Serializable]
    public class ParticleEmitterProperty1
    {
        // Base value
        public Single Base = 0;

        // Offset for random
        public Single Offset = 0;

        // Increase value - used to accelerate increases into range
        public Single Increase = 0;

        // Randomiser
        QuickAlgorythm rand = new QuickAlgorythm();

        /// <summary>
        /// The constructor values are kept apart from the public fields so Reset can restore them
        /// after edits. With the parameterless constructor these stay zero, so Reset zeroes
        /// everything.
        /// </summary>
        private float _defaultBase;
        private float _defaultOffset;
        private float _defaultIncrease;

        public ParticleEmitterProperty1() { }

        public ParticleEmitterProperty1(Single defaultBase, Single defaultOffset, Single defaultIncrease)
        {
            Base = _defaultBase = defaultBase;
            Offset = _defaultOffset = defaultOffset;
            Increase = _defaultIncrease = defaultIncrease;
        }

        /// <summary>
        /// Used to return a random value within range
        /// </summary>
        /// <returns>Float value within range</returns>
        public Single Random()
        {
            // The range is Base - Offset to Base + Offset, so Base 10 with Offset 2 gives a value
            // between 8 and 12. A negative Offset swaps the ends but covers the same span.
            Single minVal = Base - Offset;
            Single maxVal = Base + Offset;
            // Increase plays no part in the value returned here.
            return minVal + (float)rand.NextDouble() * (maxVal - minVal);
        }

        /// <summary>
        /// Resets the value to the original value the gets passed with the constructor
        /// </summary>
        public void Reset()
        {
            Base = _defaultBase;
            Offset = _defaultOffset;
            Increase = _defaultIncrease;
        }

    }
    #endregion

    #region ParticleEmitterPropertyTime

    [Serializable]
    public class ParticleEmitterPropertyTime1
    {
        public TimeSpan Base;
        public TimeSpan Offset;

        // Randomiser
        QuickAlgorythm rand = new QuickAlgorythm();

        /// <summary>
        /// Same Reset pattern as ParticleEmitterProperty1. The parameterless constructor leaves
        /// both at TimeSpan.Zero.
        /// </summary>
        private TimeSpan _defaultBase;
        private TimeSpan _defaultOffset;

        public ParticleEmitterPropertyTime1() { }

        public ParticleEmitterPropertyTime1(TimeSpan defaultBase, TimeSpan defaultOffset)
        {
            Base = _defaultBase = defaultBase;
            Offset = _defaultOffset = defaultOffset;
        }

        /// <summary>
        /// Gets a random time within Base +/- Offset
        /// </summary>
        /// <returns>A random number of seconds</returns>
        public Single Random()
        {
            // Works in seconds and returns a float, not a TimeSpan. Base 30 ms with Offset 0 gives
            // 0.03.
            Single minVal = (float)(Base.TotalSeconds - Offset.TotalSeconds);
            Single maxVal = (float)(Base.TotalSeconds + Offset.TotalSeconds);
            Single returnVal = minVal + (float)rand.NextDouble() * (maxVal - minVal);
            // Any negative draw, possible only when Offset exceeds Base, is replaced by 1 second.
            if (returnVal < 0)
                returnVal = 1;

            return returnVal;
        }

        /// <summary>
        /// Resets the value to the value that is used when the constructor is called
        /// </summary>
        public void Reset()
        {
            Base = _defaultBase;
            Offset = _defaultOffset;
        }

    }

    #endregion

    #region ParticleEmitterColorProperty

    [Serializable]
    public class ParticleEmitterPropertyColor1
    {
        public Byte Base = 0;
        public Byte Offset = 0;
        public Single Increase = 0;

        // Randomiser
        QuickAlgorythm rand = new QuickAlgorythm();

        private byte _defaultBase;
        private byte _defaultOffset;
        private float _defaultIncrease;

        public ParticleEmitterPropertyColor1() { }

        public ParticleEmitterPropertyColor1(Byte defaultBase, Byte defaultOffset, Single defaultIncrease)
        {
            Base = _defaultBase = defaultBase;
            Offset = _defaultOffset = defaultOffset;
            Increase = _defaultIncrease = defaultIncrease;
        }

        /// <summary>
        /// Returns a random byte, part of colour property in range Base += Offset
        /// </summary>
        /// <returns>A random byte</returns>
        public Byte Random()
        {
            // Byte operands are promoted to int, so these can fall outside 0..255; Base 250 with
            // Offset 10 gives 240 to 260. Keep Base ± Offset within 0..255, because the final cast
            // to Byte does not clamp.
            Single minVal = Base - Offset;
            Single maxVal = Base + Offset;
            // The cast truncates the fraction. Base 100 with Offset 10 and a draw of 0.55 gives 90
            // + 11 = 101.
            return (Byte)(minVal + (float)rand.NextDouble() * (maxVal - minVal));
        }

        public void Reset()
        {
            Base = _defaultBase;
            Offset = _defaultOffset;
            Increase = _defaultIncrease;
        }

    }

    #endregion

}
