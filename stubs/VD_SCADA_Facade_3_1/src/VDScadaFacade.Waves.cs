// Stand-in for the VD-SCADA server (see README, "Stand-ins"): the waves of vibro channels. The
// server computes them from the data folder: a channel's wave is the sum of the first three
// harmonics of the machine's rotation frequency (its first tacho parameter, else 50 Hz), scaled so
// that its RMS is the current value of the channel's first parameter (see VDScadaFacade.Lpb.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade
    {
        private const int WAVE_LENGTH = 1024;
        private const float WAVE_SAMPLE_FREQUENCY = 2560;
        private static readonly float[] s_HarmonicAmplitudes = { 0.8f, 0.45f, 0.2f };

        public void RequestChannelWave(uint shopID, uint machineID, uint pointID, DirectionTypes direction, IAsyncOpEvents<Orbit> events)
        {
            RunAsync(events, () => {
                XElement channel = Point(shopID, machineID, "vibro", pointID).Elements("channel").FirstOrDefault(c => Direction(c) == direction);
                if (channel == null)
                    throw Error("Канал {0} точки {1} не найден", direction, pointID);
                events.Data(Waves(Current(shopID, machineID), shopID, machineID, pointID, new[] { channel }));
            });
        }

        /// <summary>
        /// Waves of the point's channels. Each one lags by its sensor's angle (Vert and RadY a quarter
        /// turn after Hor and RadX), so that two radial channels draw the point's orbit. The samples
        /// are the machine's current values.
        /// </summary>
        private Orbit Waves(TrendSamples samples, uint shopID, uint machineID, uint pointID, IEnumerable<XElement> channels)
        {
            XElement tacho = ModelOf(shopID, machineID).Elements("tacho").Elements("parameter").FirstOrDefault();
            float rpm = tacho == null ? 0 : LatestValue(samples, Tag(tacho, "tag"));
            float frequency = rpm > 0 ? rpm / 60 : 50;
            double norm = Math.Sqrt(s_HarmonicAmplitudes.Sum(a => a * a) / 2);
            var waves = new Dictionary<DirectionTypes, IList<float>>();
            foreach (XElement channel in channels)
            {
                float rms = LatestValue(samples, Tag(channel.Element("parameter"), "tag"));
                double lag = Direction(channel) == DirectionTypes.DirectionVert || Direction(channel) == DirectionTypes.DirectionRadY ? Math.PI / 2 : 0;
                waves[Direction(channel)] = Enumerable.Range(0, WAVE_LENGTH).Select(i => (float)(rms / norm * s_HarmonicAmplitudes
                    .Select((a, h) => a * Math.Sin(2 * Math.PI * (h + 1) * frequency * i / WAVE_SAMPLE_FREQUENCY + h - lag)).Sum())).ToList();
            }
            return new Orbit {
                PointID = pointID, Time = samples.Times.Count > 0 ? samples.Times.Last() : DateTime.UtcNow,
                SampleFrequency = WAVE_SAMPLE_FREQUENCY, Waves = waves };
        }

        private static float LatestValue(TrendSamples samples, Tag1 tag)
        {
            int column = samples.Tags.FindIndex(t => t.TagID == tag.TagID);
            if (column < 0 || samples.Values.Count == 0)
                throw Error("Нет значения параметра {0}", tag.TagTextID);
            return samples.Values.Last()[column];
        }
    }
}
