// Stand-in for the CD-ripping host program: it does the host's part only. It creates a
// PluginHandler, chooses a metadata add-on and runs one ripping session, each audio file a track.
using System;
using System.Collections.Generic;
using System.IO;
using HelperFunctionsLib;
using MetadataPlugIn;

namespace Example
{
    /// <summary>
    /// The host's lookup object, which the add-ons are only handed.
    /// </summary>
    class Lookup : IMetadataLookup
    {
    }

    class Program
    {
        /// <summary>
        /// Bytes in one raw audio CD sector (the CD-DA frame size). Each file is cut into blocks of
        /// this size, and each block counts as one sector.
        /// </summary>
        const int SectorSize = 2352;

        /// <summary>
        /// Returns 1 when no arguments are given, and 0 after a full session. args[0] must be an
        /// integer, because int.Parse throws on anything else.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage: dotnet run --project example -- <metadata add-on number> [-x <audio add-on guid>]... [<audio file>]...");
                return 1;
            }
            List<string> excluded = new List<string>();
            List<string> files = new List<string>();
            // The loop starts at 1 because args[0] is the metadata add-on number. "-x" takes the
            // next argument as a GUID to exclude. A trailing "-x" with nothing after it is kept as
            // a file name.
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "-x" && i + 1 < args.Length)
                {
                    excluded.Add(args[++i]);
                }
                else
                {
                    files.Add(args[i]);
                }
            }

            // One handler object serves all three host interfaces, so selection, metadata calls
            // and audio transfers share its state.
            PluginHandler handler = new PluginHandler();
            IPluginSelector selector = handler;
            IMetadataRetriever retriever = handler;
            IAudioDataTransfer transfer = handler;
            IMetadataLookup lookup = new Lookup();
            Console.WriteLine("Metadata add-ons: " + selector.GetNumPlugins() + ", audio add-ons: " + selector.AudioTransferNumPlugins());

            selector.SetCurrentPlugin(int.Parse(args[0]));
            Console.WriteLine("Current metadata add-on: " + selector.GetCurrentPlugin());
            Array logo = retriever.GetPluginLogo();
            Console.WriteLine("Name: " + (retriever.GetPluginName() ?? "(none)") + ", guid: " + (retriever.GetPluginGuid() ?? "(none)") + ", logo length: " + (logo == null ? "(none)" : logo.Length.ToString()));
            Console.WriteLine("Supports metadata retrieval: " + retriever.SupportsMetadataRetrieval() + ", submission: " + retriever.SupportsMetadataSubmission() + ", cover: " + retriever.SupportsCoverRetrieval() + ", lyrics: " + retriever.SupportsLyricsRetrieval());
            retriever.ShowOptions();
            // All three request flags are set, so the call returns true if the chosen add-on
            // supports any one of the three.
            Console.WriteLine("GetCDInformation: " + retriever.GetCDInformation(new CCDMetadata(), true, true, true) + ", SubmitCDInformation: " + retriever.SubmitCDInformation(lookup));

            for (int pos = 0; pos < selector.AudioTransferNumPlugins(); pos++)
            {
                Console.WriteLine("Audio add-on " + pos + ": " + selector.GetAudioTransferPluginName(pos) + ", guid: " + selector.GetAudioTransferPluginGuid(pos));
                selector.AudioTransferShowOptions(pos);
            }

            // Exclusions are set after the options are shown but before the session starts. Per
            // the tests, an excluded audio add-on then receives none of the session, and its
            // end-of-session result is "".
            selector.ClearPluginExclusionList();
            foreach (string guid in excluded)
            {
                selector.AddPluginExclusion(guid);
            }

            // The session is opened once, before any transfer, and every file becomes one transfer
            // (track) inside it.
            transfer.StartNewSession(lookup, "D:", 0, true, 0);
            int sector = 0;
            foreach (string file in files)
            {
                byte[] bytes = File.ReadAllBytes(file);
                // Ceiling division, so a partial last sector still counts. Example: 5000 bytes
                // gives (5000 + 2351) / 2352 = 3 sectors.
                int sectors = (bytes.Length + SectorSize - 1) / SectorSize;
                // The start position is the running sector total, so tracks lie end to end. A
                // 3-sector first file makes the next one start at sector 3.
                transfer.StartNewTransfer(sector, sectors, false);
                for (int offset = 0; offset < bytes.Length; offset += SectorSize)
                {
                    // The last block may be short: for 5000 bytes it holds 5000 − 4704 = 296
                    // bytes. An empty file sends no blocks but still starts and finishes a
                    // transfer.
                    byte[] block = new byte[Math.Min(SectorSize, bytes.Length - offset)];
                    Array.Copy(bytes, offset, block, 0, block.Length);
                    transfer.TransferAudioData(block);
                }
                transfer.TransferFinished();
                sector += sectors;
            }

            // Each audio add-on reports its session result by position after all files are sent.
            for (int pos = 0; pos < selector.AudioTransferNumPlugins(); pos++)
            {
                Console.WriteLine("End of session, audio add-on " + pos + ": " + selector.AudioTransferEndOfSession(pos));
            }
            return 0;
        }
    }
}
