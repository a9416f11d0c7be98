/*
 * Declares the shared project state handed to controllers: read-only model sections, the project
 * location, the save status, and operations that change that state. Several members repeat ones on
 * IDataController, such as ExecuteSaveWorkflow, ImportSurface and IsProjectSaved, so one class can
 * satisfy both with a single member.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Data
{
    public interface IDataControllerData
    {
        MediaData MediaData { get; }

        WallOffsetData WallOffsetData { get; }

        WallData WallData { get; }

        NetworkData NetworkData { get; }

        RenderSettings RenderSettings { get; }

        string ProjectFileLocation { get; }

        string ProjectDirectory { get; }

        bool IsProjectSaved { get; }

        void SelectPlaylist(int id);
        void UpdateOrAddWallOffset(WallOffset wallOffset);
        void RemoveUnusedWallOffsets();
        void PreviewNewSelection();

        void UpdateMediaInformation();
        /// <summary>
        /// The two link methods take the same pair of identifiers in opposite order: an int
        /// network-configuration id and a string wall-panel id.
        /// </summary>
        void LinkWallPanelOnNetworkConfiguration(int networkConfigurationId, string wallPanelId);
        void LinkNetworkConfigurationOnWallPanel(string wallPanelId, int networkConfigurationId);

        void IdentifyPlayer(int networkConfigurationId);

        void PrepareProjectForUploading(bool project, bool surface, bool schedule);

        void CheckProjectChanged();

        void ExecuteSaveWorkflow(SaveWorkflowPackage package);

        void ImportSurface(string surfaceFile);
    }
}
