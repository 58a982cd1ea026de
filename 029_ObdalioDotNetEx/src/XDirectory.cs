/*
 * Copies and deletes directory trees through System.IO. CopyDirectory handles one level at a time.
 * It creates the destination, copies each file according to ExistedFileCopyType, then recurses
 * into each subfolder with the same settings. DirectoryDelete first clears file attributes across
 * the tree with RemoveRecursiveFolderReadonly, then deletes subfolders depth first, then the
 * files, then the folder itself. A missing path returns without error.
 */
using System.IO;

namespace Obdalio.DotNetEx;

/// <summary>
/// 目录操作
/// </summary>
public static class XDirectory
{
	/// <summary>
	/// Decides how CopyDirectory treats a file already at the destination. DoNotCopy matches
	/// neither branch there, so such files are left as they are.
	/// </summary>
	public enum ExistedFileCopyType
	{
		CopyAndReplace, //复制替换
		DoNotCopy,      //不复制
		KeepNew,        //保持最新
	}

	#region 目录操作

	/// <summary>
	/// 目录/文件夹/子目录 (整个文件夹整体复制)
	/// </summary>
	/// <param name="sourceDirName">待复制的文件夹路径</param>
	/// <param name="destDirName">文件保存的目录</param>
	/// <param name="copySubDirs">是否复制子目录</param>
	public static void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs, ExistedFileCopyType existedFileCopyType)
	{
		DirectoryInfo dir = new DirectoryInfo(sourceDirName);
		DirectoryInfo[] dirs = dir.GetDirectories();

		if (!dir.Exists)
		{//如果源目录不存在
			throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName); //抛异常
		}

		if (!Directory.Exists(destDirName))
		{//如果目的目录不存在,创建一个目录
			Directory.CreateDirectory(destDirName);
		}

		FileInfo[] files = dir.GetFiles();
		foreach (FileInfo file in files)
		{//复制目录下的文件
			string temppath = Path.Combine(destDirName, file.Name);
			if (File.Exists(temppath))
			{
				//存在原有文件
				if (existedFileCopyType == ExistedFileCopyType.CopyAndReplace)
				{
					file.CopyTo(temppath, true);
				}
				else if (existedFileCopyType == ExistedFileCopyType.KeepNew)
				{
					// KeepNew compares last-write times only: an equal or older source leaves the
					// destination file unchanged.
					FileInfo destFile = new FileInfo(temppath);
					//源文件更新时间>目标文件，则复制，否则跳过
					if (file.LastWriteTime > destFile.LastWriteTime)
					{
						file.CopyTo(temppath, true);
					}
				}
			}
			else//目标文件不存在，直接复制
			{
				file.CopyTo(temppath, true);
			}
		}

		// With copySubDirs false only the top folder's files are copied. With true, each recursive
		// call creates its destination folder before copying into it.
		if (copySubDirs)
		{//复制子目录
			foreach (DirectoryInfo subdir in dirs)
			{
				string temppath = Path.Combine(destDirName, subdir.Name);
				//复制子目录再递归里面的文件和目录
				CopyDirectory(subdir.FullName, temppath, copySubDirs, existedFileCopyType);
			}
		}
	}

	/// <summary>
	/// 删除目录/文件夹,包括所有子目录，文件,如果该目录下有文件/子目录不属于程序本身操作，则会删除失败
	/// </summary>
	/// <param name="directoryPath"></param>
	public static void DirectoryDelete(string directoryPath)
	{
		//如果该目录不存在
		if (!Directory.Exists(directoryPath))
			return;
		//移除目录只读属性
		RemoveRecursiveFolderReadonly(directoryPath);

		//删除子目录
		foreach (var subDir in Directory.GetDirectories(directoryPath))
			DirectoryDelete(subDir);
		//删除该目录下所有文件
		foreach (var file in Directory.GetFiles(directoryPath))
			File.Delete(file);
		//删除掉该目录
		Directory.Delete(directoryPath, true);

	}

	/// <summary>
	/// 移除目录内所有文件+目录的只读属性，可以解决通过代码删除含有只读文件的目录失败的问题
	/// https://stackoverflow.com/questions/227851/force-removal-of-read-only-attribute-of-a-folder-using-c-sharp
	/// </summary>
	/// <param name="directoryPath"></param>
	public static void RemoveRecursiveFolderReadonly(string directoryPath)
	{
		if (Directory.Exists(directoryPath))
		{
			foreach (var subDir in Directory.GetDirectories(directoryPath))
			{
				RemoveRecursiveFolderReadonly(subDir);
			}
			foreach (var file in Directory.GetFiles(directoryPath))
			{
				// FileAttributes.Normal replaces every attribute, so hidden, system and archive
				// flags are cleared along with read-only. Only files are changed, not the
				// directories themselves.
				File.SetAttributes(file, FileAttributes.Normal);
			}
		}
	}

	#endregion 目录操作
}
