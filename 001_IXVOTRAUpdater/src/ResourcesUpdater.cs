/*
 * Copies the resources folder of an update tree onto the deployed resources folder. Both paths are
 * built by appending \resources to the given roots, so the roots need no trailing separator.
 */
using IXVOTRA.Updater.Helper;

namespace IXVOTRA.Updater
{
    /// <summary>
    /// 资源升级类
    /// </summary>
    public class ResourcesUpdater : IUpdater
    {
        /// <summary>
        /// 显示标题
        /// </summary>
        public string Title { get { return string.Empty; } }

        /// <summary>
        /// 资源目录名称
        /// </summary>
        public const string FOLDER_RESOURCES_NAME = "resources";
         
        /// <summary>
        /// 目标资源目录
        /// </summary>
        public string DestResourcesPath { get; private set; }

        /// <summary>
        /// 源资源目录
        /// </summary>
        public string SrcResourcesPath { get; private set; }

        public ResourcesUpdater(string deployRootPath, string updatingRootPath)
        {
            DestResourcesPath = deployRootPath + "\\resources";
            SrcResourcesPath = updatingRootPath + "\\resources";
        }

        /// <summary>
        /// 进行更新
        /// </summary>
        public bool Execute(UpdateInfoDelegate updateInfo, UpdateProgressDelegate updateProgress)
        {
            // Returns true after the copy call, and neither the info nor the progress delegate is
            // used.
            DirectoryHelper.Copy(SrcResourcesPath, DestResourcesPath);
            return true;
        }
    }
}
