/*
 * Converts zone definitions from older JSON files into a newer JSON layout, one output file per
 * input file. Main checks each command-line path and hands it to ConvertFile, which reads the
 * "CustomZones" array as circle zones and the "PolygonZones" array as polygon zones. For each
 * entry it copies the fields into a ZoneBase and fills in defaults for missing keys. ResolveIcon
 * rewrites icon paths along the way. The collected list is wrapped in a SaveFile and written as
 * indented JSON beside the source file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace V1toV2ZoneConverter
{
    class Program
    {
        /// <summary>
        /// Paths come from args, which is how files dropped onto the executable arrive. The ReadKey
        /// calls hold the console open until a key is pressed, so the messages stay visible.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine("=== V1 to V2 Zone Converter ===");
            Console.WriteLine("Drag & drop old (v1) JSON files onto this .exe.");

            if (args == null || args.Length == 0)
            {
                Console.WriteLine("No files were dragged in. Press any key to exit...");
                Console.ReadKey();
                return;
            }

            // Each path is handled on its own. A missing file is reported and skipped, and the
            // loop goes on to the next path.
            foreach (string filePath in args)
            {
                if (!File.Exists(filePath))
                {
                    Console.WriteLine("File not found: " + filePath);
                    continue;
                }

                // Any exception from reading, parsing or writing is printed with its path. Because
                // it is caught here, one bad file does not stop the files after it.
                try
                {
                    ConvertFile(filePath);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[ERROR] " + filePath + ": " + ex.Message);
                }
            }

            Console.WriteLine("Conversion complete. Press any key to exit...");
            Console.ReadKey();
        }
 
        /// <summary>
        /// Builds one output list from the two input arrays. Circle zones are appended before
        /// polygon zones, so the output keeps that grouping and each array's own order.
        /// </summary>
        static void ConvertFile(string filePath)
        {
            Console.WriteLine("Converting file: " + filePath + " ...");
            string json = File.ReadAllText(filePath);
            JObject root = JObject.Parse(json);

            List<ZoneBase> zonesOut = new List<ZoneBase>();

            // CustomZones => circle
            JToken cz = root["CustomZones"];
            // If "CustomZones" is absent or is not an array, no circle zones are produced and the
            // polygon pass still runs.
            if (cz != null && cz.Type == JTokenType.Array)
            {
                foreach (var circle in cz)
                {
                    // When a key is missing, the indexer yields null and the ?? default applies.
                    // Name falls back to a placeholder, position and radius to 0, and each colour
                    // channel and alpha to 255.
                    string name = (string)circle["zoneName"] ?? "UnnamedCircleZone";
                    float x = (float)(circle["x"] ?? 0f);
                    float z = (float)(circle["z"] ?? 0f);
                    float radius = (float)(circle["zoneRadius"] ?? 0f);
                    int alpha = (int)(circle["zoneAlpha"] ?? 255);
                    int r = (int)(circle["zoneRed"] ?? 255);
                    int g = (int)(circle["zoneGreen"] ?? 255);
                    int b = (int)(circle["zoneBlue"] ?? 255);

                    int drawCircle = circle["drawCircle"] != null ? (int)circle["drawCircle"] : 0;
                    // A missing drawCircle means 0, and a missing isPvPZone means 1.
                    int isPvPZone  = circle["isPvPZone"]  != null ? (int)circle["isPvPZone"]  : 1;
                    int priority   = (int)(circle["priority"] ?? 1);

                    // An isPvPZone of exactly 1 gives type 1, and any other value gives type 2.
                    // For example, 0 maps to 2, and so does 5.
                    int subType    = (isPvPZone == 1) ? 1 : 2;

                    int eCM = circle["EnableCustomMessages"] != null ? (int)circle["EnableCustomMessages"] : 0;
                    string cTitle   = (string)circle["CustomTitle"] ?? "";
                    string cMsgEnt  = (string)circle["CustomMessageEnter"] ?? "";
                    string cMsgExit = (string)circle["CustomMessageExit"] ?? "";
                    string cIcon    = (string)circle["CustomIcon"] ?? "";

                    string days = "Monday Tuesday Wednesday Thursday Friday Saturday Sunday";
                    int startHour = 0;
                    int endHour   = 24;
                    // Without a ZoneSchedule the zone runs every listed day from hour 0 to 24. If
                    // the schedule exists but lacks a key, only that key falls back to its
                    // default.
                    JToken zs = circle["ZoneSchedule"];
                    if (zs != null)
                    {
                        days      = (string)zs["Days"] ?? days;
                        startHour = (int)(zs["StartHour"] ?? 0);
                        endHour   = (int)(zs["EndHour"]   ?? 24);
                    }

                    ZoneBase zb = new ZoneBase();
                    zb.name       = name;
                    // The output has both a name and a display name, and both are filled from the
                    // single input name.
                    zb.displayName= name;   
                    zb.type       = subType;
                    zb.priority   = priority;
                    zb.enableCustomMessages = eCM;
                    zb.drawShape  = drawCircle;
 
                    zb.customTitle        = cTitle;
                    zb.customMessageEnter = cMsgEnt;
                    zb.customMessageExit  = cMsgExit;
                    zb.customIcon         = ResolveIcon(cIcon);
 
                    zb.days      = days;
                    zb.startHour = startHour;
                    zb.endHour   = endHour;

                    zb.zoneAlpha = alpha;
                    zb.zoneRed   = r;
                    zb.zoneGreen = g;
                    zb.zoneBlue  = b;

                    zb.shape   = ZoneShape.CIRCLE;
                    zb.radius  = radius;
                    // The input holds only x and z, so the centre's middle coordinate is always
                    // written as 0.
                    zb.center  = new float[] { x, 0.0f, z };

                    zonesOut.Add(zb);
                }
            }

            // PolygonZones => polygon
            JToken pz = root["PolygonZones"];
            if (pz != null && pz.Type == JTokenType.Array)
            {
                foreach (var poly in pz)
                {
                    // Polygon entries use "poly"-prefixed keys for name, colour, draw flag and PvP
                    // flag. The priority, message, icon and schedule keys have no prefix and match
                    // the circle entries.
                    string name = (string)poly["polyzoneName"] ?? "UnnamedPolygonZone";
                    int alpha   = (int)(poly["polyzoneAlpha"] ?? 255);
                    int r       = (int)(poly["polyzoneRed"] ?? 255);
                    int g       = (int)(poly["polyzoneGreen"] ?? 255);
                    int b       = (int)(poly["polyzoneBlue"] ?? 255);
                    int draw    = poly["polydrawPolygon"] != null ? (int)poly["polydrawPolygon"] : 0;
                    int isPvP   = poly["polyisPvPZone"] != null ? (int)poly["polyisPvPZone"] : 1;
                    int prio    = (int)(poly["priority"] ?? 1);
                    int subType = (isPvP == 1) ? 1 : 2;

                    int eCM = poly["EnableCustomMessages"] != null ? (int)poly["EnableCustomMessages"] : 0;
                    string cTitle   = (string)poly["CustomTitle"]       ?? "";
                    string cMsgEnt  = (string)poly["CustomMessageEnter"] ?? "";
                    string cMsgExit = (string)poly["CustomMessageExit"]  ?? "";
                    string cIcon    = (string)poly["CustomIcon"]         ?? "";

                    string days = "Monday Tuesday Wednesday Thursday Friday Saturday Sunday";
                    int startHour = 0;
                    int endHour   = 24;
                    JToken zs = poly["ZoneSchedule"];
                    if (zs != null)
                    {
                        days      = (string)zs["Days"] ?? days;
                        startHour = (int)(zs["StartHour"] ?? 0);
                        endHour   = (int)(zs["EndHour"]   ?? 24);
                    }

                    // If "vertices" is missing or not an array, the zone is still written, with an
                    // empty vertex list.
                    List<float[]> verts = new List<float[]>();
                    JToken vList = poly["vertices"];
                    if (vList != null && vList.Type == JTokenType.Array)
                    {
                        foreach (var v in vList)
                        {
                            // Each vertex is read by position as x, y, z, and any of the three
                            // that is null becomes 0.
                            float vx = (float)(v[0] ?? 0f);
                            float vy = (float)(v[1] ?? 0f);
                            float vz = (float)(v[2] ?? 0f);
                            verts.Add(new float[] { vx, vy, vz });
                        }
                    }

              
                    ZoneBase zb = new ZoneBase();
                    zb.name = name;
                    zb.displayName = name;
                    zb.type = subType;
                    zb.priority = prio;
                    zb.enableCustomMessages = eCM;
                    zb.drawShape = draw;

                    zb.customTitle        = cTitle;
                    zb.customMessageEnter = cMsgEnt;
                    zb.customMessageExit  = cMsgExit;
                    zb.customIcon         = ResolveIcon(cIcon);

                    zb.days      = days;
                    zb.startHour = startHour;
                    zb.endHour   = endHour;

                    zb.zoneAlpha = alpha;
                    zb.zoneRed   = r;
                    zb.zoneGreen = g;
                    zb.zoneBlue  = b;

                    // Polygon zones keep the constructor's zero radius and centre. Circle zones
                    // keep an empty vertex list. Both kinds therefore serialize every shape field.
                    zb.shape = ZoneShape.POLYGON;
                    zb.vertices = verts;
                    zonesOut.Add(zb);
                }
            }

 
            // The whole list goes into a SaveFile, and that wrapper is what gets serialized, not
            // the bare list.
            SaveFile<List<ZoneBase>> outSave = new SaveFile<List<ZoneBase>>(zonesOut);
            string dir   = Path.GetDirectoryName(filePath);
            string baseName = Path.GetFileNameWithoutExtension(filePath);
            // For example, "C:\zones\map.json" becomes "C:\zones\map_v2.json", in the same folder
            // as the input.
            string outPath = Path.Combine(dir, baseName + "_v2.json");
            string outText = JsonConvert.SerializeObject(outSave, Formatting.Indented);
            // WriteAllText replaces any existing file at outPath, so running the tool again
            // overwrites the earlier output.
            File.WriteAllText(outPath, outText);

            Console.WriteLine("  -> Wrote converted file: " + outPath);
        }

        /// <summary>
        /// Maps an icon string to a path under the fixed base path. Empty or null input gives the
        /// question-mark icon.
        /// </summary>
        static string ResolveIcon(string input)
        {
  
            string basePath = "NinjinsPvPPvE/gui/";
            if (string.IsNullOrEmpty(input))
                return basePath + "questionmark.edds";

            // Replace swaps every occurrence of "EMM/gui/", not just the prefix. For example,
            // "EMM/gui/skull.edds" becomes the base path plus "skull.edds".
            if (input.StartsWith("EMM/gui/"))
            {
                return input.Replace("EMM/gui/", basePath);
            }
            else if (input.EndsWith(".edds"))
            {
   
                // A bare ".edds" file name such as "skull.edds" gets the base path in front. One
                // that already contains a folder, such as "x/skull.edds", is returned unchanged.
                if (!input.Contains("/"))
                    return basePath + input; 
                else return input;
            }
            else
            {
                // Any other name without ".edds" maps to a fixed icon. "information" gives the
                // information icon, and everything else gives the present icon.
                if (input == "information")
                    return basePath + "information.edds";
                else
                    return basePath + "present.edds";
            }
        }

        /// <summary>
        /// Holds one output zone. Its property names serve as the JSON keys when serialized, so
        /// renaming a property changes the output format.
        /// </summary>
        private class ZoneBase
        {
            public string name { get; set; }
            public string displayName { get; set; }
            public int type { get; set; }
            public int priority { get; set; }
            public int enableCustomMessages { get; set; }
            public string customTitle { get; set; }
            public string customMessageEnter { get; set; }
            public string customMessageExit { get; set; }
            public string customIcon { get; set; }
            public int notificationColor { get; set; }
            public int zoneAlpha { get; set; }
            public int zoneRed { get; set; }
            public int zoneGreen { get; set; }
            public int zoneBlue { get; set; }
            public string days { get; set; }
            public int startHour { get; set; }
            public int endHour { get; set; }
            public int forceFirstPerson { get; set; }
            public int UsesDisallowedVehicles { get; set; }
            public ZoneShape shape { get; set; }
            public int drawShape { get; set; }
            public float radius { get; set; }
            public float[] center { get; set; }
            public List<float[]> vertices { get; set; }

            /// <summary>
            /// Sets defaults for fields that ConvertFile might not assign. notificationColor,
            /// forceFirstPerson and UsesDisallowedVehicles are never set by the converter, so these
            /// defaults are what every output zone contains.
            /// </summary>
            public ZoneBase()
            {
                priority = 1;
                center = new float[3];
                vertices = new List<float[]>();
                days = "Monday Tuesday Wednesday Thursday Friday Saturday Sunday";
                startHour = 0;
                endHour = 24;
                enableCustomMessages = 0;
                forceFirstPerson = 0;
                UsesDisallowedVehicles = 0;
                drawShape = 0;
                // The unchecked cast keeps the 32-bit pattern of 0xFFFF0000, which as an int is
                // -65536.
                notificationColor = unchecked((int)0xFFFF0000);
            }
        }

        /// <summary>
        /// Without an enum converter, Newtonsoft writes this as its number, 0 or 1, so these values
        /// are part of the output format.
        /// </summary>
        private enum ZoneShape
        {
            CIRCLE = 0,
            POLYGON = 1
        }
    }
}
