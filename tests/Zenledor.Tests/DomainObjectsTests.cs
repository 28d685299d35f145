using System.Collections.Generic;
using System.IO;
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
            List<object> graph = new List<object> { shared, new WaveProperties { Name = "other" }, shared };
            graph.Add(graph);

            MemoryStream stream = new MemoryStream();
            using (ASTDSerializerManager writer = new ASTDSerializerManager())
            {
                BinaryWriter bw = new BinaryWriter(stream);
                writer.WriteListObjectsToStream(graph, bw);
                writer.WriteObjectToStream(new Tag1("V1H2"), bw);
            }
            stream.Position = 0;
            List<object> read;
            Tag1 tag;
            using (ASTDSerializerManager reader = new ASTDSerializerManager())
            {
                BinaryReader br = new BinaryReader(stream);
                read = (List<object>)reader.ReadListObjectsFromStream(br, typeof(List<object>), typeof(WaveProperties));
                tag = (Tag1)reader.ReadObjectFromStream(br, typeof(Tag1));
            }

            Assert.Equal(4, read.Count);
            WaveProperties wave = (WaveProperties)read[0];
            Assert.Same(wave, read[2]);
            Assert.Same(read, read[3]);
            Assert.NotSame(wave, read[1]);
            Assert.Equal(new object[] { "wave", 1000f, 2048, "spectrum", "other" },
                new object[] { wave.Name, wave.HighFrequency, wave.Samples, wave.Spectrum.Name, ((WaveProperties)read[1]).Name });
            Assert.Equal("V1H2", tag.TagTextID);
        }
    }
}
