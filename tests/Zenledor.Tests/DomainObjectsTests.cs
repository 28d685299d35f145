/*
 * Checks domain objects three ways: an ASTDSerializerManager round trip of a list graph with
 * shared and self references followed by two single objects on the same stream, BinaryFormatter
 * round trips of model pictures before and after they are emptied, and Clone or
 * CopyDomainProperties calls that must leave nested parts separate from, or in place in, their
 * source. Each test builds its objects in memory and asserts on what comes back.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using Zenledor.ASTDCommonInterfaces;
using Zenledor.DomainObjects;

namespace Zenledor.Tests
{
    public class DomainObjectsTests
    {
        [Fact]
        public void ObjectGraphWithSharedAndCircularReferencesRoundTrips()
        {
            WaveProperties shared = new WaveProperties { Name = "wave", HighFrequency = 1000, Samples = 2048 };
            shared.Spectrum.Name = "spectrum";
            // The same WaveProperties instance sits at index 0 and 2, and the list is added to
            // itself below, so reading must restore identity rather than make copies: read[0] and
            // read[2] one object, read[3] the list itself.
            List<object> graph = new List<object> { shared, new WaveProperties { Name = "other" }, shared };
            graph.Add(graph);

            MemoryStream stream = new MemoryStream();
            // One manager writes the list, then the tag, then the bump test, so the reader must
            // take them in that same order from the one stream.
            using (ASTDSerializerManager writer = new ASTDSerializerManager())
            {
                BinaryWriter bw = new BinaryWriter(stream);
                writer.WriteListObjectsToStream(graph, bw);
                writer.WriteObjectToStream(new Tag1("V1H2"), bw);
                writer.WriteObjectToStream(new BumpTestProperties { AverageNumber = 8, StartThreshold = 0.5f }, bw);
            }
            // The writes left the position at the end; without rewinding, the reads would start
            // past the data.
            stream.Position = 0;
            List<object> read;
            Tag1 tag;
            BumpTestProperties bump;
            using (ASTDSerializerManager reader = new ASTDSerializerManager())
            {
                BinaryReader br = new BinaryReader(stream);
                read = (List<object>)reader.ReadListObjectsFromStream(br, typeof(List<object>), typeof(WaveProperties));
                tag = (Tag1)reader.ReadObjectFromStream(br, typeof(Tag1));
                bump = (BumpTestProperties)reader.ReadObjectFromStream(br, typeof(BumpTestProperties));
            }

            // Four entries: the three WaveProperties slots and the self reference.
            Assert.Equal(4, read.Count);
            WaveProperties wave = (WaveProperties)read[0];
            Assert.Same(wave, read[2]);
            Assert.Same(read, read[3]);
            Assert.NotSame(wave, read[1]);
            // The expected values are boxed, so their types must match the properties: 1000f
            // against a float, 2048 against an int, or the elements compare unequal.
            Assert.Equal(new object[] { "wave", 1000f, 2048, "spectrum", "other" },
                new object[] { wave.Name, wave.HighFrequency, wave.Samples, wave.Spectrum.Name, ((WaveProperties)read[1]).Name });
            Assert.Equal("V1H2", tag.TagTextID);
            Assert.Equal(new object[] { 8, 0.5f }, new object[] { bump.AverageNumber, bump.StartThreshold });
        }

        /// <summary>
        /// Serializes the value into memory and deserializes it, so the result is a separate copy
        /// built only from the serialized form.
        /// </summary>
        private static T Reserialized<T>(T value)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, value);
            stream.Position = 0;
            return (T)formatter.Deserialize(stream);
        }

        [Fact]
        public void AModelPictureEmptiedAfterASerializationComesBackEmpty()
        {
            // Any bytes serve here; only that they survive the round trip is checked.
            byte[] picture = { 0x89, 0x50, 0x4E, 0x47 };
            ElementModel element = new ElementModel(DataSourceTypes.DataSourceDefault, false, false);
            MachineModel machine = new MachineModel();
            element.Picture.Write(picture, 0, picture.Length);
            machine.Picture.Write(picture, 0, picture.Length);
            // Picture is used through Stream members, so it is cast to MemoryStream to get its
            // bytes with ToArray.
            Assert.Equal(picture, ((MemoryStream)Reserialized(element).Picture).ToArray());
            Assert.Equal(picture, ((MemoryStream)Reserialized(machine).Picture).ToArray());

            // The same objects, already serialized once, are emptied and serialized again; the
            // read copies must then have length 0, not the earlier four bytes.
            element.Picture.SetLength(0);
            machine.Picture.SetLength(0);
            Assert.Equal(0, Reserialized(element).Picture.Length);
            Assert.Equal(0, Reserialized(machine).Picture.Length);
        }

        [Fact]
        public void ClonesAndCopiesKeepTheirNestedPartsApartFromTheSource()
        {
            ElementModel element = new ElementModel(DataSourceTypes.DataSourceDefault, false, false);
            element.Picture.Write(new byte[] { 1, 2, 3 }, 0, 3);
            // Emptying the clone's picture must leave the source's three bytes, so the clone has
            // to hold its own stream.
            ElementModel elementClone = (ElementModel)element.Clone();
            elementClone.Picture.SetLength(0);
            Assert.Equal(new byte[] { 1, 2, 3 }, ((MemoryStream)element.Picture).ToArray());

            PortableDevice device = new PortableDevice { RegularTransducers = new[] { new Transducer { Sensitivity = 10f } } };
            // Likewise the clone's transducer array elements must be separate objects: changing 10
            // to 20 on the clone leaves the source at 10.
            PortableDevice deviceClone = (PortableDevice)device.Clone();
            deviceClone.RegularTransducers[0].Sensitivity = 20f;
            Assert.Equal(10f, device.RegularTransducers[0].Sensitivity);

            EnvelopeProperties source = new EnvelopeProperties();
            source.EnvelopeSpectrum.Lines = 800;
            source.EnvelopeSpectrum.WindowType = WindowTypes.WindowTypeHamming;
            EnvelopeProperties target = new EnvelopeProperties();
            EnvelopeSpectrumProperties spectrum = target.EnvelopeSpectrum;
            target.CopyDomainProperties(source);
            Assert.Same(spectrum, target.EnvelopeSpectrum);
            Assert.Equal(800, spectrum.Lines);
            Assert.Equal(WindowTypes.WindowTypeHamming, spectrum.WindowType);

            // A flat copy: PhaseId 3 and HighBandRange 200 carry over to a fresh object.
            RelBandProperties band = new RelBandProperties { PhaseId = 3, HighBandRange = 200f };
            RelBandProperties bandCopy = new RelBandProperties();
            bandCopy.CopyDomainProperties(band);
            Assert.Equal(3, bandCopy.PhaseId);
            Assert.Equal(200f, bandCopy.HighBandRange);
        }
    }
}
