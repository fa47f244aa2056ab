/*
 * Checks how the particle settings draw random values: each property stays within its base plus or
 * minus its offset, Reset restores the values given to the constructor, times are never negative,
 * and two properties made together draw different numbers. A whole ParticleSettings1 with changed
 * fields must also survive a BinaryFormatter round trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using BelroVio.Library;
using Microsoft.Xna.Framework;
using Xunit;

namespace BelroVio.Tests
{
    public class ParticleSettingsTests
    {
        [Fact]
        public void PropertyDrawsWithinBaseAndOffsetAndResets()
        {
            // The Reset check below shows the arguments are Base 10, Offset 2 and Increase 0.5, so
            // each draw must stay within 10 - 2 = 8 and 10 + 2 = 12.
            ParticleEmitterProperty1 property = new ParticleEmitterProperty1(10, 2, 0.5f);
            float[] draws = Enumerable.Range(0, 200).Select(i => property.Random()).ToArray();
            Assert.All(draws, value => Assert.InRange(value, 8f, 12f));
            // More than one distinct value among the 200 draws shows the property is not returning
            // a constant.
            Assert.True(draws.Distinct().Count() > 1);

            property.Base = 50;
            property.Offset = 9;
            property.Increase = 3;
            property.Reset();
            // Reset goes back to the constructor's 10, 2 and 0.5, not to zero and not to the
            // values set just before.
            Assert.Equal(new[] { 10f, 2f, 0.5f }, new[] { property.Base, property.Offset, property.Increase });
        }

        [Fact]
        public void TimeDrawsSecondsAndNeverANegativeTime()
        {
            // A single draw from a fresh ParticleSettings1's LifeTime must equal 0.03, to four
            // decimal places.
            Assert.Equal(0.03f, new ParticleSettings1().LifeTime.Random(), 4);
            ParticleEmitterPropertyTime1 time = new ParticleEmitterPropertyTime1(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(5));
            // A base of 1 second with an offset of 5 would reach -4 seconds, yet every draw stays
            // within 0 to 6.
            Assert.All(Enumerable.Range(0, 200).Select(i => time.Random()), value => Assert.InRange(value, 0f, 6f));
        }

        [Fact]
        public void ColorDrawsWithinBaseAndOffset()
        {
            ParticleEmitterPropertyColor1 color = new ParticleEmitterPropertyColor1(100, 10, 0);
            // With a base of 100 and an offset of 10, every draw must stay within 90 and 110.
            Assert.All(Enumerable.Range(0, 200).Select(i => color.Random()), value => Assert.InRange(value, (byte)90, (byte)110));
        }

        [Fact]
        public void PropertiesMadeTogetherDrawDifferentNumbers()
        {
            ParticleSettings1 settings = new ParticleSettings1();
            // Both properties get a wide offset so their draws spread out; two equal draws would
            // point to a shared seed.
            settings.Angle.Offset = settings.Rotation.Offset = 100;
            Assert.NotEqual(settings.Angle.Random(), settings.Rotation.Random());
        }

        [Fact]
        public void ChangedSettingsSurviveABinaryRoundTrip()
        {
            ParticleSettings1 settings = new ParticleSettings1();
            settings.Shape = ParticleEmitterShapes.Rectangle;
            settings.MaxParticles = 12;
            settings.BasePoint.X = 4.5f;
            settings.InitialScale.Base = 5;
            settings.LifeTime.Base = TimeSpan.FromSeconds(2);
            settings.Red.Base = 17;
            settings.FinalColor = new Color(1, 2, 3, 4);

            BinaryFormatter formatter = new BinaryFormatter();
            ParticleSettings1 copy;
            using (MemoryStream stream = new MemoryStream())
            {
                // BinaryFormatter writes the whole object graph, so every object the settings
                // reach must be [Serializable], including the XNA Vector2 and Color and each
                // generator's state.
                formatter.Serialize(stream, settings);
                stream.Position = 0;
                copy = (ParticleSettings1)formatter.Deserialize(stream);
            }

            Assert.Equal(ParticleEmitterShapes.Rectangle, copy.Shape);
            Assert.Equal(12, copy.MaxParticles);
            Assert.Equal(4.5f, copy.BasePoint.X);
            Assert.Equal(5f, copy.InitialScale.Base);
            Assert.Equal(TimeSpan.FromSeconds(2), copy.LifeTime.Base);
            Assert.Equal(17, copy.Red.Base);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, new[] { copy.FinalColor.R, copy.FinalColor.G, copy.FinalColor.B, copy.FinalColor.A });
            copy.InitialScale.Reset();
            // After the round trip, Reset gives 1, not the 5 that was set, so each property's
            // default values survive serialization along with its current ones.
            Assert.Equal(1f, copy.InitialScale.Base);
        }
    }
}
