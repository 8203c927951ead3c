/*
 * Defines the serializable shape of layouts, with mappings from workflow types to task types plus
 * sections placed by coordinates, and loads them from Layouts.xml in the configured folder.
 * GetLayouts asks for two built-in layouts to be written when that file is absent, waits up to ten
 * seconds for the file to become openable, then deserializes the whole list at once. WriteToXML
 * writes only when no file exists, so an existing file is never replaced by the built-in layouts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GalveRixLib
{
    public class Layout
    {
        /// <summary>
        /// Base for the placed parts of a layout; only its subclasses Attribute, File and Position
        /// are created here, each with its own Options and Grid.
        /// </summary>
        public class Section
        {
            public Options Options { get; set; }
            public Grid Grid { get; set; }

        }

        public Guid LayoutID { get; set; }
        public string LayoutName { get; set; }

        public  List<Mapping> Mappings { get; set; }
        /// <summary>
        /// The XmlArrayItem entries list the Section subclasses that XML serialization may write
        /// and read in this array, each as an element named after its type; an unlisted subclass in
        /// Sections makes the serializer fail.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(typeof(Attribute))]
        [XmlArrayItem(typeof(File))]
        [XmlArrayItem(typeof(Position))]
        public List<Section> Sections { get; set; }

        /// <summary>
        /// Ties a layout to one workflow type and the task types within it that the layout is
        /// limited to.
        /// </summary>
        public class Mapping
        {
            public string WorkflowType { get; set; }
            public List<string> LimitToTaskTypes { get; set; }

        }
        /// <summary>
        /// Start and end coordinates of a section; the built-in layouts use values from 1 to 10 on
        /// both axes.
        /// </summary>
        public class Grid
        {
            public int StartX { get; set; }
            public int EndX { get; set; }
            public int StartY { get; set; }
            public int EndY { get; set; }

        }
        public class Options
        {
            public bool FullHeight { get; set; }

        }
        public class Attribute : Section
        {
        }
        public class File : Section
        {
        }
        public class Position : Section
        {
        }
        /// <summary>
        /// Builds two layouts and hands them to WriteToXML, which writes them only when Layouts.xml
        /// does not exist yet.
        /// </summary>
        public static void CreateBasicLayouts()
        {
            Console.WriteLine($"Trying to create basic layouts.");

            Layout DefaultLayout = new Layout();
            // A new ID is generated on each call, so the IDs on disk are those of whichever call
            // first wrote the file.
            DefaultLayout.LayoutID = Guid.NewGuid();
            DefaultLayout.LayoutName = "Default";
            DefaultLayout.Mappings = new List<Mapping>() { new Mapping() { WorkflowType = "Default", LimitToTaskTypes = new List<string>() { "Default" } } };
            // All three sections span X 1 to 10 and end at Y 10, starting at Y 1, 2 and 3
            // respectively, each with FullHeight set.
            DefaultLayout.Sections = new List<Section>()
            {
                new Attribute() { Options=new Options() { FullHeight=true}, Grid= new Grid() { StartX=1,EndX=10,StartY=1,EndY=10} }
                ,new File() { Options=new Options() { FullHeight=true}, Grid= new Grid() { StartX=1,EndX=10,StartY=2,EndY=10} }
                ,new Position() { Options=new Options() { FullHeight=true}, Grid= new Grid() { StartX=1,EndX=10,StartY=3,EndY=10} }
            };

            Layout ExampleLayout = new Layout();
            ExampleLayout.LayoutID = Guid.NewGuid();
            ExampleLayout.LayoutName = "Example Layout";
            ExampleLayout.Mappings = new List<Mapping>()
            { 
                new Mapping() { WorkflowType = "WFExample1", LimitToTaskTypes = new List<string>() { "TaskExample1", "TaskExample2" } },
                new Mapping() { WorkflowType = "WFExample2", LimitToTaskTypes = new List<string>() { "TaskExample3", "TaskExample4" } }
            };
            // Attribute takes X 1 to 5 and File X 6 to 10, both on Y 1 to 5, while Position spans
            // X 1 to 10 on Y 6 to 10, so the three ranges do not overlap.
            ExampleLayout.Sections = new List<Section>()
            {
                new Attribute() { Options=new Options() { FullHeight=false}, Grid= new Grid() { StartX=1,EndX=5,StartY=1,EndY=5} }
                ,new File() { Options=new Options() { FullHeight=false}, Grid= new Grid() { StartX=6,EndX=10,StartY=1,EndY=5} }
                ,new Position() { Options=new Options() { FullHeight=false}, Grid= new Grid() { StartX=1,EndX=10,StartY=6,EndY=10} }
            };


            WriteToXML(new List<Layout>() { DefaultLayout, ExampleLayout });
        }
        private static void WriteToXML(List<Layout> layouts)
        {
            Console.WriteLine($"Trying to write layout.xml");

            string layoutPath = GetLayoutXmlPath();

            // An existing file is left untouched, so layouts edited in it survive later calls to
            // CreateBasicLayouts.
            if (!System.IO.File.Exists(layoutPath))
            {
                // The list is serialized as a whole; FileAction then receives the path and text
                // for creating the file.
                var text = XSerializer.Serialize(typeof(List<Layout>), layouts);

                FileAction.Add(FileAction.CreateNewFile(layoutPath, text));
            }
        }
        public static List<Layout> GetLayouts()
        {
            Console.WriteLine($"Trying to get layouts.");

            string layoutPath = GetLayoutXmlPath();
            

            List<Layout> layouts = new List<Layout>();

            if (!System.IO.File.Exists(layoutPath))
            {
                // With no file present, the built-in layouts are handed off for writing first, so
                // the read below has a file to load.
                CreateBasicLayouts();
            }

            // Waits until the file can be opened exclusively, so a file still being written by the
            // creation step is not read half-finished; after ten seconds the read below is tried
            // anyway and reports a file that stays open elsewhere or cannot be opened.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (true)
            {
                bool isLocked = Layout.IsFileLocked(layoutPath);
                if (!isLocked || DateTime.Now > end)
                    break;
                System.Threading.Thread.Sleep(50);
            };

            // The empty list created above is only passed in and replaced by the deserialized
            // result.
            layouts = DeSerializeFile(layouts, layoutPath);

            return layouts;
        }
        private static List<Layout> DeSerializeFile(List<Layout> layouts, string path)
        {
            var reader = new System.IO.StreamReader(path);

            // The as cast yields null when the deserialized object is not a List<Layout>, and that
            // null is returned to the caller of GetLayouts.
            layouts = XSerializer.DeSerialize(typeof(List<Layout>), reader.ReadToEnd()) as List<Layout>;

            reader.Close();
            reader.Dispose();

            return layouts;
        }
        /// <summary>
        /// Reports true when the file cannot be opened for exclusive read-write access.
        /// </summary>
        private static bool IsFileLocked(string path)
        {
            var fileInfo = new System.IO.FileInfo(path);
            System.IO.FileStream stream = null;

            try
            {
                // FileShare.None fails while any other handle is open; FileNotFoundException also
                // derives from IOException, so a missing file counts as locked, while an
                // UnauthorizedAccessException is not caught here.
                stream = fileInfo.Open(System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
            }
            catch (System.IO.IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                // The probe stream is closed at once so the check itself does not keep the file
                // open.
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
        private static string GetLayoutXmlPath()
        {
            // Only the folder comes from settings; the file name is fixed.
            return System.IO.Path.Combine(Settings.settings.cfgFolder, "Layouts.xml");
        }
    }
}
