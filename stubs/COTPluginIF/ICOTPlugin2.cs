// Stand-in for the scanning host's plug-in interface, which belongs to the host program and is
// served by no registry. It holds the members that QboCotPlugin implements for the host.
using System;

namespace COTPluginIF
{
    public interface ICOTPlugin2
    {
        int Connect();
        int Disconnect();
        int SetLanguageID(UInt16 LanguageID);
        int CreateID(ref Guid newid);
        int DeleteID(Guid id);
        int CopyID(Guid srcid, ref Guid dstid);
        int ShowSetting(Guid id, IntPtr hWindow);
        int ShowCommonSetting(IntPtr hWindow);
        int IsSupportedFileType(string Extension, ref bool bEnable);
        int Execute(Guid id, string filelist, bool bfiledelete, IntPtr hWindow);
        int SettingsSummary(Guid id, ref string Text);
        int Import(string folderPath);
        int Export(string folderPath);
        int ShowLinkButton(Guid id, ref bool bShow);
        int LinkLabel(Guid id, ref string Text);
        int ClickedLinkButton(Guid id);

        string Name { get; }
        string Title { get; }
        string Description { get; }
        string Version { get; }
        string Icon { get; }
        bool ShowSettingButton { get; }
        bool ShowCommonSettingButton { get; }
        bool IsExecutable { get; }
        bool ShowSettingsSummary { get; }
        bool ShowFileNameSetting { get; }
        bool ShowFileTypeSetting { get; }
    }
}
