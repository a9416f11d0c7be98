/*
 * Checks the model classes: an XML round trip of a WallConfigurationProject, the link between a
 * wall panel's size, LED counts and pitch, and which changes count toward equality of NetworkData
 * and WallData. It also runs FFmpeg.Probe on a clip generated with ffmpeg. The serialization test
 * uses XmlSerializer on strings, with no file. The probe test needs an ffmpeg executable reachable
 * by that name.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using SELVEVIK.Models;
using Xunit;

namespace SELVEVIK.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void SurfaceFileKeepsPanelsWallAndPlayers()
        {
            var surface = new WallConfigurationProject { Wall = new Wall { Width = 800 } };
            surface.WallPanels.Add(new WallPanel { Pitch = 4 });
            surface.NetworkConfigurations.Add(new NetworkConfiguration { Id = 3, Address = "127.0.0.1", Mac = PhysicalAddress.Parse("001122334455"), Revision = new Version(3, 0, 0) });
            var serializer = new XmlSerializer(typeof(WallConfigurationProject));
            var writer = new StringWriter();
            serializer.Serialize(writer, surface);

            var loaded = (WallConfigurationProject)serializer.Deserialize(new StringReader(writer.ToString()));

            // Pitch is read after the size, and the LED counts must still follow it: 120 x 216 cm at 4 cm.
            Assert.Equal(30, loaded.WallPanels[0].WidthInLeds);
            Assert.Equal(54, loaded.WallPanels[0].HeightInLeds);
            Assert.Equal(surface.Wall, loaded.Wall);
            var configuration = loaded.NetworkConfigurations[0];
            Assert.Equal(surface.NetworkConfigurations[0], configuration);
            // Port was never set on the saved entry, so 80 is the value a configuration carries
            // without one, and it survives the round trip.
            Assert.Equal((ushort)80, configuration.Port);
            Assert.Equal(surface.NetworkConfigurations[0].Mac, configuration.Mac);
            Assert.Equal(new Version(3, 0, 0), configuration.Revision);
        }

        [Fact]
        public void PanelSizeFollowsPitchAndLimit()
        {
            // The asserts imply 6 cm per LED here: 72 × 6 = 432 for the height, 125 / 6 = 20.8
            // rounded down to 20 LEDs, and 19 × 6 = 114.
            var panel = new WallPanel { Width = 125, HeightInLeds = 72 };

            Assert.Equal(20, panel.WidthInLeds);
            Assert.Equal(432, panel.Height);
            // With the height kept at 432, narrowing from 125 to 114 brings the panel under the
            // size limit.
            Assert.True(panel.IsTooLarge);
            panel.WidthInLeds = 19;
            Assert.Equal(114, panel.Width);
            Assert.False(panel.IsTooLarge);
        }

        [Fact]
        public void SurfaceEqualityCountsEditsButNotPanelStatus()
        {
            var networkData = new NetworkData();
            networkData.NetworkConfigurations.Add(new NetworkConfiguration { Id = 1, Address = "127.0.0.1" });
            // The clone is the saved state; comparing against it is how an edit is told apart from
            // a mere status change.
            var saved = (NetworkData)networkData.Clone();

            // IsOnline is panel status and is left out of equality, while a changed Address is an
            // edit and counts.
            networkData.NetworkConfigurations[0].IsOnline = true;
            Assert.Equal(saved, networkData);
            networkData.NetworkConfigurations[0].Address = "127.0.0.2";
            Assert.NotEqual(saved, networkData);

            var wallData = new WallData();
            wallData.WallPanels.Add(new WallPanel { Pitch = 4 });
            var copy = (WallData)wallData.Clone();
            Assert.Equal(wallData, copy);
            // Equal objects must also hash alike, which the clone confirms.
            Assert.Equal(wallData.GetHashCode(), copy.GetHashCode());
            // The clone's width equals its default, and its LED counts must still follow the pitch.
            Assert.Equal(30, copy.WallPanels[0].WidthInLeds);
            // Changing the copy's panel and wall makes them unequal to the original's, so the
            // clone holds its own panel and wall objects.
            copy.WallPanels[0].X = 50;
            copy.Wall.Width = 900;
            Assert.NotEqual(wallData.WallPanels[0], copy.WallPanels[0]);
            Assert.NotEqual(wallData.Wall, copy.Wall);
        }

        [Fact]
        public void ProbeReadsMediaInformation()
        {
            var clip = Path.Combine(Path.GetTempPath(), "selvevik-probe.avi");
            // Generates a 2-second, 64x48, 25 fps test pattern with ffmpeg's lavfi testsrc source;
            // -y overwrites a clip left over from an earlier run.
            FFmpeg.Run("ffmpeg", string.Format("-v error -y -f lavfi -i testsrc=duration=2:size=64x48:rate=25 -c:v mpeg4 \"{0}\"", clip));
            TimeSpan duration;
            string framesPerSecond;
            System.Drawing.Size resolution;

            Assert.True(FFmpeg.Probe(clip, out duration, out framesPerSecond, out resolution));
            // Duration is compared to one decimal place, and the frame rate comes back as the
            // string "25".
            Assert.Equal(2, duration.TotalSeconds, 1);
            Assert.Equal("25", framesPerSecond);
            Assert.Equal(new System.Drawing.Size(64, 48), resolution);
            // A path that does not exist yields false rather than an exception.
            Assert.False(FFmpeg.Probe(clip + ".missing", out duration, out framesPerSecond, out resolution));
        }
    }
}
