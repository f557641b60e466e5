/*
 * Exercises PluginHandler against the sample add-ons built next to the test program. The tests
 * check that calls give null, false or "" while no metadata add-on is chosen. They check that
 * choosing forwards to the add-on and that an out-of-range choice is ignored. RunSession drives a
 * two-track session, whose totals the audio add-on reports. An exclusion by GUID keeps the session
 * from that add-on until the exclusion list is cleared.
 */
using HelperFunctionsLib;
using Xunit;

namespace MetadataPlugIn.Tests
{
    /// <summary>
    /// PluginHandler finds its add-ons in this test program's own folder, where the build puts
    /// stubs/SampleAddOn's dll: one metadata add-on and one audio add-on.
    /// </summary>
    public class PluginHandlerTests
    {
        class Lookup : IMetadataLookup
        {
        }

        /// <summary>
        /// Sends 2352 + 100 + 20 = 2472 bytes in two transfers, at sectors 0–1 and then 2.
        /// </summary>
        static void RunSession(PluginHandler handler)
        {
            handler.StartNewSession(new Lookup(), "D:", 0, true, 0);
            handler.StartNewTransfer(0, 2, false);
            handler.TransferAudioData(new byte[2352]);
            handler.TransferAudioData(new byte[100]);
            handler.TransferFinished();
            handler.StartNewTransfer(2, 1, false);
            // Ten shorts count as 20 bytes, because the sample add-on sums Buffer.ByteLength. So
            // any Array passes through, not just byte arrays.
            handler.TransferAudioData(new short[10]);
            handler.TransferFinished();
        }

        [Fact]
        public void NothingIsForwardedBeforeAnAddOnIsChosen()
        {
            PluginHandler handler = new PluginHandler();
            // -1 means no metadata add-on has been chosen yet.
            Assert.Equal(-1, handler.GetCurrentPlugin());
            Assert.Null(handler.GetPluginName());
            Assert.Null(handler.GetPluginGuid());
            Assert.Null(handler.GetPluginLogo());
            Assert.False(handler.SupportsMetadataRetrieval());
            Assert.False(handler.GetCDInformation(new CCDMetadata(), true, true, true));
            Assert.False(handler.SubmitCDInformation(new Lookup()));
            // Positions -1 and the add-on count are both out of range, and each gives "" rather
            // than an exception.
            Assert.Equal("", handler.GetAudioTransferPluginName(-1));
            Assert.Equal("", handler.GetAudioTransferPluginGuid(handler.AudioTransferNumPlugins()));
            Assert.Equal("", handler.AudioTransferEndOfSession(handler.AudioTransferNumPlugins()));
        }

        [Fact]
        public void FindsTheAddOnsInTheProgramFolder()
        {
            PluginHandler handler = new PluginHandler();
            Assert.Equal(1, handler.GetNumPlugins());
            Assert.Equal(1, handler.AudioTransferNumPlugins());
        }

        [Fact]
        public void ForwardsToTheChosenMetadataAddOn()
        {
            PluginHandler handler = new PluginHandler();
            handler.SetCurrentPlugin(0);
            Assert.Equal(0, handler.GetCurrentPlugin());
            Assert.Equal("Sample metadata add-on", handler.GetPluginName());
            Assert.True(handler.GetCDInformation(new CCDMetadata(), true, false, false));
            // Asking only for lyrics fails because the sample add-on does not support lyrics
            // retrieval.
            Assert.False(handler.GetCDInformation(new CCDMetadata(), false, false, true));
            // With one add-on, 1 and -1 are out of range, so both calls leave the choice at 0.
            handler.SetCurrentPlugin(1);
            handler.SetCurrentPlugin(-1);
            Assert.Equal(0, handler.GetCurrentPlugin());
        }

        [Fact]
        public void ListsTheAudioAddOnsByPosition()
        {
            PluginHandler handler = new PluginHandler();
            Assert.Equal("Sample audio add-on", handler.GetAudioTransferPluginName(0));
            Assert.Equal("9F8E7D6C-5B4A-4392-8170-6F5E4D3C2B1A", handler.GetAudioTransferPluginGuid(0));
        }

        [Fact]
        public void HandsTheSessionToTheAudioAddOn()
        {
            PluginHandler handler = new PluginHandler();
            RunSession(handler);
            Assert.Equal("D: 2 transfers, 2472 bytes", handler.AudioTransferEndOfSession(0));
        }

        [Fact]
        public void AnExcludedAudioAddOnReceivesNothing()
        {
            PluginHandler handler = new PluginHandler();
            handler.AddPluginExclusion(handler.GetAudioTransferPluginGuid(0));
            RunSession(handler);
            // "" shows the excluded add-on was not asked for its session result.
            Assert.Equal("", handler.AudioTransferEndOfSession(0));
            handler.ClearPluginExclusionList();
            // After clearing, the add-on answers with its initial empty drive name and zero
            // counts. This proves the excluded session never reached it.
            Assert.Equal(" 0 transfers, 0 bytes", handler.AudioTransferEndOfSession(0));
            RunSession(handler);
            // StartNewSession resets the add-on's counters, so a second run gives the same totals
            // rather than doubled ones.
            Assert.Equal("D: 2 transfers, 2472 bytes", handler.AudioTransferEndOfSession(0));
        }
    }
}
