/*
 * These tests reach the converter's non-public static methods by reflection. Call looks up a named
 * method on the Program type in the FileConverter assembly, passes it one string and rethrows
 * whatever the method itself threw. Inputs are written to uniquely named temp files. The tests
 * check that ConvertFile writes a sibling "_v2.json" file whose data array holds the converted
 * circle zones followed by the polygon zones, check how ResolveIcon maps icon paths, and check
 * that invalid JSON throws without producing output.
 */
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace V1toV2ZoneConverter.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// This is resolved once, when the class is initialised, so a missing assembly or type
        /// makes every test fail with a type-initialisation error.
        /// </summary>
        static readonly Type Program = Assembly.Load("FileConverter").GetType("V1toV2ZoneConverter.Program");

        static object Call(string method, string arg)
        {
            try
            {
                // Only private or internal static methods match these flags, and the argument
                // array supplies exactly one string parameter.
                return Program.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { arg });
            }
            catch (TargetInvocationException ex)
            {
                // Invoke wraps the target's exception, so unwrapping it lets Assert.ThrowsAny see
                // the converter's own exception type.
                throw ex.InnerException;
            }
        }

        static string TempFile(string text)
        {
            // The "N" GUID format gives 32 hex digits with no hyphens, so each test gets its own
            // file name.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ConvertFile_writes_circles_and_polygons_beside_the_input()
        {
            // The first circle sets every field, the second gives only position and radius to
            // exercise defaults, and the polygon has three vertices.
            string input = TempFile(@"{
  ""CustomZones"": [
    { ""zoneName"": ""Castle"", ""x"": 100.5, ""z"": 200.25, ""zoneRadius"": 50,
      ""zoneAlpha"": 100, ""zoneRed"": 10, ""zoneGreen"": 20, ""zoneBlue"": 30,
      ""drawCircle"": 1, ""isPvPZone"": 0, ""priority"": 3,
      ""EnableCustomMessages"": 1, ""CustomTitle"": ""T"", ""CustomMessageEnter"": ""In"",
      ""CustomMessageExit"": ""Out"", ""CustomIcon"": ""EMM/gui/skull.edds"",
      ""ZoneSchedule"": { ""Days"": ""Monday"", ""StartHour"": 8, ""EndHour"": 20 } },
    { ""x"": 1, ""z"": 2, ""zoneRadius"": 3 }
  ],
  ""PolygonZones"": [
    { ""polyzoneName"": ""Field"", ""polyisPvPZone"": 1, ""priority"": 2,
      ""vertices"": [ [0, 1, 2], [3, 4, 5], [6, 7, 8] ] }
  ]
}");
            // Passing null strips the extension, so for example "/tmp/abc.json" becomes
            // "/tmp/abc_v2.json".
            string output = Path.ChangeExtension(input, null) + "_v2.json";
            try
            {
                Call("ConvertFile", input);
                JArray zones = (JArray)JObject.Parse(File.ReadAllText(output))["data"];
                // Two circle zones plus one polygon zone give 3.
                Assert.Equal(3, zones.Count);

                JToken castle = zones[0];
                Assert.Equal("Castle", (string)castle["name"]);
                Assert.Equal("Castle", (string)castle["displayName"]);
                // With isPvPZone 0 the type is 2, while the bare circle with no flag and the
                // polygon with polyisPvPZone 1 both come out as 1.
                Assert.Equal(2, (int)castle["type"]);
                Assert.Equal(3, (int)castle["priority"]);
                Assert.Equal(1, (int)castle["drawShape"]);
                Assert.Equal(new[] { 100, 10, 20, 30 }, new[] { (int)castle["zoneAlpha"], (int)castle["zoneRed"], (int)castle["zoneGreen"], (int)castle["zoneBlue"] });
                // The numeric schedule hours are read back as strings.
                Assert.Equal(new[] { "Monday", "8", "20" }, new[] { (string)castle["days"], (string)castle["startHour"], (string)castle["endHour"] });
                Assert.Equal(1, (int)castle["enableCustomMessages"]);
                Assert.Equal(new[] { "T", "In", "Out" }, new[] { (string)castle["customTitle"], (string)castle["customMessageEnter"], (string)castle["customMessageExit"] });
                // The "EMM/gui/" prefix of the input icon is replaced by the v2 gui folder.
                Assert.Equal("NinjinsPvPPvE/gui/skull.edds", (string)castle["customIcon"]);
                Assert.Equal(0, (int)castle["shape"]);
                Assert.Equal(50f, (float)castle["radius"]);
                // The input's x and z become the first and third entries, with 0 inserted as the
                // middle coordinate.
                Assert.Equal(new[] { 100.5f, 0f, 200.25f }, castle["center"].ToObject<float[]>());

                JToken bare = zones[1];
                Assert.Equal("UnnamedCircleZone", (string)bare["name"]);
                Assert.Equal(1, (int)bare["type"]);
                Assert.Equal(1, (int)bare["priority"]);
                // With no colour fields given, all four channels default to 255.
                Assert.Equal(new[] { 255, 255, 255, 255 }, new[] { (int)bare["zoneAlpha"], (int)bare["zoneRed"], (int)bare["zoneGreen"], (int)bare["zoneBlue"] });
                // The default schedule covers every weekday from hour 0 to hour 24.
                Assert.Equal(new[] { "Monday Tuesday Wednesday Thursday Friday Saturday Sunday", "0", "24" }, new[] { (string)bare["days"], (string)bare["startHour"], (string)bare["endHour"] });
                Assert.Equal("NinjinsPvPPvE/gui/questionmark.edds", (string)bare["customIcon"]);
                Assert.Equal(new[] { 1f, 0f, 2f }, bare["center"].ToObject<float[]>());

                JToken field = zones[2];
                Assert.Equal("Field", (string)field["name"]);
                Assert.Equal(1, (int)field["type"]);
                Assert.Equal(2, (int)field["priority"]);
                Assert.Equal(1, (int)field["shape"]);
                // Polygon vertices are expected to come through unchanged.
                Assert.Equal(new[] { new[] { 0f, 1f, 2f }, new[] { 3f, 4f, 5f }, new[] { 6f, 7f, 8f } }, field["vertices"].ToObject<float[][]>());
            }
            finally
            {
                // File.Delete does not throw when a file is absent, so this cleanup also runs
                // safely if conversion failed before writing output.
                File.Delete(input);
                File.Delete(output);
            }
        }

        [Fact]
        public void ResolveIcon_maps_v1_icons_to_the_v2_gui_folder()
        {
            // These cases cover an empty name, a known v1 prefix, a bare file name, a foreign
            // folder that is kept, a name lacking ".edds", and an unrecognised name.
            Assert.Equal("NinjinsPvPPvE/gui/questionmark.edds", Call("ResolveIcon", ""));
            Assert.Equal("NinjinsPvPPvE/gui/skull.edds", Call("ResolveIcon", "EMM/gui/skull.edds"));
            Assert.Equal("NinjinsPvPPvE/gui/flag.edds", Call("ResolveIcon", "flag.edds"));
            Assert.Equal("Other/icons/flag.edds", Call("ResolveIcon", "Other/icons/flag.edds"));
            Assert.Equal("NinjinsPvPPvE/gui/information.edds", Call("ResolveIcon", "information"));
            Assert.Equal("NinjinsPvPPvE/gui/present.edds", Call("ResolveIcon", "anything"));
        }

        [Fact]
        public void ConvertFile_throws_on_a_file_that_is_not_json_and_writes_nothing()
        {
            string input = TempFile("this is not json");
            string output = Path.ChangeExtension(input, null) + "_v2.json";
            try
            {
                Assert.ThrowsAny<Exception>(() => Call("ConvertFile", input));
                // This shows the parse fails before any output file is created.
                Assert.False(File.Exists(output));
            }
            finally
            {
                File.Delete(input);
            }
        }
    }
}
