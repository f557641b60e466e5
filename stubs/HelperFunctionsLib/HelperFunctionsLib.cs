// Stand-in for the host program's interface library HelperFunctionsLib, which is not to be had.
// It holds only the types and members that MetadataPlugIn.PluginHandler uses.
using System;

namespace HelperFunctionsLib
{
    /// <summary>
    /// The host's object that describes a CD for a lookup or a submission.
    /// </summary>
    public interface IMetadataLookup
    {
    }

    /// <summary>
    /// The host's metadata of a CD, filled in by a metadata add-on.
    /// </summary>
    public class CCDMetadata
    {
    }

    public interface IMetadataRetriever
    {
        bool SubmitCDInformation(IMetadataLookup data);
        bool GetCDInformation(CCDMetadata data, bool cdinfo, bool cover, bool lyrics);
        string GetPluginGuid();
        string GetPluginName();
        bool SupportsMetadataRetrieval();
        bool SupportsMetadataSubmission();
        bool SupportsCoverRetrieval();
        bool SupportsLyricsRetrieval();
        Array GetPluginLogo();
        void ShowOptions();
    }

    public interface IAudioDataTransfer
    {
        string GetAudioTransferPluginGuid();
        string GetAudioTransferPluginName();
        void ShowOptions();
        void StartNewSession(IMetadataLookup data, string drivename, int offset, bool aroffset, int mode);
        void StartNewTransfer(int startpos, int length, bool testmode);
        void TransferAudioData(Array audiodata);
        void TransferFinished();
        string EndOfSession();
    }

    /// <summary>
    /// Through this interface the host lists and chooses metadata add-ons and audio add-ons.
    /// </summary>
    public interface IPluginSelector
    {
        int GetNumPlugins();
        void SetCurrentPlugin(int plugnr);
        int GetCurrentPlugin();
        void AddPluginExclusion(string guid);
        void ClearPluginExclusionList();
        string GetAudioTransferPluginGuid(int pos);
        string GetAudioTransferPluginName(int pos);
        int AudioTransferNumPlugins();
        string AudioTransferEndOfSession(int pos);
        void AudioTransferShowOptions(int pos);
    }
}
