// Stand-in for the third-party add-ons that the host program's folder holds: one metadata add-on
// and one audio add-on, under the type names that PluginHandler looks for. They answer from fixed
// values and count what they are given, with no service behind them.
using System;
using HelperFunctionsLib;

namespace MetadataPlugIn
{
    public class MetadataRetriever : IMetadataRetriever
    {
        public bool SubmitCDInformation(IMetadataLookup data)
        {
            return data != null;
        }

        public bool GetCDInformation(CCDMetadata data, bool cdinfo, bool cover, bool lyrics)
        {
            return (cdinfo && SupportsMetadataRetrieval()) || (cover && SupportsCoverRetrieval()) || (lyrics && SupportsLyricsRetrieval());
        }

        public string GetPluginGuid()
        {
            return "5A1B3C7D-0E2F-4A61-9B8C-1D2E3F405162";
        }

        public string GetPluginName()
        {
            return "Sample metadata add-on";
        }

        public bool SupportsMetadataRetrieval()
        {
            return true;
        }

        public bool SupportsMetadataSubmission()
        {
            return true;
        }

        public bool SupportsCoverRetrieval()
        {
            return true;
        }

        public bool SupportsLyricsRetrieval()
        {
            return false;
        }

        public Array GetPluginLogo()
        {
            return new byte[0];
        }

        public void ShowOptions()
        {
            Console.WriteLine("Options of " + GetPluginName());
        }
    }
}

namespace AudioDataPlugIn
{
    public class AudioDataTransfer : IAudioDataTransfer
    {
        string m_drivename = "";
        int m_transfers = 0;
        long m_bytes = 0;

        public string GetAudioTransferPluginGuid()
        {
            return "9F8E7D6C-5B4A-4392-8170-6F5E4D3C2B1A";
        }

        public string GetAudioTransferPluginName()
        {
            return "Sample audio add-on";
        }

        public void ShowOptions()
        {
            Console.WriteLine("Options of " + GetAudioTransferPluginName());
        }

        public void StartNewSession(IMetadataLookup data, string drivename, int offset, bool aroffset, int mode)
        {
            m_drivename = drivename;
            m_transfers = 0;
            m_bytes = 0;
        }

        public void StartNewTransfer(int startpos, int length, bool testmode)
        {
        }

        public void TransferAudioData(Array audiodata)
        {
            m_bytes += Buffer.ByteLength(audiodata);
        }

        public void TransferFinished()
        {
            m_transfers++;
        }

        public string EndOfSession()
        {
            return m_drivename + " " + m_transfers + " transfers, " + m_bytes + " bytes";
        }
    }
}
