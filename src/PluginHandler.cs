/*
 * Scans the running executable's folder for .dll files and creates metadata retriever and audio
 * transfer objects from them by fixed type name, storing each kind in an array built once in the
 * constructor. Metadata calls go only to the retriever chosen with SetCurrentPlugin. Transfer
 * calls either address one transfer object by position or go to every transfer object whose GUID
 * is not in the exclusion list.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using HelperFunctionsLib;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;

namespace MetadataPlugIn
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients reach this object only through the interfaces it
    /// implements.
    /// </summary>
    [Guid("C55D92B1-4FDF-4b54-B817-98AB9569F4F4")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IMetadataRetriever))]
    public class PluginHandler : IMetadataRetriever,IPluginSelector,IAudioDataTransfer
    {
        /// <summary>
        /// Both arrays start empty, so every Length check still works if the constructor finds no
        /// plugins.
        /// </summary>
        IMetadataRetriever[] m_plugins = new IMetadataRetriever[0];
        IAudioDataTransfer[] m_transfer = new IAudioDataTransfer[0];
        /// <summary>
        /// A value of -1 means no retriever is selected; the range check in each forwarding method
        /// then returns false or null, or does nothing.
        /// </summary>
        int m_current_plugin = -1;
        /// <summary>
        /// GUIDs are matched by exact string equality through List.Contains, and duplicates are
        /// allowed.
        /// </summary>
        List<string> m_excluded_guids = new List<string>();

        public PluginHandler()
        {
            List<IMetadataRetriever> plugins = new List<IMetadataRetriever>();
            List<IAudioDataTransfer> transfer = new List<IAudioDataTransfer>();
            string path,directory;
            // The search uses the host process's main module, so plugins must sit beside the
            // executable rather than beside this assembly.
            path = Process.GetCurrentProcess().MainModule.FileName;
            directory = Path.GetDirectoryName(path);
            DirectoryInfo di = new DirectoryInfo(directory);
            FileInfo[] files = di.GetFiles();
            Assembly assembly;
            IMetadataRetriever retriever;
            IAudioDataTransfer atransfer;
            foreach (FileInfo file in files)
            {
                // The comparison is case-sensitive, so a file named with ".DLL" is skipped.
                if (Path.GetExtension(file.Name) == ".dll")
                {
                    // If an assembly fails to load, for example a native DLL, it is skipped
                    // silently.
                    try
                    {
                        assembly = Assembly.LoadFile(Path.Combine(directory, file.Name));
                        try
                        {
                            // CreateInstance returns null when no type has this name. If the type
                            // exists but does not implement the interface, the cast throws and the
                            // inner catch drops it. One DLL can supply both a retriever and a
                            // transfer object.
                            retriever = (IMetadataRetriever)assembly.CreateInstance("MetadataPlugIn.MetadataRetriever");
                            if (retriever != null)
                            {
                                plugins.Add(retriever);
                            }
                        }
                        catch (Exception) { }
                        try
                        {
                            atransfer = (IAudioDataTransfer)assembly.CreateInstance("AudioDataPlugIn.AudioDataTransfer");
                            if (atransfer != null)
                            {
                                transfer.Add(atransfer);
                            }
                        }
                        catch (Exception) { }
                    }
                    catch (Exception) { }
                }
            }
            // Array positions follow the order of the file listing, and the index and position
            // arguments refer to these positions.
            m_plugins = plugins.ToArray();
            m_transfer = transfer.ToArray();
        }

        public bool SubmitCDInformation(IMetadataLookup data)
        {
            // The metadata methods below all use this guard and forward to the selected retriever
            // only.
            if (m_current_plugin >= 0 && m_current_plugin < m_plugins.Length) return m_plugins[m_current_plugin].SubmitCDInformation(data);
            return false;
        }

        public bool GetCDInformation(CCDMetadata data, bool cdinfo, bool cover, bool lyrics)
        {
            if (m_current_plugin >= 0 && m_current_plugin < m_plugins.Length) return m_plugins[m_current_plugin].GetCDInformation(data,cdinfo,cover,lyrics);
            return false;
        }

        public string GetPluginGuid()
        {
            if (m_current_plugin >= 0 && m_current_plugin < m_plugins.Length) return m_plugins[m_current_plugin].GetPluginGuid();
            return null;
        }

        public string GetPluginName()
        {
            if (m_current_plugin >= 0 && m_current_plugin < m_plugins.Length) return m_plugins[m_current_plugin].GetPluginName();
            return null;
        }

        public bool SupportsMetadataRetrieval()
        {
            if (m_current_plugin >= 0 && m_current_plugin < m_plugins.Length) return m_plugins[m_current_plugin].SupportsMetadataRetrieval();
            return false;
        }

        public bool SupportsMetadataSubmission()
        {
            if (m_current_plugin >= 0 && m_current_plugin < m_plugins.Length) return m_plugins[m_current_plugin].SupportsMetadataSubmission();
            return false;
        }

        public bool SupportsCoverRetrieval()
        {
            if (m_current_plugin >= 0 && m_current_plugin < m_plugins.Length) return m_plugins[m_current_plugin].SupportsCoverRetrieval();
            return false;
        }

        public bool SupportsLyricsRetrieval()
        {
            if (m_current_plugin >= 0 && m_current_plugin < m_plugins.Length) return m_plugins[m_current_plugin].SupportsLyricsRetrieval();
            return false;
        }

        public Array GetPluginLogo()
        {
            if (m_current_plugin >= 0 && m_current_plugin < m_plugins.Length) return m_plugins[m_current_plugin].GetPluginLogo();
            return null;
        }

        public void ShowOptions()
        {
            if (m_current_plugin >= 0 && m_current_plugin < m_plugins.Length) m_plugins[m_current_plugin].ShowOptions();
        }

        public int GetNumPlugins()
        {
            return m_plugins.Length;
        }

        public void SetCurrentPlugin(int plugnr)
        {
            // An out-of-range number is ignored and the previous selection stays. Once a retriever
            // is chosen, this method cannot reset the selection to -1.
            if(plugnr>=0 && plugnr < m_plugins.Length) m_current_plugin = plugnr;
        }

        public int GetCurrentPlugin()
        {
            return m_current_plugin;
        }

        public void AddPluginExclusion(string guid)
        {
            m_excluded_guids.Add(guid);
        }

        public void ClearPluginExclusionList()
        {
            m_excluded_guids.Clear();
        }

        /// <summary>
        /// Positions index the transfer array, which is separate from the retriever index.
        /// </summary>
        public string GetAudioTransferPluginGuid(int pos)
        {
            if (pos >= 0 && pos < m_transfer.Length) return m_transfer[pos].GetAudioTransferPluginGuid();
            return "";
        }

        public string GetAudioTransferPluginName(int pos)
        {
            if (pos >= 0 && pos < m_transfer.Length) return m_transfer[pos].GetAudioTransferPluginName();
            return "";
        }

        public int AudioTransferNumPlugins()
        {
            return m_transfer.Length;
        }

        public string AudioTransferEndOfSession(int pos)
        {
            // An excluded plugin returns "", the same result as an out-of-range position.
            if (pos >= 0 && pos < m_transfer.Length && !(m_excluded_guids.Contains(m_transfer[pos].GetAudioTransferPluginGuid()))) return m_transfer[pos].EndOfSession();
            return "";
        }

        /// <summary>
        /// The handler's own parameterless IAudioDataTransfer members return only empty strings;
        /// per-plugin values come through the position-taking methods.
        /// </summary>
        public string EndOfSession()
        {
            return "";
        }

        public string GetAudioTransferPluginGuid()
        {
            return "";
        }

        public string GetAudioTransferPluginName()
        {
            return "";
        }

        public void AudioTransferShowOptions(int pos)
        {
            if (pos >= 0 && pos < m_transfer.Length) m_transfer[pos].ShowOptions();
        }

        public void StartNewSession(IMetadataLookup data, string drivename, int offset, bool aroffset, int mode)
        {
            // Each call asks every plugin for its GUID again, so a change to the exclusion list
            // applies from the next broadcast. For example, with three transfer plugins and the
            // second one's GUID excluded, only positions 0 and 2 receive the call.
            foreach (IAudioDataTransfer transfer in m_transfer)
            {
                if (!m_excluded_guids.Contains(transfer.GetAudioTransferPluginGuid()))
                {
                    transfer.StartNewSession(data, drivename, offset, aroffset, mode);
                }
            }
        }

        public void StartNewTransfer(int startpos, int length, bool testmode)
        {
            foreach (IAudioDataTransfer transfer in m_transfer)
            {
                if (!m_excluded_guids.Contains(transfer.GetAudioTransferPluginGuid()))
                {
                    transfer.StartNewTransfer(startpos, length, testmode);
                }
            }
        }

        public void TransferAudioData(Array audiodata)
        {
            // The same audiodata array is passed to each non-excluded plugin in turn, in array
            // order.
            foreach (IAudioDataTransfer transfer in m_transfer)
            {
                if (!m_excluded_guids.Contains(transfer.GetAudioTransferPluginGuid()))
                {
                    transfer.TransferAudioData(audiodata);
                }
            }
        }

        public void TransferFinished()
        {
            // Like the other broadcasts, this uses the current exclusion list, so a GUID added
            // during a transfer stops the finish call from reaching that plugin.
            foreach (IAudioDataTransfer transfer in m_transfer)
            {
                if (!m_excluded_guids.Contains(transfer.GetAudioTransferPluginGuid()))
                {
                    transfer.TransferFinished();
                }
            }
        }
    }
}
