/*
 * Rewrites a XAP archive, a zip file, so its ServiceReferences.ClientConfig points at a given
 * host. SetHostToXAP copies the input, buffers every other entry, reads the config text and
 * replaces three placeholders. It then writes a new archive with all entries stored uncompressed,
 * and MemoryDataSource feeds in-memory data to SharpZipLib's Add. The config text is cached on the
 * first call, and every later call substitutes into that cached text, not the config of the
 * archive it receives.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GalveRixLib
{

    /// <summary>
    /// Wraps content in a MemoryStream for SharpZipLib. GetSource returns that same stream instance
    /// every time.
    /// </summary>
    public class MemoryDataSource : IStaticDataSource
    {
        private Stream content;
        public MemoryDataSource(string content)
        {
            // Encoded as ASCII, so any non-ASCII character in the text becomes '?' in the archive.
            byte[] byteArray = Encoding.ASCII.GetBytes(content);
            this.content = new MemoryStream(byteArray);
        }

        public MemoryDataSource(byte[] content)
        {
            this.content = new MemoryStream(content);
        }

        public Stream GetSource()
        {
            return content;
        }
    }

    public static class Zipper
    {
        /// <summary>
        /// Together with originalCFG, caches the first config text seen for the life of the
        /// process. Nothing here resets it.
        /// </summary>
        static bool ConfigSet = false;
        static string originalCFG = "";

        static string GetOriginalCFG()
        {
            return originalCFG;
        }

        /// <summary>
        /// Stores content on the first call only and ignores later calls.
        /// </summary>
        static void SetOriginalCFG(string content)
        {
            if (!ConfigSet)
            {
                ConfigSet = true;
                originalCFG = content;
            }
        }

        /// <summary>
        /// Rebuilds the XAP archive with the placeholders in ServiceReferences.ClientConfig
        /// replaced by addresses for this host. If anything fails, the error is printed and
        /// thrown on to the caller.
        /// </summary>
        public static byte[] SetHostToXAP(Stream hostFile, string hostAddress, int FEPort, int NetTcpPort)
        {
            // The input is copied first so ZipFile gets its own seekable stream, even when
            // hostFile cannot seek.
            Stream memStream = new System.IO.MemoryStream();
            hostFile.CopyTo(memStream);
            Console.WriteLine("  Z  starting Zipping");
            System.IO.MemoryStream output = new System.IO.MemoryStream();
            try
            {
                Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
                string newCFG = "";
                ZipFile UpdateEntryZip = new ZipFile(memStream);
                ZipEntry ConfigEntry = null;

                // Every entry except the config is buffered by name. Two entries with the same
                // name would make Dictionary.Add throw.
                foreach (ZipEntry e in UpdateEntryZip)
                {
                    if (e.Name != "ServiceReferences.ClientConfig")
                    {
                        byte[] file;
                        file = new System.IO.BinaryReader(UpdateEntryZip.GetInputStream(e)).ReadBytes((int)e.Size);
                        files.Add(e.Name, file);
                    }
                    else
                    {
                        ConfigEntry = e;
                    }
                }

                Console.WriteLine("  Z  set host: " + hostAddress);

                // Throws if the archive has no config entry.
                var sr = new System.IO.StreamReader(UpdateEntryZip.GetInputStream(ConfigEntry));
                // Only the first call's config is kept, so an archive with a different
                // ClientConfig still gets the first one's text.
                SetOriginalCFG(sr.ReadToEnd());
                sr.Close();
                UpdateEntryZip.Close();

                newCFG = GetOriginalCFG();
                newCFG = newCFG.Replace("[FrontEndAddress]", "http://" + hostAddress + ":" + FEPort.ToString() + "/sso");
                newCFG = newCFG.Replace("[NetTcpAddress]", "net.tcp://" + hostAddress + ":" + NetTcpPort.ToString() + "/");
                newCFG = newCFG.Replace("[WFSA]", "http://" + hostAddress + "/WorkFlowAuthentication/Service1.asmx");


                ZipFile extractedZip = ZipFile.Create(output);
                extractedZip.BeginUpdate();

                foreach (KeyValuePair<string, byte[]> file in files)
                {
                    // Stored writes each entry's bytes uncompressed, so the result is larger than
                    // a deflated archive.
                    extractedZip.Add(new MemoryDataSource(file.Value), file.Key, CompressionMethod.Stored);
                }
                // The config is added after all the other entries, whatever its position in the
                // input.
                extractedZip.Add(new MemoryDataSource(newCFG), "ServiceReferences.ClientConfig", CompressionMethod.Stored);

                extractedZip.CommitUpdate();
                extractedZip.Close();

            }
            catch (Exception e)
            {
                // Prints the error, then rethrows it with its original stack so callers see the
                // same exception.
                Console.WriteLine("error on zf:" + e.ToString());
                throw;
            }
            Console.WriteLine("  Z  return stream. lenght : " + output.Length.ToString());
            return output.ToArray();
        }
    }
}
