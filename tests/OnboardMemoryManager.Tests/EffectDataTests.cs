using garlanix.hidppio;
using Xunit;

namespace OnboardMemoryManager.Tests
{
    /// <summary>
    /// Feature8070 and Feature8071 lay their effect payloads out alike, each in its own code, so
    /// every case runs against both.
    /// </summary>
    public class EffectDataTests
    {
        private static dynamic Make(int feature, string effect)
        {
            // Each feature declares its own nested types, so they are looked up by name, with '+'
            // joining the nested type, and handled as dynamic.
            var type = typeof(Feature8070).Assembly.GetType("garlanix.hidppio.Feature" + feature + "+EffectData" + effect);
            return System.Activator.CreateInstance(type);
        }

        private static byte[] Bytes(dynamic effect)
        {
            // Only the first ten payload bytes are compared.
            var bytes = new byte[10];
            for (int i = 0; i < 10; i++)
            {
                bytes[i] = effect.data[i];
            }
            return bytes;
        }

        [Theory]
        [InlineData(8070)]
        [InlineData(8071)]
        public void Period_and_speed_share_their_bytes(int feature)
        {
            var cycling = Make(feature, "Cycling");
            cycling.period = 1500;
            // Period 1500 is 0x05DC, stored high byte first in bytes 5 and 6.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0x05, 0xDC, 0, 0, 0 }, Bytes(cycling));
            // Speed is byte 6 alone: 0xDC = 220.
            Assert.Equal(220, (int)cycling.speed);
            cycling.speed = 10;
            // After speed is written, period reads 10, so byte 5 has become zero.
            Assert.Equal(10, (int)cycling.period);

            // The wave keeps the period's high byte apart from its low byte.
            var wave = Make(feature, "ColorWave");
            wave.period = 1500;
            wave.intensity = 7;
            wave.data[8] = 3;
            // The period's low byte 0xDC is in byte 6 and its high byte 0x05 in byte 9, with
            // intensity in 7 and animation in 8 between them.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0xDC, 7, 3, 0x05 }, Bytes(wave));
            Assert.Equal(3, (int)wave.animation);
            wave.speed = 9;
            Assert.Equal(9, (int)wave.period);

            var waveform = Make(feature, "PulsingBreathingWaveform");
            waveform.period = 1000;
            waveform.data[5] = 2;
            waveform.intensity = 50;
            // Period 1000 = 0x03E8 in bytes 3 and 4. Speed is byte 4: 0xE8 = 232.
            Assert.Equal(new byte[] { 0, 0, 0, 0x03, 0xE8, 2, 50, 0, 0, 0 }, Bytes(waveform));
            Assert.Equal(2, (int)waveform.animation);
            Assert.Equal(232, (int)waveform.speed);
        }
    }
}
